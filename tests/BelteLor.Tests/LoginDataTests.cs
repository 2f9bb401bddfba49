using BelteLor.Data;
using Xunit;

namespace BelteLor.Tests
{
	public class LoginDataTests : IClassFixture<Portal>
	{
		readonly DataManager mData = Portal.Data();

		[Fact]
		public void CheckServiceReturnsTheAndroidVersionAndStatus()
		{
			var check = mData.RequestCheckService();
			Assert.False(check.Error);
			Assert.True(check.IsWorking);
			Assert.Equal("1.0", check.AppAndroidVersion);
		}

		[Fact]
		public void LoginWithASeededUserReturnsHisData()
		{
			var login = mData.RequestLogin("emma", "emma123", false);
			Assert.NotNull(login);
			Assert.NotEqual(0, login.UserId);
			Assert.False(string.IsNullOrEmpty(login.Token));
			Assert.Equal("elev", login.Function.ToLower());
			Assert.NotEmpty(login.Name);
			Assert.NotEmpty(login.CategoryList);
			Assert.Same(login, mData.CurrentLogin);
		}

		[Theory]
		[InlineData("emma", "forkert")]
		[InlineData("", "emma123")]
		public void LoginIsRefused(string username, string password)
		{
			mData.RequestLogin("lars", "lars123", false);
			Assert.Null(mData.RequestLogin(username, password, false));
			Assert.Null(mData.CurrentLogin);
		}
	}
}
