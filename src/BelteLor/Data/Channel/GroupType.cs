/*
 * Three group access kinds, each tagged with a lowercase Description string.
 */
using System.ComponentModel;

namespace BelteLor.Data.Channel
{
	public enum GroupType
	{
		[Description("public")]Public,
		[Description("private_owner_approval")]PrivateOwnerApproval,
		[Description("private_owner_invite")]PrivateOwnerInvite
	}
}
