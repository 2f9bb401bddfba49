using Newtonsoft.Json;

namespace BelteLor.Data.Channel
{
	public class ChannelData
	{
		public int Id { get; set; }
		public int OwnerId { get; set; }
		public string OwnerName { get; set; }
		public string Url { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string ImageUrl { get; set; }
		public string ImageType { get; set; }
		public GroupType GroupType { get; set; }
		public VideoUploadType VideoUploadType { get; set; }
		public ForumUploadType ForumUploadType { get; set; }
		public bool AllowPodcast { get; set; }
		public bool ShowSharing { get; set; }
		public string Password { get; set; }
		public bool IsolateMember { get; set; }
		public HideMembersList HideMembersList { get; set; }
		public bool IsSelected { get; set; }

		public static string SerializeChannelData(ChannelData channelData)
		{
			return JsonConvert.SerializeObject(channelData);
		}

		public static ChannelData DeserializeChannelData(string channelData)
		{
			return string.IsNullOrEmpty(channelData) ? null : JsonConvert.DeserializeObject<ChannelData>(channelData);
		}
	}
}
