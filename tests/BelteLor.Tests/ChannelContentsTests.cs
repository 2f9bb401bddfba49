using System;
using System.IO;
using System.Threading;
using BelteLor.Data;
using BelteLor.Data.Channel;
using BelteLor.Data.Media;
using Device;
using Xunit;
using static BelteLor.Tests.Portal;

namespace BelteLor.Tests
{
	// Issue 7: importing and downloading a channel's media, removing members, importing users.
	public class ChannelContentsTests : IClassFixture<Portal>
	{
		readonly Portal mPortal;
		static bool sMetteHasSix;

		public ChannelContentsTests(Portal portal)
		{
			mPortal = portal;
		}

		Phone InChannel(string user, string channel)
		{
			var phone = mPortal.LoggedIn(user, user + "123");
			phone.Do("item listVideos " + Row(phone.Screen(), channel));
			return phone;
		}

		static void Mark(Phone phone, string list, string text, string toggle = "btnSelected")
		{
			phone.Do($"tapin {list} {Row(phone.Screen(), text)} {toggle}");
		}

		[Theory]
		[InlineData("lars", "Klassebillede 5a", false)]
		[InlineData("emma", "Min tegning", true)]
		public void ImportedMediaShowInTheChannelAndANonOwnerIsToldTheOwnerMustApprove(string user, string title, bool told)
		{
			mPortal.LoggedIn("lars", "lars123");
			string name = "Godkendes " + user;
			int gid = DataManager.Instance.RequestCreateChannel(new CreateChannel { GroupName = name, Description = "Ejeren godkender medier", VideoUploadType = VideoUploadType.OwnerApprove }).ChannelId;
			DataManager.Instance.RequestAddPupil(gid, "emma");

			var phone = InChannel(user, name);
			Assert.DoesNotContain(title, phone.Screen());
			phone.Do("menu menuImportMedia");
			if (user == "lars")
				phone.Do("item listView " + Row(phone.Screen(), "Mine medier"));
			Mark(phone, "listView", title);
			phone.Do("menu itemPickForImport");
			string screen = phone.Do("dialog 0");
			Assert.Equal(told, screen.Contains(Portal.Text("BelteLor.App.MediaListActivity", "OwnerMustApprove")));
			if (told)
				screen = phone.Do("dialog 0");
			Assert.StartsWith("=== MediaListActivity: " + name, screen);
			Assert.Contains(title, screen);
		}

		[Fact]
		public void DownloadSavesTheMarkedFilesIntoStorage()
		{
			var phone = InChannel("lars", "5a Dansk");
			phone.Do("menu menuDownloadMedia");
			phone.Do("item listView 0");
			Mark(phone, "listView", "Ugeplan uge 12");
			phone.Do("back");
			phone.Do("item listView 0");
			Mark(phone, "listView", "Ugeplan uge 12");
			Mark(phone, "listView", "Oplæsning af digt");
			Mark(phone, "listView", "Klassebillede 5a");
			phone.Do("menu itemPickForImport");
			Assert.Contains("dialog \"Download færdig\"", phone.Do("dialog 0"));
			string dir = Path.Combine(phone.Dir, "sdcard/BelteLor");
			var files = Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName);
			Array.Sort(files);
			Assert.Equal(new[] { "1_seed.png", "2_seed.wav" }, files);
			Assert.Equal("RIFF", File.ReadAllText(Path.Combine(dir, "2_seed.wav")).Substring(0, 4));

			// A download that fails stops there, says so and leaves no file.
			phone.Do("dialog OK");
			phone.Do("item listView 0");
			Mark(phone, "listView", "Ugeplan uge 12");
			phone.Do("menu itemPickForImport");
			Offline(() => Assert.Contains("Kunne ikke downloade alle medier", phone.Do("dialog 0")));
			Assert.False(File.Exists(Path.Combine(dir, "3_seed.pdf")));
		}

