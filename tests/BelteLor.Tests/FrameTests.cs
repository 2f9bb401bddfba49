using System.IO;
using System.Xml.Linq;
using Android.Widget;
using BelteLor.Activities.Media;
using BelteLor.Data;
using BelteLor.Data.Media;
using Device;
using Xunit;

namespace BelteLor.Tests
{
	// The frame every screen shares: drawer, logout, About, Toolbox, record video, pick media.
	public class FrameTests : IClassFixture<Portal>
	{
		readonly Portal mPortal;

		public FrameTests(Portal portal)
		{
			mPortal = portal;
		}

		Phone Lars()
		{
			return mPortal.LoggedIn("lars", "lars123");
		}

		[Fact]
		public void TheHomeButtonAndTheMenuKeyOpenAndCloseTheDrawerOfNineEntries()
		{
			var phone = Lars();
			string screen = phone.Do("menu home");
			Assert.Contains("drawer_layout DrawerLayout (drawer open)", screen);
			var keys = new[] { "MyMedia", "MyChannels", "ToolBox", "BelteLor", "btnRecordVideo", "btnPickVideo", "MultiUpload", "AboutApp", "Logout" };
			for (int i = 0; i < keys.Length; i++)
				Assert.Matches($"\\[{i}\\] imgMenuItem ImageView bg=\\w+ \\| txtMenuItem TextView \"{Portal.Text("BelteLor.App.Menu", keys[i])}\"", screen);
			Assert.Contains("left_drawer ListView 9 rows", screen);
			Assert.Contains("(drawer closed)", phone.Do("key menu"));
			Assert.Contains("(drawer open)", phone.Do("key menu"));
			Assert.Contains("(drawer closed)", phone.Do("menu home"));
		}

		[Theory]
		[InlineData(0, "MediaListActivity")]
		[InlineData(1, "ChannelListActivity")]
		[InlineData(3, "BelteLorActivity")]
		[InlineData(6, "MultiUploadPickerActivity")]
		public void ADrawerEntryOpensItsScreen(int entry, string activity)
		{
			var phone = Lars();
			phone.Do("start AboutActivity");
			phone.Do("menu home");
			Assert.StartsWith("=== " + activity + ":", phone.Do("item left_drawer " + entry));
		}

		[Theory]
		[InlineData("MediaListActivity", 0, "mymedia_selected")]
		[InlineData("ChannelListActivity", 1, "mychannels_selected")]
		[InlineData("OpenActivity", 2, "toolbox_selected")]
		[InlineData("BelteLorActivity", 3, "beltelor_selected")]
		[InlineData("AboutActivity", 7, "about_selected")]
		public void TheCurrentScreensEntryIsMarkedAndDoesNothing(string activity, int entry, string icon)
		{
			var phone = Lars();
			phone.Do("start " + activity);
			var current = phone.Current;
			string screen = phone.Do("menu home");
			Assert.Contains($"[{entry}] imgMenuItem ImageView bg={icon} |", screen);
			Assert.Single(screen.Split('\n'), l => l.Contains("imgMenuItem") && l.Contains("_selected"));
			phone.Do("item left_drawer " + entry);
			Assert.Same(current, phone.Current);
			Assert.Null(phone.Dialog);
		}

		[Fact]
		public void LogoutForgetsTheAutoLoginAndRelaunchesTheLogin()
		{
			var phone = mPortal.Launch();
			phone.Do("type editUsername lars");
			phone.Do("type editPassword lars123");
			phone.Do("tap switchAutoLogin");
			phone.Do("tap btnLogin");
			phone.Do("menu home");
			Assert.Contains($"dialog \"{Portal.Text("BelteLor.App.Menu", "Logout")}\": \"{Portal.Text("BelteLor.App.Welcome", "LogOutAreYouSure")}\"", phone.Do("item left_drawer 8"));
			Assert.StartsWith("=== LoginActivity", phone.Do("dialog " + Portal.Text("BelteLor.App.General", "btnYes")));
			string screen = mPortal.Launch(phone.Dir).Screen();
			Assert.StartsWith("=== LoginActivity", screen);
			Assert.Contains("editUsername EditText \"\" hint", screen);
		}

		[Fact]
		public void WithNoOneLoggedInTheFrameAsksToLogOutAndNoOnlyClosesIt()
		{
			var phone = mPortal.Launch();
			string question = Portal.Text("BelteLor.App.Welcome", "LogOutAreYouSure");
			Assert.Contains(question, phone.Do("start AboutActivity"));
			string screen = phone.Do("dialog " + Portal.Text("BelteLor.App.General", "btnNo"));
			Assert.StartsWith("=== AboutActivity", screen);
			Assert.DoesNotContain(question, screen);
		}

