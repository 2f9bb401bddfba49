/*
 * Two forum upload rules, each tagged with a Description string.
 */
using System.ComponentModel;

namespace BelteLor.Data.Channel
{
	public enum ForumUploadType
	{
		[Description("immediate")]Immediate,
		[Description("owner_only")]OwnerOnly
	}
}
