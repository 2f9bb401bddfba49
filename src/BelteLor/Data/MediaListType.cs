/*
 * Media kinds a list request can filter on; the picker uses All, Image and ImageAndVideo.
 */
namespace BelteLor.Data
{
	public enum MediaListType
	{
		All,
		File,
		Video,
		Audio,
		Image,
		ImageAndVideo
	}
}
