using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BelteLor.Data;
using BelteLor.Data.Media;
using Device;
using Xunit;

namespace BelteLor.Tests
{
	public class PublishTests : IClassFixture<Portal>
	{
		internal static readonly byte[] Png = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
		readonly Portal mPortal;

		public PublishTests(Portal portal)
		{
			mPortal = portal;
		}

		[Fact]
		public void APickedPictureIsPublishedWithItsDetailsIntoTheChosenChannel()
		{
			var phone = mPortal.LoggedIn("lars", "lars123");
			Drop(phone, "Pictures/gaard.png", Png);
			phone.Do("menu home");
			phone.Do("item left_drawer 5");
			phone.Do("menu pickImage");
			Assert.StartsWith("=== MediaPublishActivity", phone.Do("pick Pictures/gaard.png"));
			phone.Do("type editTitle Gården");
			phone.Do("type editDescription Set fra vinduet");
			phone.Do("type editTags skole forår");
			phone.Do("tap btnCategory");
			phone.Do("dialog Musik");
			phone.Do("tap btnLicense");
			phone.Do("dialog CC BY");
			phone.Do("tap btnPrivate");
			phone.Do("item listChannelSelect " + Portal.Row(Portal.Until(phone, "5a Dansk"), "5a Dansk"));
			string screen = phone.Do("menu menu_publish_media");
			Assert.StartsWith("=== MediaListActivity", screen);
			Assert.Contains("txtTopicTitle TextView \"Gården\"", screen);

			Assert.Contains("TextView \"" + Portal.Text("BelteLor.App.MediaListActivity", "WaitConverting"), Portal.Until(phone, Portal.Text("BelteLor.App.MediaListActivity", "WaitConverting")));
			int pages;
			var item = DataManager.Instance.RequestMediaFileListByChannel(1, -1, 1, 20, MediaSortOrder.ByAddTime, MediaListType.All, out pages).Result.MediaFiles.Single(m => m.Title == "Gården");
			Assert.Equal(new object[] { "Set fra vinduet", "skole forår", "Musik", LicenseType.BY, true, MediaType.Image },
				new object[] { item.Description, item.Keywords, item.CategoryName, item.LicenseType, item.IsPublic, item.MediaType });
		}

		[Fact]
		public void AnEditedItemIsSentAndShownByTheDetail()
		{
			var phone = mPortal.LoggedIn("mette", "mette123");
			phone.Do("menu home");
			phone.Do("item left_drawer 0");
			phone.Do("item listView 1");
			string screen = phone.Do("menu share");
			Assert.Contains("editTitle EditText \"Skolehaven\"", screen);
			Assert.Contains("editDescription EditText \"Bedene i maj\"", screen);
			Assert.Contains("btnCategory Button \"Natur/teknologi\"", screen);
			Assert.Contains("btnPrivate ToggleButton [ ] \"Offentlig\"", screen);
			phone.Do("type editTitle Skolehaven i juni");
			screen = phone.Do("menu menu_publish_media");
			Assert.StartsWith("=== MediaDetailActivity", screen);
			Assert.Contains("mediadetail_txtTitle TextView \"Skolehaven i juni\"", screen);
			Assert.Equal("Bedene i maj", Uploaded("Skolehaven i juni", 1)[0].Description);
			// An edit the portal refuses (another user's item) is reported as failed.
			Assert.False(DataManager.Instance.RequestMediaFileEdit(new MediaFileData { MediaId = 1, Title = "Ikke min", MediaState = MediaState.Uploaded }));
		}

		[Fact]
		public void MovieCutUploadsTheMarkedVideosAndPictures()
		{
			var phone = mPortal.LoggedIn("emma", "emma123");
			Drop(phone, "Movies/klip.mp4", new byte[40000]);
			Drop(phone, "Pictures/tegning.png", Png);
			string screen = OpenMovieCut(phone);
			Assert.Contains("BtnTopMovies TextView \"" + Portal.Text("BelteLor.App.MovieCut", "BtnMovies") + " (1)\"", screen);
			Assert.Contains("BtnTopPics TextView \"" + Portal.Text("BelteLor.App.MovieCut", "BtnPictures") + " (1)\"", screen);
			phone.Do("tapin GridView 0 toggleImg");
			phone.Do("tapin GridView 1 toggleImg");
			phone.Do("menu MenuUpload");
			screen = Portal.Until(phone, Portal.Text("BelteLor.App.Alerts", "MoviecutAlertSuccess"));
			Assert.Contains("dialog \"" + Portal.Text("BelteLor.App.MovieCut", "TitleUpload") + "\": \"" + Portal.Text("BelteLor.App.Alerts", "MoviecutAlertSuccess"), screen);
			Assert.Equal(MediaType.Video, Uploaded("klip", 1)[0].MediaType);
			Assert.Equal(MediaType.Image, Uploaded("tegning", 1)[0].MediaType);
		}

