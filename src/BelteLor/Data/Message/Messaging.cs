/*
 * Message folders, inbox and sent, and recipient groups for sending.
 */
namespace BelteLor.Data.Message
{
	public enum MessageType
	{
		Inbox,
		Send
	}

	public enum SendTo
	{
		All,
		Personnel,
		Students
	}
}