		[Theory]
		[InlineData("menuImportMedia")]
		[InlineData("menuDownloadMedia")]
		public void GoingIntoAFolderAndBackShowsTheFoldersAgain(string menu)
		{
			var phone = InChannel("lars", "5a Dansk");
			phone.Do("menu " + menu);
			for (int i = 0; i < 20; i++)
			{
				Assert.Contains("Oplæsning af digt", phone.Do("item listView 0"));
				string screen = phone.Do("back");
				Assert.DoesNotContain("crash:", screen);
				Assert.Contains("\"Mine medier\"", screen);
			}
		}

		[Fact]
		public void CancellingADownloadRemovesThePartialFile()
		{
			var phone = InChannel("lars", "5a Dansk");
			phone.Do("menu menuDownloadMedia");
			phone.Do("item listView 0");
			Mark(phone, "listView", "Oplæsning af digt");
			phone.Do("menu itemPickForImport");
			string file = Path.Combine(phone.Dir, "sdcard/BelteLor/2_seed.wav");
			mPortal.Stalled(() =>
			{
				Assert.Contains("Downloader medier - 1/1", phone.Do("dialog 0"));
				Assert.True(File.Exists(file));
			}, () =>
			{
				Assert.DoesNotContain("progress dialog", phone.Do("back"));
				Assert.False(File.Exists(file));
			}, 400);
		}

		[Theory]
		[InlineData("menuDownloadMedia", true)]
		[InlineData("menuImportMedia", false)]
		public void OnlyADownloadIsLimitedToFiveItems(string menu, bool limited)
		{
			var phone = InChannel("mette", "Lærerværelset");
			if (!sMetteHasSix)
			{
				// Five more of her own, uploaded by the app's upload queue.
				UploadQueueTests.Hold();
				DataManager.Instance.StartUploadThread();
				for (int i = 1; i <= 5; i++)
				{
					string file = Path.Combine(phone.Dir, "sdcard", "foto" + i + ".png");
					File.WriteAllBytes(file, PublishTests.Png);
					DataManager.Instance.AddNewOfflineMediaFile(new MediaFileData { Title = "Foto " + i, Filename = file, MediaType = MediaType.Image, MediaState = MediaState.OfflinePendingBelteLorUpload, AddTime = DateTime.Now });
				}
				for (int i = 0; i < 300 && DataManager.Instance.GetOfflineMediaFileList(MediaSortOrder.ByAddTime, true) != null; i++)
					Thread.Sleep(100);
				sMetteHasSix = true;
			}
			phone.Do("menu " + menu);
			phone.Do("item listView 0");
			for (int row = 1; row <= 5; row++)
				phone.Do("tapin listView " + row + " btnSelected");
			string screen = phone.Do("tapin listView 6 btnSelected");
			Assert.Equal(limited, screen.Contains("Du kan max downloade 5 medier af gangen"));
			Assert.Matches(@"\[6\][^\n]*ToggleButton \[" + (limited ? " " : "x") + @"\]", screen);
		}

		[Fact]
		public void TheOwnerRemovesTheMarkedMembers()
		{
			var phone = InChannel("lars", "Lærerværelset");
			string screen = phone.Do("menu menuRemoveUsersFromChannel");
			Assert.DoesNotContain("Indlæser", screen);
			Mark(phone, "listView", "Birgit Skov");
			phone.Do("menu menuItemPick");
			Assert.StartsWith("=== MediaListActivity", phone.Do("dialog 0"));
			screen = phone.Do("menu menuRemoveUsersFromChannel");
			Assert.Contains("Mette Kjær", screen);
			Assert.DoesNotContain("Birgit Skov", screen);
		}

		[Fact]
		public void AMemberRemovesHimselfFromTheChannel()
		{
			var phone = InChannel("emma", "5a Dansk");
			phone.Do("menu menuRemoveSelfFromChannel");
			string screen = phone.Do("dialog 0");
			Assert.StartsWith("=== ChannelListActivity", screen);
			Assert.DoesNotContain("5a Dansk", screen);
		}

