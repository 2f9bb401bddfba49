using System;

namespace BelteLor.Data.Notifications
{
	public class Notification
	{
		public int MediaID { get; set; }
		public int GroupID { get; set; }
		public bool Seen { get; set; }
		public float GroupAddTicks { get; set; }
		public DateTime GroupAdd { get; set; }
	}
}