		[Fact]
		public void AbortCancelsTheQueuedMovieCutUploads()
		{
			var phone = mPortal.LoggedIn("emma", "emma123");
			Drop(phone, "Movies/afbrudt.mp4", new byte[40000]);
			Drop(phone, "Pictures/afbrudt.png", Png);
			int pages, before = DataManager.Instance.RequestMediaFileListByUser(3, "", 1, 100, MediaSortOrder.ByAddTime, MediaListType.All, out pages).Count;
			UploadQueueTests.Hold();
			try
			{
				OpenMovieCut(phone);
				phone.Do("tapin GridView 0 toggleImg");
				phone.Do("tapin GridView 1 toggleImg");
				// The first timer tick may already count the first file as the one being sent.
				Assert.Matches("dialog \"" + string.Format(Portal.Text("BelteLor.App.Dialog", "TitleUploading"), "[01]", 2), phone.Do("menu MenuUpload"));
				Assert.Contains(Portal.Text("BelteLor.App.MovieCut", "AlertCanceledUpload"), phone.Do("dialog " + Portal.Text("BelteLor.App.General", "btnAbort")));
				Assert.Null(DataManager.Instance.GetOfflineMediaFileList(MediaSortOrder.ByAddTime, true));
			}
			finally
			{
				DataManager.Instance.StartUploadThread();
			}
			Thread.Sleep(1500);
			Assert.Equal(before, DataManager.Instance.RequestMediaFileListByUser(3, "", 1, 100, MediaSortOrder.ByAddTime, MediaListType.All, out pages).Count);
		}

		[Fact]
		public void MultiUploadPublishesTheMarkedPhotosTogether()
		{
			var phone = mPortal.LoggedIn("lars", "lars123");
			File.SetLastWriteTime(Drop(phone, "Pictures/tavle1.png", Png), DateTime.Now.AddMinutes(-3));
			File.SetLastWriteTime(Drop(phone, "Pictures/tavle2.png", Png), DateTime.Now.AddMinutes(-2));
			Drop(phone, "Movies/film.mp4", new byte[100]);
			phone.Do("menu home");
			Assert.Contains("gridview GridView 2 rows", phone.Do("item left_drawer 6"));
			phone.Do("tapin gridview 0 toggleImg");
			phone.Do("tapin gridview 1 toggleImg");
			// A newer photo taken meanwhile comes first when the screen is back; the marks stay on their photos.
			File.SetLastWriteTime(Drop(phone, "Pictures/tavle3.png", Png), DateTime.Now.AddMinutes(-1));
			phone.Do("start AboutActivity");
			Assert.Contains("gridview GridView 3 rows", phone.Do("back"));
			Assert.StartsWith("=== MediaPublishActivity", phone.Do("menu pick_finish"));
			phone.Do("type editTitle Tavlebilleder");
			Assert.StartsWith("=== MediaListActivity", phone.Do("menu menu_publish_media"));
			Assert.Equal(new[] { "tavle1.png", "tavle2.png" }, Uploaded("Tavlebilleder", 2).Select(m => m.DownloadUrl.Substring(m.DownloadUrl.IndexOf('_') + 1)).OrderBy(n => n));
		}

		[Theory]
		[InlineData("item left_drawer 2", "item gridView_open 0", "menu MenuUpload")]
		[InlineData("item left_drawer 6", "screen", "menu pick_finish")]
		public void GoingOnWithNothingMarkedIsRefused(string open, string then, string goOn)
		{
			var phone = mPortal.LoggedIn("mette", "mette123");
			Drop(phone, "Pictures/umarkeret.png", Png);
			phone.Do("menu home");
			phone.Do(open);
			phone.Do(then);
			string screen = phone.Do(goOn);
			Assert.DoesNotContain("=== MediaPublishActivity", screen);
			Assert.Contains(Portal.Text("BelteLor.App.MovieCut", "AlertNoSelected"), screen);
		}

		[Theory]
		[InlineData("Pictures/art.png", MediaType.Image)]
		[InlineData("Movies/art.mp4", MediaType.Video)]
		[InlineData("BelteLor/art.3gp", MediaType.Audio)]
		public void AFileIsPublishedAsItsKindOfMedia(string file, MediaType type)
		{
			var phone = mPortal.LoggedIn("lars", "lars123");
			phone.Do("start MediaPublishActivity MediaUrlKey=" + Drop(phone, file, Png));
			phone.Do("type editTitle " + file.Replace('/', '-'));
			phone.Do("menu menu_publish_media");
			Assert.Equal(type, Uploaded(file.Replace('/', '-'), 1)[0].MediaType);
		}

		internal static string Drop(Phone phone, string file, byte[] bytes)
		{
			string path = Path.Combine(phone.Dir, "sdcard", file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, bytes);
			return path;
		}

		static string OpenMovieCut(Phone phone)
		{
			phone.Do("menu home");
			phone.Do("item left_drawer 2");
			return phone.Do("item gridView_open 0");
		}

		// The user's items of that title at the replacement, once it holds as many.
		static List<MediaFileData> Uploaded(string title, int count)
		{
			List<MediaFileData> found = null;
			for (int i = 0; i < 150 && (found == null || found.Count < count); i++, Thread.Sleep(100))
			{
				int pages;
				found = DataManager.Instance.RequestMediaFileListByUser(DataManager.Instance.CurrentLogin.UserId, title, 1, 20, MediaSortOrder.ByAddTime, MediaListType.All, out pages)?.Where(m => m.Title == title).ToList();
			}
			return found;
		}
	}
}