		[Fact]
		public void ImportUsersAddsMarkedStaffAndAWholeClass()
		{
			var phone = InChannel("lars", "Natur og teknologi");
			Assert.Contains("ListViewImport ListView 3 rows", phone.Do("menu menuImportToChannel"));
			phone.Do("item ListViewImport 0");
			Mark(phone, "ListViewImport", "Birgit Skov", "btnPickForImport");
			phone.Do("back");
			phone.Do("item ListViewImport 1");
			phone.Do("item ListViewImport " + Row(phone.Screen(), "5b"));
			Mark(phone, "ListViewImport", "Tilføj alle", "btnPickForImport");
			Assert.Contains("Brugere er tilføjet til din kanal.", phone.Do("menu edit"));
			phone.Do("dialog Gå til kanalen");
			string screen = phone.Do("menu menuRemoveUsersFromChannel");
			Assert.Contains("Birgit Skov", screen);
			Assert.Contains("Sofie Dahl", screen);
			Assert.DoesNotContain("Mette Kjær", screen);
		}

		[Fact]
		public void WithSeveralInstitutionsBackFromAClassFetchesTheClassesBehindTheProgressDialog()
		{
			var phone = mPortal.LoggedIn("mette", "mette123");
			DataManager.Instance.RequestCreateChannel(new CreateChannel { GroupName = "Musik 7x", Description = "Sang og spil" });
			phone.Do("item listVideos " + Row(phone.Do("start ChannelListActivity"), "Musik 7x"));
			phone.Do("menu menuImportToChannel");
			phone.Do("item ListViewImport 1");
			phone.Do("item ListViewImport " + Row(phone.Screen(), "Sydskolen"));
			Assert.Contains("Noah Friis", phone.Do("item ListViewImport " + Row(phone.Screen(), "7x")));
			mPortal.Stalled(() => Assert.Contains("progress dialog", phone.Do("back")));
			string screen = Until(phone, "ListViewImport ListView 1 rows");
			Assert.Contains("txtTitle TextView \"7x\"", screen);
			Assert.DoesNotContain("progress dialog", screen);
		}

		[Theory]
		[InlineData(0, 1)]
		[InlineData(1, 0)]
		public void AWholeClassAndSinglePupilsExcludeEachOther(int first, int last)
		{
			var phone = InChannel("lars", "5a Dansk");
			phone.Do("menu menuImportToChannel");
			phone.Do("item ListViewImport 1");
			phone.Do("item ListViewImport " + Row(phone.Screen(), "5a"));
			phone.Do($"tapin ListViewImport {first} btnPickForImport");
			string screen = phone.Do($"tapin ListViewImport {last} btnPickForImport");
			Assert.Contains($"\"Tilføj alle\" | btnPickForImport ToggleButton [{(last == 0 ? "x" : " ")}]", screen);
			Assert.Contains($"\"Emma Berg\" | btnPickForImport ToggleButton [{(last == 1 ? "x" : " ")}]", screen);
		}

		[Theory]
		[InlineData("oliver", true)]
		[InlineData("ukendt", false)]
		public void APupilImportsByUserNameOnly(string userName, bool known)
		{
			var phone = mPortal.LoggedIn("emma", "emma123");
			phone.Do("menu menu_createchannel");
			phone.Do("tap img_btn_class");
			phone.Do("type edt_create_channel_name Emmas kanal");
			phone.Do("menu menu_create_channel_create");
			string screen = phone.Do("dialog " + Portal.Text("BelteLor.App.CreateChannel", "FinishedOkBtn"));
			Assert.Contains("ListViewImport ListView 1 rows", screen);
			Assert.Contains(Portal.Text("BelteLor.App.ImportToChannel", "InitialImportKnownName"), screen);
			Assert.Empty(phone.Errors);
			phone.Do("item ListViewImport 0");
			phone.Do("type EditText " + userName);
			// The lookup waits for the portal off the UI thread, so the screen answers before the portal does.
			mPortal.Stalled(() => Assert.DoesNotContain("\"Tilføj bruger\"", phone.Do("dialog Tilføj")));
			screen = Until(phone, "\"Tilføj bruger\"");
			Assert.Contains(known ? "Bruger fundet og tilføjet til importlisten" : "Kunne ikke finde nogen bruger med brugernavn: " + userName, screen);
			if (!known)
				return;
			phone.Do("dialog 0");
			phone.Do("tap ButtonImport");
			phone.Do("dialog Gå til kanalen");
			Assert.Contains("Oliver Lund", phone.Do("menu menuRemoveUsersFromChannel"));
		}
	}
}
