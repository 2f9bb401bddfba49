using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Widget;
using BelteLor.Data;
using BelteLor.Data.Channel;
using BelteLor.Data.Media;
using Device;
using NorleRio.Shared;
using NorleRio.Views;
using Xunit;
using static BelteLor.Tests.Portal;

namespace BelteLor.Tests
{
	public class MediaTests : IClassFixture<MediaTests.ManyMedia>
	{
		// The seeded portal with 23 more public pictures of mette's (her lists run over two pages) and three named "Gammel".
		public class ManyMedia : Portal
		{
			static ManyMedia()
			{
				string path = Path.Combine(Path.GetTempPath(), "beltelor-seed-" + Guid.NewGuid().ToString("N") + ".json"), seed = File.ReadAllText(Path.Combine(Root, "stubs/PortalServer/seed.json"));
				var items = Enumerable.Range(1, 23).Select(i => $"{{\"vid\":{100 + i},\"owner\":2,\"title\":\"Tur {i:00}\",\"public\":true}},")
					.Concat(new[] { "{\"vid\":200,\"owner\":1,\"title\":\"Gammel optagelse\"},", "{\"vid\":201,\"owner\":1,\"title\":\"Gammel tegning\",\"public\":true},", "{\"vid\":202,\"owner\":2,\"title\":\"Gammel sang\",\"public\":true}," });
				File.WriteAllText(path, seed.Replace("\"media\": [", "\"media\": [" + string.Concat(items)));
				Environment.SetEnvironmentVariable("PORTAL_SEED", path);
			}

			public ManyMedia()
			{
				Environment.SetEnvironmentVariable("PORTAL_SEED", null);
			}
		}

		readonly Portal mPortal;

		public MediaTests(ManyMedia portal)
		{
			mPortal = portal;
		}

		static Phone Open(Portal portal, string user, int entry)
		{
			var phone = portal.LoggedIn(user, user + "123");
			phone.Do("menu home");
			phone.Do("item left_drawer " + entry);
			return phone;
		}

		static string Channel(Phone phone, string name)
		{
			string screen = phone.Do("screen");
			return phone.Do("item listVideos " + Row(screen, name));
		}

		static int Requests(Portal portal, string op)
		{
			lock (portal.Log) return portal.Log.Count(l => l.StartsWith("POST " + op + " "));
		}

		[Fact]
		public void MyMediaShowsTheLocalItemsFirstThenTheUploadedOnesInTheChosenOrder()
		{
			var phone = mPortal.LoggedIn("mette", "mette123");
			DataManager.Instance.AddNewOfflineMediaFile(new MediaFileData { Title = "Ikke sendt", Description = "Venter", MediaState = MediaState.Offline });
			phone.Do("menu home");
			string screen = phone.Do("item left_drawer 0");
			Assert.StartsWith("=== MediaListActivity: " + Portal.Text("BelteLor.App.MyMedia", "HeadTitle"), screen);
			Assert.Equal(new[] { "Ikke sendt", "Skolehaven", "Gammel sang", "Tur 23" }, Titles(screen).Take(4));
			Assert.Contains("txtTopicDescription TextView \"Bedene i maj\"", RowOf(screen, 2));
			Assert.Equal(new[] { "Ikke sendt", "Gammel sang", "Skolehaven", "Tur 01" }, Titles(phone.Do("tap btnSortList")).Take(4));
		}

		[Fact]
		public void MyMediaShowsAWaitingItemWithoutNetworkAndDropsItWhenThePortalRefusesIt()
		{
			var phone = Open(mPortal, "mette", 0);
			UploadQueueTests.Hold();
			string file = PublishTests.Drop(phone, "Pictures/venter.png", PublishTests.Png);
			DataManager.Instance.AddNewOfflineMediaFile(new MediaFileData { Title = "Venter på nettet", Filename = file, MediaType = MediaType.Image, MediaState = MediaState.OfflinePendingBelteLorUpload, AddTime = DateTime.Now });
			string row = "txtTopicTitle TextView \"Venter på nettet\"";
			Offline(() => Assert.Contains(row, phone.Do("menu menuUpdate")));
			DataManager.Instance.CurrentLogin.Token = "udløbet";
			DataManager.Instance.StartUploadThread();
			string screen = Until(phone, Portal.Text("BelteLor.App.Alerts", "UploadError"));
			Assert.DoesNotContain(row, screen);
		}

