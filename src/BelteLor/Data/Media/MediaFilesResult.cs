using System.Collections.Generic;

namespace BelteLor.Data.Media
{
	public class MediaFilesResult
	{
		public int TotalPages { get; set; }
		public List<MediaFileData> MediaFiles { get; set; }
	}
}
