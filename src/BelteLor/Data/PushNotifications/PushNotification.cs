using System;

namespace BelteLor.Data.PushNotifications
{
	public class PushNotification
	{
		public int Id { get; set; }
		public string Title { get; set; }
		public string Short { get; set; }
		public string Body { get; set; }
		public NotificationType Type { get; set; }
		public long TicksCreated { get; set; }
		public DateTime Created { get; set; }
		public DateTime Read { get; set; }
		public string Url { get; set; }
		public string IDSet { get; set; }

		public enum NotificationType
		{
			Convert,
			Alert,
			Mail,
			Comment,
			Group,
			MediaGroup
		}
	}
}