		[Fact]
		public void AboutShowsItsTextAndTheManifestsVersion()
		{
			var phone = Lars();
			phone.Do("menu home");
			Assert.StartsWith($"=== AboutActivity: {Portal.Text("BelteLor.App.AboutBelteLor", "HeadTitle")} ===", phone.Do("item left_drawer 7"));
			var manifest = XDocument.Load(Path.Combine(Portal.Root, "src/BelteLor/Properties/AndroidManifest.xml"));
			string version = (string)manifest.Root.Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android"));
			Assert.Equal(Portal.Text("BelteLor.App.AboutBelteLor", "MainTextAndroid") + "\n\nVersion: " + version, phone.Find<TextView>("headTxt").Text);
		}

		[Fact]
		public void TheToolboxShowsItsToolsAndOpensThem()
		{
			var phone = Lars();
			phone.Do("menu home");
			string screen = phone.Do("item left_drawer 2");
			Assert.StartsWith($"=== OpenActivity: {Portal.Text("BelteLor.App.Menu", "ToolBox")} ===", screen);
			Assert.Contains("gridView_open GridView 11 rows", screen);
			Assert.Contains("[3] open_item_image ImageView src=tiki_toki | open_item_title TextView \"Tiki-Toki\"", screen);
			Assert.Contains("opened: VIEW http://www.mediaportal.example/app/tikitoki/", phone.Do("item gridView_open 3"));
			Assert.StartsWith("=== RecordSoundActivity", phone.Do("item gridView_open 1"));
		}

		[Theory]
		[InlineData(MediaState.Offline, false)]
		[InlineData(MediaState.OfflinePendingBelteLorUpload, true)]
		public void MovieCutIsRefusedWhileAnUploadWaits(MediaState state, bool refused)
		{
			var phone = Lars();
			phone.Do("start OpenActivity");
			UploadQueueTests.Hold();
			DataManager.Instance.AddNewOfflineMediaFile(new MediaFileData { Title = "Klip", MediaState = state, Filename = Path.Combine(phone.Dir, "klip.mp4") });
			string screen = phone.Do("item gridView_open 0");
			Assert.Equal(refused, screen.Contains(Portal.Text("BelteLor.App.MovieCut", "ErrUploadInProgress")));
			Assert.Equal(refused ? "OpenActivity" : "MovieCutActivity", phone.Current.GetType().Name);
		}

		[Theory]
		[InlineData("tap btnRecordVideo", true)]
		[InlineData("item left_drawer 4", false)]
		public void RecordVideoShowsTheTipsThenCaptures(string how, bool answer)
		{
			var phone = Lars();
			if (how.StartsWith("item")) phone.Do("menu home");
			Assert.Contains($"dialog \"Tips ved videooptagelse\": \"{Portal.Text("BelteLor.App.Video", "VideoRecordMessage")}\"", phone.Do(how));
			Assert.Contains("waiting for pick: android.media.action.VIDEO_CAPTURE", phone.Do("dialog " + Portal.Text("BelteLor.App.General", "btnOK")));
			File.WriteAllText(Path.Combine(phone.Dir, "optagelse.mp4"), "video");
			string screen = phone.Do(answer ? "pick " + Path.Combine(phone.Dir, "optagelse.mp4") : "back");
			Assert.Equal(answer, screen.Contains(Portal.Text("BelteLor.App.Video", "VideoRecorded")));
		}

		[Theory]
		[InlineData("tap btnPickMedia", "pickImage", "image/*", "foto.jpg", "Pictures")]
		[InlineData("item left_drawer 5", "pickVideo", "video/*", "klip.mp4", "Movies")]
		public void PickedMediaOpensThePublishScreenWithItsPath(string how, string item, string mime, string file, string folder)
		{
			var phone = Lars();
			if (how.StartsWith("item")) phone.Do("menu home");
			Assert.Contains("popup: pickImage \"Vælg billede\" | pickVideo \"Vælg video\"", phone.Do(how));
			Assert.Contains("waiting for pick: PICK " + mime, phone.Do("menu " + item));
			File.WriteAllText(Path.Combine(phone.Dir, file), "medie");
			phone.Do("pick " + Path.Combine(phone.Dir, file));
			Assert.IsType<MediaPublishActivity>(phone.Current);
			Assert.Equal(Path.Combine(phone.Dir, "sdcard", folder, file), phone.Current.Intent.GetStringExtra("MediaUrlKey"));
		}

		[Fact]
		public void PushNotificationsOpensInTheFrameWithItsEntryMarked()
		{
			var phone = Lars();
			Assert.StartsWith($"=== PushNotificationsActivity: {Portal.Text("BelteLor.App.Menu", "ToolBox")} ===", phone.Do("start PushNotificationsActivity"));
			Assert.Contains("[8] imgMenuItem ImageView bg=notifications_selected", phone.Do("menu home"));
		}
	}
}
