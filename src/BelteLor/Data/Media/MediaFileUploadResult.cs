using System;

namespace BelteLor.Data.Media
{
	public class MediaFileUploadResult
	{
		public int MediaId { get; set; }
		public string Title { get; set; }
		public DateTime AddTime { get; set; }
		public bool IsActive { get; set; }
		public string DownloadUrl { get; set; }
		public string ThumbnailUrl { get; set; }
		public string ImageUrl { get; set; }
		public string VideoUrl { get; set; }
		public string ErrorMessage { get; set; }

		public bool IsError
		{
			get { return !string.IsNullOrEmpty(ErrorMessage); }
		}
	}
}
