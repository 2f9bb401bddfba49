/*
 * Names the four kinds of channel: public, class, private and assignment.
 */
namespace BelteLor.Activities.Channel
{
    public enum ChannelType
    {
        Public,
        Class,
        Private,
        Assignment
    }
}
