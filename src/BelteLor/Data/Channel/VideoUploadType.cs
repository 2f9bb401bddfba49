/*
 * Three video upload rules with fixed values 0 to 2; the media picker checks OwnerApprove for
 * non-owners.
 */
using System.ComponentModel;
using BelteLor.Utils;
using Newtonsoft.Json;

namespace BelteLor.Data.Channel
{
	public enum VideoUploadType
	{
		[Description("immediate")]
		Immediate = 0,
		[Description("owner_approve")]
		OwnerApprove = 1,
		[Description("owner_only")]
		OwnerOnly = 2
	}
}