		[Fact]
		public void ScrollingToTheEndLoadsPagesUntilTheLastAndASortStartsAgain()
		{
			int asked = Requests(mPortal, "user/media");
			var phone = Open(mPortal, "mette", 0);
			Assert.Contains("listView ListView 21 rows", phone.Screen());
			Assert.Contains("listView ListView 26 rows", phone.Do("scroll listView 20"));
			Assert.Contains("listView ListView 26 rows", phone.Do("scroll listView 25"));
			Thread.Sleep(300);
			Assert.Equal(asked + 2, Requests(mPortal, "user/media"));
			phone.Do("tap btnSortList");
			string screen = phone.Do("scroll listView 20");
			Assert.Contains("listView ListView 26 rows", screen);
			Assert.Equal(new[] { "Gammel sang", "Tur 23" }, new[] { Titles(screen).First(), Titles(screen).Last() });
		}

		[Fact]
		public void ThePickerDropsAFoldersPagesOnBackAndOnASortWhileAPageIsOnItsWay()
		{
			var phone = mPortal.LoggedIn("mette", "mette123");
			phone.Do("menu menu_downloadmedia");
			// Without network a folder opens empty.
			Offline(() => Assert.DoesNotContain("crash:", phone.Do("item listView 0")));
			phone.Do("back");
			Assert.Contains("listView ListView 21 rows", phone.Do("item listView 0"));
			string screen = phone.Do("back");
			Assert.Contains("\"Mine medier\"", screen);
			Assert.DoesNotContain("Tur ", screen);
			phone.Do("item listView 0");
			mPortal.Stalled(() => phone.Do("scroll listView 20"), () => phone.Do("tap btnSortList"));
			Thread.Sleep(300);
			screen = phone.Do("screen");
			int pages;
			var byName = DataManager.Instance.RequestMediaFileListByUser(DataManager.Instance.CurrentLogin.UserId, "", 1, 40, MediaSortOrder.ByName, MediaListType.All, out pages).Select(m => m.Title);
			Assert.Equal(byName, Regex.Matches(screen, @"txtTitle TextView ""([^""]*)""").Cast<Match>().Select(m => m.Groups[1].Value));
		}

		[Theory]
		[InlineData("Ugeplan", "Ugeplan uge 12")]
		[InlineData("zebra", null)]
		public void ASearchFindsTheMatchingMediaOrShowsTheEmptyText(string search, string title)
		{
			var phone = Open(mPortal, "lars", 0);
			string screen = phone.Do("type menuSearch " + search);
			Assert.Equal(title == null ? new string[0] : new[] { title }, Titles(screen));
			Assert.Equal(title == null, screen.Contains("txtNoMedia TextView \"" + Portal.Text("BelteLor.App.General", "NoMediaShown") + "\""));
		}

