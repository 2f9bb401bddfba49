/*
 * Names twelve channel hints: the four channel kinds, followed by eight further options such as
 * Password and ShowSharing.
 */
namespace BelteLor.Activities.Channel
{
	public enum Hint
	{
	    Public,
		Class,
		Private,
		Assignment,
		Group,
		VideoUpload,
		ForumUpload,
		AllowPodcast,
		Password,
		IsolateMember,
		ShowSharing,
		HideMembersList
	}
}
