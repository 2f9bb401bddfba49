using System.Linq;
using BelteLor.Data;
using BelteLor.Data.PushNotifications;
using Xunit;

namespace BelteLor.Tests
{
	public class NotificationTests : IClassFixture<Portal>
	{
		readonly DataManager mData = Portal.Data();

		[Fact]
		public void MediaAddedToTheUsersChannelsAreNewUntilSeen()
		{
			mData.RequestLogin("lars", "lars123", false);
			mData.SetNotifications();
			Assert.Equal(2, mData.GetNumberOfNotificationsForGroup(-1));
			Assert.True(mData.GetIsMediaNew(5, 3));
			Assert.True(mData.GetIsMediaNew(4, 1));
			Assert.False(mData.GetIsMediaNew(1, 1));

			mData.RequestLogin("emma", "emma123", false);
			mData.RequestAddMediaToChannel(1, "5,");
			mData.RequestLogin("lars", "lars123", false);
			mData.SetNotifications();
			Assert.Equal(2, mData.GetNumberOfNotificationsForGroup(1));
			Assert.True(mData.GetIsMediaNew(5, 1));

			mData.SetAllNotificationsToSeen(1);
			mData.SetNotifications();
			Assert.Equal(0, mData.GetNumberOfNotificationsForGroup(1));
			Assert.Equal(1, mData.GetNumberOfNotificationsForGroup(-1));
			Assert.True(mData.ModifyNotification(mData.CurrentNotifications.Notifications[0]));
			mData.SetNotifications();
			Assert.Equal(0, mData.GetNumberOfNotificationsForGroup(-1));
			Assert.Equal(3, mData.GetLocalNotificationsForUser(true).Count);
		}
	}

	public class PushNotificationTests : IClassFixture<Portal>
	{
		readonly DataManager mData = Portal.Data();

		[Fact]
		public void PushNotificationsAreListedReadAndDeletedPerUser()
		{
			mData.RequestLogin("lars", "lars123", false);
			mData.RequestCreateComment(4, "Flot tegning");
			mData.RequestAddMediaToChannel(1, "3,");
			mData.RequestLogin("emma", "emma123", false);

			var all = mData.RequestGetPushNotifications(1).Data;
			Assert.Equal(new[] { PushNotification.NotificationType.MediaGroup, PushNotification.NotificationType.Comment }, all.Notifications.Select(n => n.Type).ToArray());
			Assert.Equal(2, all.Unread);
			var group = mData.RequestGetPushNotificationsForGroup(1, 1).Data.Notifications.Single();
			Assert.Equal("Ugeplan uge 12", group.Short);
			var page2 = mData.RequestGetPushNotifications(2, 1).Data;
			Assert.Equal(new[] { 2, 2, 2 }, new[] { page2.TotalPages, page2.Page, page2.Total });
			Assert.Equal("Lars Holm: Flot tegning", page2.Notifications.Single().Body);

			var single = mData.RequestGetSinglePushNotification(group.Id);
			Assert.Equal(group.Title, single.Title);
			Assert.Equal(1, mData.RequestGetPushNotifications(1).Data.Unread);
			Assert.True(mData.RequestReadAllPushNotifications());
			Assert.Equal(0, mData.RequestGetPushNotifications(1).Data.Unread);

			mData.RequestLogin("lars", "lars123", false);
			Assert.False(mData.RequestDeleteNotification(group.Id));
			mData.RequestLogin("emma", "emma123", false);
			Assert.True(mData.RequestDeleteNotification(group.Id));
			Assert.Equal(1, mData.RequestGetPushNotifications(1).Data.Total);
			Assert.True(mData.RequestDeleteAllPushNotifications());
			Assert.Equal(0, mData.RequestGetPushNotifications(1).Data.Total);
			Assert.True(mData.RequestLogOutFromPushNotifications());
		}
	}
}
