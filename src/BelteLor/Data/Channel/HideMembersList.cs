/*
 * Three choices for a members list: yes, no, or visible to admins only.
 */
namespace BelteLor.Data.Channel
{
	public enum HideMembersList
	{
		Yes,
		No,
		JustAdminsCanSee
	}
}
