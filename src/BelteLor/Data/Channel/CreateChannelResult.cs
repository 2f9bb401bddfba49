namespace BelteLor.Data.Channel
{
	public class CreateChannelResult
	{
		public string Error { get; set; }
		public int ChannelId { get; set; }
		public string Name { get; set; }
		public string ChannelUrl { get; set; }
	}
}
