/*
 * Kinds of channel member list, and the states a member can be in.
 */
namespace BelteLor.Data.Channel
{
	public enum MemberListType
	{
		ChannelMembers,
		ChannelInvitations,
		ChannelApplications,
		ChannelAssignmentReceivers
	}

	public enum MemberState
	{
		Unavailable,
		Accepted,
		Pending,
		Invited
	}
}
