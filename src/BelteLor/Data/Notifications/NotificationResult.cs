using System.Collections.Generic;

namespace BelteLor.Data.Notifications
{
	public class NotificationResult
	{
		public int TotalPages { get; set; }
		public int Page { get; set; }
		public List<Notification> Notifications { get; set; }
	}
}
