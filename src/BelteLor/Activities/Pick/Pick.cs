/*
 * Enumerates the pick screens, whether a picker shows folders or files, and the media filters.
 */
namespace BelteLor.Activities.Pick
{
	public enum Pick
	{
		PickChannel,
		PickDownloadMedia,
		PickImportMedia,
		PickMembers
	}

	public enum PickMediaMode
	{
		Folders,
		Files
	}

	public enum PickMediaType
	{
		All,
		Images,
		ImagesAndVideo
	}
}
