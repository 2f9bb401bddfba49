using System.IO;
using System.Linq;
using Device;
using Xunit;

namespace BelteLor.Tests
{
	// Sounds: the recorder and the sound library of the app's storage folder.
	public class SoundTests : IClassFixture<Portal>
	{
		readonly Portal mPortal;

		public SoundTests(Portal portal)
		{
			mPortal = portal;
		}

		Phone Recorder(params string[] sounds)
		{
			var phone = mPortal.LoggedIn("emma", "emma123");
			foreach (string sound in sounds)
				PublishTests.Drop(phone, "BelteLor/" + sound, new byte[] { 1 });
			phone.Do("menu home");
			phone.Do("item left_drawer 2");
			Assert.Contains("btn_stoprecord Button \"Stop\" disabled", phone.Do("item gridView_open 1"));
			return phone;
		}

		Phone Recorded(params string[] sounds)
		{
			var phone = Recorder(sounds);
			Assert.Contains("btn_record Button \"Optag\" disabled", phone.Do("tap btn_record"));
			Assert.DoesNotContain("\"00:00\"", phone.Do("wait 2500"));
			Assert.Contains("etTitle EditText \"Lyd ", phone.Do("tap btn_stoprecord"));
			return phone;
		}

		static string Sound(Phone phone, string name) => Path.Combine(phone.Dir, "sdcard/BelteLor", name);

		[Fact]
		public void ARecordingIsSavedUnderItsNameIntoTheLibrary()
		{
			var phone = Recorded();
			phone.Do("type etTitle Morgensang");
			string screen = phone.Do("menu action_save");
			Assert.StartsWith("=== SoundMediaLibraryActivity", screen);
			Assert.Contains("[0] soundMediaItemImg ImageView src=sound_icon_play | txtSoundFileTitle TextView \"Morgensang\"", screen);
			Assert.StartsWith("stand-in recording", File.ReadAllText(Sound(phone, "Morgensang.3gp")));
			Assert.Single(Directory.GetFiles(Sound(phone, "")));
		}

		[Theory]
		[InlineData(false, "menu action_archive|dialog 0|item list 0", "Kor.mp3")]
		[InlineData(true, "type etTitle Solo|menu action_upload", "Solo.3gp")]
		public void ARecordingOrALibrarySoundIsHandedToThePublishScreen(bool record, string commands, string sound)
		{
			var phone = record ? Recorded("Kor.mp3") : Recorder("Kor.mp3");
			foreach (string command in commands.Split('|'))
				phone.Do(command);
			Assert.Equal("MediaPublishActivity", phone.Current.GetType().Name);
			Assert.Equal(Sound(phone, sound), phone.Current.Intent.GetStringExtra("MediaUrlKey"));
		}

		[Fact]
		public void ATakenNameIsRefused()
		{
			var phone = Recorded("Kor.3gp");
			phone.Do("type etTitle Kor");
			Assert.Contains("dialog \"" + Portal.Text("BelteLor.App.General", "AlertError") + "\"", phone.Do("menu action_save"));
			Assert.Equal(2, Directory.GetFiles(Sound(phone, "")).Length);
		}

		Phone Library(params string[] files)
		{
			var phone = mPortal.LoggedIn("emma", "emma123");
			foreach (string file in files)
				PublishTests.Drop(phone, file.Contains("/") ? file : "BelteLor/" + file, new byte[] { 1 });
			phone.Do("start SoundMediaLibraryActivity");
			return phone;
		}

		[Fact]
		public void TheLibraryListsOnlyTheSoundFilesOfTheStorageFolder()
		{
			var phone = Library("c.m4a", "a.3gp", "film.mp4", "b.MP3", "d.wav", "foto.jpg", "noter.txt", "Music/e.mp3");
			string screen = phone.Screen();
			Assert.Contains("list ListView 4 rows", screen);
			string date = Portal.Text("BelteLor.App.SoundMediaLibraryActivity", "Date") + System.DateTime.Now.ToString("dd-MM-yyyy");
			foreach (var row in new[] { "[0] soundMediaItemImg ImageView src=sound_icon_play | txtSoundFileTitle TextView \"a\" | txtSoundFileDate TextView \"" + date + "\"", "[1] soundMediaItemImg ImageView src=sound_icon_play | txtSoundFileTitle TextView \"b\"", "[2] soundMediaItemImg ImageView src=sound_icon_play | txtSoundFileTitle TextView \"c\"", "[3] soundMediaItemImg ImageView src=sound_icon_play | txtSoundFileTitle TextView \"d\"" })
				Assert.Contains(row, screen);
		}

		[Fact]
		public void OneClipPlaysAtATimeAndATapStopsIt()
		{
			var phone = Library("a.3gp", "b.3gp");
			Assert.Contains("[0] soundMediaItemImg ImageView src=sound_icon_stop", phone.Do("tapin list 0 soundMediaItemImg"));
			string screen = phone.Do("tapin list 1 soundMediaItemImg");
			Assert.DoesNotContain("sound_icon_stop", screen);
			Assert.Contains("[1] soundMediaItemImg ImageView src=sound_icon_stop", phone.Do("tapin list 1 soundMediaItemImg"));
			Assert.DoesNotContain("sound_icon_stop", phone.Do("tapin list 1 soundMediaItemImg"));
		}

		[Theory]
		[InlineData("menu menu_sound_media_action_delete", "a.3gp,c.3gp")]
		[InlineData("back", "a.3gp,b.3gp,c.3gp")]
		public void TheEditModeDeletesOnlyTheMarkedFiles(string end, string left)
		{
			var phone = Library("a.3gp", "b.3gp", "c.3gp");
			Assert.DoesNotContain("btnSoundSelected", phone.Screen());
			Assert.Contains("[2] soundMediaItemImg ImageView src=sound_icon_play | txtSoundFileTitle TextView \"c\" | txtSoundFileDate", phone.Do("menu menu_sound_media_edit"));
			Assert.Contains("btnSoundSelected ToggleButton [x]", phone.Do("tapin list 1 btnSoundSelected"));
			string screen = phone.Do(end);
			Assert.DoesNotContain("btnSoundSelected", screen);
			Assert.Contains($"list ListView {left.Split(',').Length} rows", screen);
			Assert.Equal(left, string.Join(",", Directory.GetFiles(Sound(phone, "")).Select(Path.GetFileName).OrderBy(f => f)));
		}
	}
}