		[Fact]
		public void MarkedMediaAreDeletedAtThePortalAndOnTheDevice()
		{
			var phone = mPortal.LoggedIn("lars", "lars123");
			DataManager.Instance.AddNewOfflineMediaFile(new MediaFileData { Title = "Kladde", MediaState = MediaState.Offline });
			phone.Do("menu home");
			string screen = phone.Do("item left_drawer 0");
			Assert.DoesNotContain("btnSelected", screen);
			screen = phone.Do("menu menuDeleteMedia");
			phone.Do("tapin listView " + Row(screen, "Kladde") + " btnSelected");
			phone.Do("tapin listView " + Row(screen, "Gammel optagelse") + " btnSelected");
			phone.Do("menu menuActionMediaListDelete");
			screen = phone.Do("dialog " + Portal.Text("BelteLor.App.General", "btnYes"));
			Assert.DoesNotContain("Kladde", screen);
			Assert.DoesNotContain("Gammel optagelse", screen);
			Assert.Contains("Ugeplan uge 12", screen);
			Assert.Null(DataManager.Instance.GetOfflineMediaFileList(MediaSortOrder.ByAddTime, false));
			int pages;
			Assert.DoesNotContain(DataManager.Instance.RequestMediaFileListByUser(1, "", 1, 20, MediaSortOrder.ByAddTime, MediaListType.All, out pages), m => m.Title == "Gammel optagelse");
		}

		[Theory]
		[InlineData("lars", "menuSearch menuUpdate menuImportToChannel menuRemoveUsersFromChannel menuDeleteMedia menuImportMedia menuDownloadMedia menuCreateChannel menuEditChannel menuDeleteChannel menuCopyChannelUrl menuWebmodeChannel")]
		[InlineData("emma", "menuSearch menuUpdate menuRemoveSelfFromChannel menuDeleteMedia menuImportMedia menuDownloadMedia menuCreateChannel menuCopyChannelUrl menuWebmodeChannel")]
		public void AChannelShowsItsMediaAndTheMenuThatFitsTheUser(string user, string items)
		{
			string screen = Channel(mPortal.LoggedIn(user, user + "123"), "5a Dansk");
			Assert.StartsWith("=== MediaListActivity: 5a Dansk ===", screen);
			Assert.Equal(new[] { "Min tegning", "Oplæsning af digt", "Klassebillede 5a" }, Titles(screen));
			Assert.Equal(items, string.Join(" ", Regex.Matches(Regex.Match(screen, "menu: .*").Value, @"(?:: | \| )(\w+)").Cast<Match>().Select(m => m.Groups[1].Value)));
		}

		[Fact]
		public void TheOwnerCopiesOpensAndDeletesHisChannel()
		{
			var phone = mPortal.LoggedIn("lars", "lars123");
			DataManager.Instance.RequestCreateChannel(new CreateChannel { GroupName = "Gammel kanal", Description = "Til prøve" });
			phone.Do("start ChannelListActivity");
			Channel(phone, "Gammel kanal");
			phone.Do("menu menuCopyChannelUrl");
			phone.Do("dialog Kopier");
			Assert.Matches(@"^http://www\.videoportal\.example/group/\d+$", phone.Clipboard);
			phone.Do("dialog 0");
			phone.Do("menu menuWebmodeChannel");
			Assert.Equal("VIEW " + phone.Clipboard, phone.Opened.Last());
			phone.Do("menu menuDeleteChannel");
			string screen = phone.Do("dialog " + Portal.Text("BelteLor.App.General", "btnOK"));
			Assert.StartsWith("=== ChannelListActivity", screen);
			Assert.DoesNotContain("Gammel kanal", screen);
		}

		[Fact]
		public void ThePortalListsWhatTheUserMaySeeAndOnlyHisOwnItemsCanBeDeleted()
		{
			var phone = Open(mPortal, "lars", 3);
			Assert.StartsWith("=== BelteLorActivity", phone.Screen());
			Assert.Contains("ListView ListView 21 rows", phone.Screen());
			string screen = phone.Do("scroll ListView 20");
			Assert.Equal("Tur 01", Titles(screen).Last());
			Assert.Contains("Min tegning", screen);
			phone.Do("type MenuSearch Gammel");
			screen = phone.Do("menu MenuEdit");
			Assert.DoesNotContain("btnSelected", RowOf(screen, Row(screen, "Gammel sang")));
			phone.Do("tapin ListView " + Row(screen, "Gammel tegning") + " btnSelected");
			phone.Do("menu MenuDelete");
			screen = phone.Do("dialog " + Portal.Text("BelteLor.App.General", "btnYes"));
			Assert.DoesNotContain("Gammel tegning", screen);
			Assert.Contains("Gammel sang", screen);
			phone.Do("type MenuSearch Tur");
			Assert.Contains("ListView ListView 25 rows", phone.Do("scroll ListView 20"));
		}

