using System.Collections.Generic;

namespace BelteLor.Data.PushNotifications
{
	public class PushNotificationResult
	{
		public List<PushNotification> Notifications { get; set; }
		public int TotalPages { get; set; }
		public int Page { get; set; }
		public int Unread { get; set; }
		public int Total { get; set; }
	}
}
