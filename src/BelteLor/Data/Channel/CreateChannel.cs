namespace BelteLor.Data.Channel
{
	public class CreateChannel
	{
		public string GroupName { get; set; }
		public string Description { get; set; }
		public string Password { get; set; }
		public GroupType GroupType { get; set; }
		public VideoUploadType VideoUploadType { get; set; }
		public ForumUploadType ForumUploadType { get; set; }
		public bool AllowPodcast { get; set; }
		public bool IsolateMember { get; set; }
		public bool ShowSharing { get; set; }
		public HideMembersList HideMembersList { get; set; }
	}
}