		[Fact]
		public void WithoutNetworkTheDetailsNextPageAddsNothingAndItsProgressDialogCloses()
		{
			var phone = Open(mPortal, "emma", 3);
			phone.Do("item ListView 1");
			for (int i = 0; i < 18; i++)
				phone.Do("tap btnRight");
			Offline(() => Assert.DoesNotContain("progress dialog", phone.Do("tap btnRight")));
			Assert.Contains("btnRight ImageButton invisible", phone.Screen());
		}

		[Fact]
		public void AnItemOpensWithItsDetailsPlaysAndItsMenuWorks()
		{
			var phone = Open(mPortal, "lars", 0);
			string screen = phone.Do("item listView " + Row(phone.Screen(), "Oplæsning af digt"));
			string url = "http://www.videoportal.example/files/2_seed.wav";
			Assert.Contains("mediadetail_surfaceView SurfaceView player=\"" + url + "\" playing", screen);
			Assert.Contains("mediadetail_txtTitle TextView \"Oplæsning af digt\"", screen);
			Assert.Contains("mediadetail_txtPublisher TextView \"Lars Holm\"", screen);
			Assert.Matches("mediadetail_txtDate TextView \"\\d\\d-\\d\\d-\\d{4}\"", screen);
			Assert.Contains("mediadetail_txtViews TextView \"0\"", screen);
			Assert.Contains("mediadetail_txtDescription TextView \"Et digt læst højt\"", screen);
			phone.Do("tap btnRight");
			Assert.False(((MediaController.IMediaPlayerControl)phone.Current).IsPlaying);
			Assert.Contains("player=\"" + url + "\" playing", phone.Do("tap btnLeft"));

			// The download ends while the screen is covered; the screen is done with it when it comes back.
			mPortal.Stalled(() => phone.Do("menu delete"), () => phone.Do("start AboutActivity"));
			string file = Path.Combine(phone.Dir, "sdcard/BelteLor/2_seed.wav");
			Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && new FileInfo(file).Length == 1644, 5000));
			Assert.DoesNotContain("progress dialog", phone.Do("back"));
			phone.Do("menu copy_all");
			Assert.Equal(url, phone.Clipboard);
			phone.Do("dialog 0");
			phone.Do("menu save_as_new_recipe");
			Assert.Equal("VIEW sms: sms_body=" + url, phone.Opened.Last());
		}

		[Fact]
		public void EditAndAddToChannelsAreTheOwnersOnly()
		{
			var phone = Open(mPortal, "lars", 3);
			phone.Do("type MenuSearch skole");
			foreach (var item in new[] { ("item ListView 1", "Skolehaven", false), ("tap btnRight", "Klassebillede 5a", true) })
			{
				string screen = phone.Do(item.Item1);
				Assert.Contains("mediadetail_txtTitle TextView \"" + item.Item2 + "\"", screen);
				Assert.Contains("menu: delete \"Download medie\" | copy_all", screen);
				Assert.Equal(item.Item3, screen.Contains("share \"" + Portal.Text("BelteLor.App.General", "btnEdit") + "\""));
				Assert.Equal(item.Item3, screen.Contains("menu_detail_add_to_channels \"Tilføj til kanaler\""));
			}
		}

		[Fact]
		public void AddToChannelsSendsTheChosenChannels()
		{
			var phone = Open(mPortal, "lars", 0);
			phone.Do("item listView " + Row(phone.Screen(), "Ugeplan uge 12"));
			string screen = phone.Do("menu menu_detail_add_to_channels");
			Assert.StartsWith("=== ChannelListActivity: " + Portal.Text("BelteLor.App.ChooseChannels", "HeadTitle"), screen);
			int row = Row(screen, "Natur og teknologi");
			phone.Do("item listVideos " + row);
			Assert.StartsWith("=== MediaDetailActivity", phone.Do("menu menu_saveselectchannels"));
			int pages;
			Assert.Contains(DataManager.Instance.RequestMediaFileListByChannel(3, -1, 1, 20, MediaSortOrder.ByAddTime, MediaListType.All, out pages).Result.MediaFiles, m => m.Title == "Ugeplan uge 12");
			phone.Do("swipe left");
			Assert.Contains("mediadetail_txtTitle TextView \"Ugeplan uge 12\"", phone.Do("swipe right"));
			Assert.Contains("btnSelected", RowOf(phone.Do("menu menu_detail_add_to_channels"), row));
		}

		// My media and the portal's media, each as its list's pages hold them.
		[Theory]
		[InlineData("mette", 0)]
		[InlineData("emma", 3)]
		public void LeftAndRightMoveToTheNeighboursAndLoadTheListsNextPage(string user, int entry)
		{
			var phone = Open(mPortal, user, entry);
			int pages;
			Func<int, string> title = page => "mediadetail_txtTitle TextView \"" + (entry == 0
				? DataManager.Instance.RequestMediaFileListByUser(DataManager.Instance.CurrentLogin.UserId, "", page / 20 + 1, 20, MediaSortOrder.ByAddTime, MediaListType.All, out pages)
				: DataManager.Instance.RequestGlobalMediaFileList("", page / 20 + 1, 20, MediaSortOrder.ByAddTime, out pages))[page % 20].Title + "\"";
			string screen = phone.Do("item " + (entry == 0 ? "listView" : "ListView") + " 1");
			Assert.Contains("btnLeft ImageButton invisible", screen);
			Assert.Contains(title(1), phone.Do("tap btnRight"));
			Assert.Contains(title(0), phone.Do("swipe right"));
			for (int i = 0; i < 19; i++)
				screen = phone.Do("swipe left");
			Assert.Contains(title(19), screen);
			Assert.Contains("btnRight ImageButton\n", screen);
			Assert.Contains(title(20), phone.Do("tap btnRight"));
		}

		[Fact]
		public void AThumbnailWhoseRowWasDetachedWhileItWaitedLoadsWhenBoundAgain()
		{
			var phone = Open(mPortal, "emma", 0);
			var row = new FrameLayout(phone.Current);
			WebImageView first = new WebImageView(phone.Current), thumbnail = new WebImageView(phone.Current);
			row.AddView(thumbnail);
			string url = "http://www.videoportal.example/images/" + Guid.NewGuid().ToString("N");
			mPortal.Stalled(() =>
			{
				// The loader waits for the first image, so the thumbnail's job waits in its queue.
				first.LoadAsync(url + "-a.png", false);
				Thread.Sleep(300);
				thumbnail.LoadAsync(url + "-b.png", false);
				row.RemoveView(thumbnail);
				row.AddView(thumbnail);
				thumbnail.LoadAsync(url + "-b.png", false);
			});
			Assert.True(SpinWait.SpinUntil(() => { phone.Pump(); return thumbnail.DisplayedChild == 1; }, 10000));
		}

		[Fact]
		public void ListThumbnailsAreKeptInTheDiskCache()
		{
			var phone = Open(mPortal, "emma", 0);
			DateTime date;
			byte[] bytes = null;
			using (var cache = new SqliteDataCache(Path.Combine(phone.Dir, "files/photo.cache")))
				Assert.True(SpinWait.SpinUntil(() => cache.Get("http://www.videoportal.example/files/4_seed.png", out date, out bytes), 5000));
			Assert.Equal(PublishTests.Png, bytes);
		}
	}
}
