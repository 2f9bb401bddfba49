using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using BelteLor.Data;
using BelteLor.Data.Channel;
using Device;
using Xunit;
using static BelteLor.Tests.Portal;

namespace BelteLor.Tests
{
	public class ChannelTests : IClassFixture<Portal>
	{
		readonly Portal mPortal;

		public ChannelTests(Portal portal)
		{
			mPortal = portal;
		}

		static string Title(string key) => Portal.Text("BelteLor.App.CreateChannel", key);

		// A channel of the logged-in user, made through the data layer, and the list showing it.
		static string Own(Phone phone, string name)
		{
			DataManager.Instance.RequestCreateChannel(new CreateChannel { GroupName = name, Description = "Til prøve" });
			return phone.Do("start ChannelListActivity");
		}

		[Fact]
		public void TheListShowsMyChannelsAndOpensOne()
		{
			var phone = mPortal.LoggedIn("lars", "lars123");
			string screen = phone.Screen();
			Assert.StartsWith("=== ChannelListActivity: " + Portal.Text("BelteLor.App.MyChannels", "HeadTitle"), screen);
			Assert.Contains("txtTopicTitle TextView \"Natur og teknologi\" | txtTopicDescription TextView \"Forsøg og film\"", screen);
			Assert.StartsWith("=== MediaListActivity: 5a Dansk ===", phone.Do("item listVideos " + Row(screen, "5a Dansk")));
		}

		[Fact]
		public void TheSortHeaderFetchesTheListAgainInThatOrderAndShowsIt()
		{
			Phone phone = null;
			Assert.Equal("addtime desc", ListOrderSentBy(() => phone = mPortal.LoggedIn("lars", "lars123")));
			var newest = Titles(Own(phone, "Billedkunst"));
			Assert.Equal("Billedkunst", newest[0]);
			Assert.Equal("name asc", ListOrderSentBy(() => phone.Do("tap btnSortList")));
			Assert.Contains("btnSortList LinearLayout bg=Button_Right_SelectedState", phone.Screen());
			Assert.Equal(newest.OrderBy(t => t, System.StringComparer.OrdinalIgnoreCase), Titles(phone.Screen()));
			Assert.Equal("addtime desc", ListOrderSentBy(() => phone.Do("tap btnSortList")));
			Assert.Equal(newest, Titles(phone.Screen()));
		}

		string ListOrderSentBy(System.Action action)
		{
			int Count() { lock (mPortal.Log) return mPortal.Log.Count(l => l.StartsWith("POST list/group ")); }
			int n = Count();
			action();
			SpinWait.SpinUntil(() => Count() > n, 5000);
			lock (mPortal.Log) return Regex.Match(mPortal.Log.FindLast(l => l.StartsWith("POST list/group ")), @"group\s+(.*) ->").Groups[1].Value;
		}

		[Fact]
		public void ACreatedClassChannelGoesOnToImportAndAppearsInTheList()
		{
			var phone = mPortal.LoggedIn("mette", "mette123");
			phone.Do("menu menu_createchannel");
			string screen = phone.Do("tap img_btn_class");
			Assert.StartsWith("=== CreateChannelActivity: " + Title("HeadTitle"), screen);
			phone.Do("type edt_create_channel_name 6c Historie");
			phone.Do("type edt_create_channel_description Vi læser om vikingerne");
			// Leaving the form and coming back keeps what was typed.
			phone.Do("start AboutActivity");
			screen = phone.Do("back");
			Assert.Contains("edt_create_channel_name EditText \"6c Historie\"", screen);
			Assert.Contains("edt_create_channel_description EditText \"Vi læser om vikingerne\"", screen);
			screen = phone.Do("menu menu_create_channel_create");
			Assert.Contains(Title("FinishedMessage"), screen);
			Assert.StartsWith("=== ImportToChannelActivity", phone.Do("dialog " + Title("FinishedOkBtn")));
			screen = phone.Do("start ChannelListActivity");
			Assert.Contains("txtTopicTitle TextView \"6c Historie\" | txtTopicDescription TextView \"Vi læser om vikingerne\"", screen);
		}

		[Theory]
		[InlineData("public", "HintAlertPublic", "GroupTypeName1", "ForumUploadTypeName1", "Ja")]
		[InlineData("class", "HintAlertClass", "GroupTypeName2", "ForumUploadTypeName1", "Ja")]
		[InlineData("private", "HintAlertPrivate", "GroupTypeName3", "ForumUploadTypeName2", "Ja")]
		[InlineData("assignment", null, "GroupTypeName2", "ForumUploadTypeName2", "Kun admin kan se")]
		public void EachTypeHasItsHintAndOpensTheFormWithItsOptions(string type, string hint, string access, string forum, string avatars)
		{
			var phone = mPortal.LoggedIn("mette", "mette123");
			phone.Do("menu menu_createchannel");
			Assert.Contains(hint == null ? "En afleveringskanal er lukket" : Title(hint), phone.Do("tap img_btn_hint_" + type));
			phone.Do("dialog OK");
			string screen = phone.Do("tap img_btn_" + type);
			Assert.Contains("btn_create_channel_group_type Button \"" + Title(access) + "\"", screen);
			Assert.Contains("btn_create_channel_forum Button \"" + Title(forum) + "\"", screen);
			Assert.Contains("btn_create_channel_hide_members Button \"" + avatars + "\"", screen);
		}

