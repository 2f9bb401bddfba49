using System;
using Newtonsoft.Json;

namespace BelteLor.Data.Media
{
	public class MediaFileData
	{
		public int MediaId { get; set; }
		public int OwnerUserId { get; set; }
		public string OwnerFullName { get; set; }
		public string OwnerBeltelorUrl { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string Keywords { get; set; }
		public int CategoryId { get; set; }
		public string CategoryName { get; set; }
		public int[] ChannelIds { get; set; }
		public MediaType MediaType { get; set; }
		public LicenseType LicenseType { get; set; }
		public bool IsPublic { get; set; }
		public DateTime AddTime { get; set; }
		public DateTime GroupAddTime { get; set; }
		public int NumberOfViews { get; set; }
		public MediaState MediaState { get; set; }
		public double DurationInSeconds { get; set; }
		public string Filename { get; set; }
		public string DownloadUrl { get; set; }
		public string PdfDownload { get; set; }
		public string ThumbnailUrl { get; set; }
		public string ImageUrl { get; set; }
		public string VideoUrl { get; set; }
		public SpcType SpcType { get; set; }
		public FileExtension FileExtension { get; set; }
		public bool IsSelected { get; set; }

		public bool IsUploaded
		{
			get { return MediaState >= MediaState.UploadedPendingConvert; }
		}

		public static string SerializeMediaFileData(MediaFileData mediaFileData)
		{
			return JsonConvert.SerializeObject(mediaFileData);
		}

		public static MediaFileData DeserializeMediaFileData(string mediaFileData)
		{
			return string.IsNullOrEmpty(mediaFileData) ? null : JsonConvert.DeserializeObject<MediaFileData>(mediaFileData);
		}
	}
}
