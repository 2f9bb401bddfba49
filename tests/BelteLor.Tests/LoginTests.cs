using Xunit;

namespace BelteLor.Tests
{
	public class LoginTests : IClassFixture<Portal>
	{
		readonly Portal mPortal;

		public LoginTests(Portal portal)
		{
			mPortal = portal;
		}

		[Fact]
		public void StartShowsTheLoginScreen()
		{
			string screen = mPortal.Launch().Screen();
			Assert.StartsWith("=== LoginActivity", screen);
			Assert.Contains("txtWelcome TextView \"" + Portal.Text("BelteLor.App.Welcome", "Title") + "\"", screen);
			Assert.Contains("editUsername EditText \"\" hint \"" + Portal.Text("BelteLor.App.Welcome", "PlaceholderUsername") + "\"", screen);
			Assert.Contains("editPassword EditText \"\" hint \"" + Portal.Text("BelteLor.App.Welcome", "PlaceholderPassword") + "\"", screen);
			Assert.Contains("switchAutoLogin Switch [ ]", screen);
			Assert.Contains("btnLogin Button \"" + Portal.Text("BelteLor.App.Welcome", "btnLogIn") + "\"", screen);
			Assert.DoesNotContain("dialog", screen);
		}

		[Theory]
		[InlineData("", "lars123", "errMissingUsername")]
		[InlineData("lars", "", "errMissingPassword")]
		public void AnEmptyFieldIsRefusedBeforeAsking(string username, string password, string message)
		{
			string screen = mPortal.LoggedIn(username, password).Screen();
			Assert.StartsWith("=== LoginActivity", screen);
			Assert.Contains(Portal.Text("BelteLor.App.Welcome", message), screen);
		}

		[Fact]
		public void AWrongPasswordShowsTheLoginError()
		{
			string screen = mPortal.LoggedIn("lars", "forkert").Screen();
			Assert.StartsWith("=== LoginActivity", screen);
			Assert.Contains(Portal.Text("BelteLor.App.Dialog", "MessageLoginError"), screen);
		}

		[Fact]
		public void ASeededUserSeesHisChannels()
		{
			string screen = mPortal.LoggedIn("emma", "emma123").Screen();
			Assert.StartsWith("=== ChannelListActivity", screen);
			Assert.Contains("txtTopicTitle TextView \"5a Dansk\"", screen);
			Assert.DoesNotContain("Lærerværelset", screen);
		}

		[Fact]
		public void AutoLoginLogsInAtTheNextStart()
		{
			var phone = mPortal.Launch();
			phone.Do("type editUsername lars");
			phone.Do("type editPassword lars123");
			phone.Do("tap switchAutoLogin");
			phone.Do("tap btnLogin");
			Assert.StartsWith("=== ChannelListActivity", mPortal.Launch(phone.Dir).Screen());
		}

		[Fact]
		public void AutoLoginIsClearedWhenSwitchedOff()
		{
			var phone = mPortal.Launch();
			phone.Do("type editUsername lars");
			phone.Do("type editPassword forkert");
			phone.Do("tap switchAutoLogin");
			phone.Do("tap btnLogin");

			phone = mPortal.Launch(phone.Dir);
			string screen = phone.Screen();
			Assert.Contains("switchAutoLogin Switch [x]", screen);
			Assert.Contains(Portal.Text("BelteLor.App.Dialog", "MessageLoginError"), screen);
			phone.Do("dialog 0");
			phone.Do("tap switchAutoLogin");
			phone.Do("type editPassword lars123");
			Assert.StartsWith("=== ChannelListActivity", phone.Do("tap btnLogin"));

			screen = mPortal.Launch(phone.Dir).Screen();
			Assert.StartsWith("=== LoginActivity", screen);
			Assert.Contains("editUsername EditText \"\" hint", screen);
		}
	}

	public class UpdateTests : IClassFixture<UpdateTests.NewerPortal>
	{
		public class NewerPortal : Portal
		{
			public NewerPortal() : base("2.0") { }
		}

		readonly Portal mPortal;

		public UpdateTests(NewerPortal portal)
		{
			mPortal = portal;
		}

		[Fact]
		public void ANewerAndroidVersionOffersTheUpdate()
		{
			var phone = mPortal.Launch();
			Assert.Contains("Der er ny version af app'en tilgængelig", phone.Screen());
			phone.Do("dialog Opdatér");
			Assert.Contains("market://details?id=dk.melrotia.beltelor", string.Join(" ", phone.Opened));
		}
	}
}