		[Theory]
		[InlineData("", "Til prøve", "CreateChannelErrorShortName")]
		[InlineData("Kanal!", "Til prøve", "CreateChannelErrorIllegalChars")]
		[InlineData("Kanal", "", "CreateChannelErrorShortDescription")]
		public void TheFormRefusesAndSendsNothing(string name, string description, string message)
		{
			var phone = mPortal.LoggedIn("mette", "mette123");
			phone.Do("menu menu_createchannel");
			phone.Do("tap img_btn_public");
			phone.Do("type edt_create_channel_name " + name);
			phone.Do("type edt_create_channel_description " + description);
			int sent;
			lock (mPortal.Log) sent = mPortal.Log.Count(l => l.StartsWith("POST group "));
			string screen = phone.Do("menu menu_create_channel_create");
			Assert.Contains($"dialog \"{Title("CreateChannelErrorTitle")}\": \"{Title(message)}\"", screen);
			Thread.Sleep(200);
			lock (mPortal.Log) Assert.Equal(sent, mPortal.Log.Count(l => l.StartsWith("POST group ")));
		}

		[Fact]
		public void AnEditedChannelShowsItsChanges()
		{
			var phone = mPortal.LoggedIn("mette", "mette123");
			string screen = Own(phone, "Kor");
			phone.Do("item listVideos " + Row(screen, "Kor"));
			screen = phone.Do("menu menuEditChannel");
			Assert.StartsWith("=== CreateChannelActivity: Rediger kanal", screen);
			Assert.Contains("edt_create_channel_name EditText \"Kor\"", screen);
			Assert.Contains("edt_create_channel_description EditText \"Til prøve\"", screen);
			phone.Do("type edt_create_channel_name Skolekor");
			phone.Do("type edt_create_channel_description Vi synger & spiller 1+1=2");
			phone.Do("tap btn_create_channel_forum");
			phone.Do("menu 1");
			// Leaving the form and coming back keeps the changes, not the stored values.
			phone.Do("start AboutActivity");
			screen = phone.Do("back");
			Assert.Contains("edt_create_channel_name EditText \"Skolekor\"", screen);
			Assert.Contains("btn_create_channel_forum Button \"" + Title("ForumUploadTypeName2") + "\"", screen);
			Assert.StartsWith("=== MediaListActivity: Skolekor", phone.Do("menu menu_create_channel_create"));
			screen = phone.Do("back");
			Assert.Contains("txtTopicTitle TextView \"Skolekor\" | txtTopicDescription TextView \"Vi synger & spiller 1+1=2\"", screen);
			Assert.DoesNotContain("\"Kor\"", screen);
		}

		[Fact]
		public void MarkedOwnChannelsAreDeletedAndOthersAreNotOffered()
		{
			var phone = mPortal.LoggedIn("mette", "mette123");
			// A new login whose list request fails shows no list, and delete finds nothing marked.
			DataManager.Instance.RequestLogin("mette", "mette123", false);
			Offline(() =>
			{
				phone.Do("start ChannelListActivity");
				phone.Do("menu menu_editchannels");
				Assert.DoesNotContain("crash:", phone.Do("menu menu_deletechannels"));
			});
			Own(phone, "Gammel kanal");
			string screen = phone.Do("menu menu_editchannels");
			int row = Row(screen, "Gammel kanal");
			Assert.Contains("btnSelected ToggleButton [ ]", RowOf(screen, row));
			Assert.DoesNotContain("btnSelected", RowOf(screen, Row(screen, "Lærerværelset")));
			phone.Do("tapin listVideos " + row + " btnSelected");
			phone.Do("menu menu_deletechannels");
			screen = phone.Do("dialog " + Portal.Text("BelteLor.App.General", "btnYes"));
			Assert.DoesNotContain("Gammel kanal", screen);
			Assert.Contains("Lærerværelset", screen);
		}

		[Theory]
		[InlineData("menu menu_cancelselectchannels")]
		[InlineData("back")]
		public void CancellingThePickOfChannelsForAMediaItemKeepsItsChannels(string end)
		{
			var phone = mPortal.LoggedIn("lars", "lars123");
			phone.Do("menu home");
			phone.Do("item left_drawer 0");
			phone.Do("item listView " + Row(phone.Screen(), "Klassebillede 5a"));
			for (int i = 0; i < 2; i++)
			{
				string screen = phone.Do("menu menu_detail_add_to_channels");
				Assert.StartsWith("=== ChannelListActivity: " + Portal.Text("BelteLor.App.ChooseChannels", "HeadTitle"), screen);
				int row = Row(screen, "Natur og teknologi");
				Assert.DoesNotContain("btnSelected", RowOf(screen, row));
				Assert.Contains("btnSelected", RowOf(phone.Do("item listVideos " + row), row));
				Assert.StartsWith("=== MediaDetailActivity", phone.Do(end));
			}
		}

		[Fact]
		public void DownloadMediaOpensThePickerInDownloadMode()
		{
			var phone = mPortal.LoggedIn("lars", "lars123");
			string screen = phone.Do("menu menu_downloadmedia");
			Assert.StartsWith("=== PickMediaActivity: Download media", screen);
			Assert.Contains("itemPickForImport \"Download valgte\"", screen);
		}
	}
}
