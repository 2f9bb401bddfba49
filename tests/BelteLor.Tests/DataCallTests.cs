using System;
using System.IO;
using System.Linq;
using System.Net;
using BelteLor.Data;
using Xunit;

namespace BelteLor.Tests
{
	public class DataCallTests : IClassFixture<Portal>
	{
		readonly DataManager mData = Portal.Data();

		[Fact]
		public void ErrorLogIsAccepted()
		{
			Assert.True(mData.RequestErrorLog(new ExceptionLog { Message = "Fejl & mere: a=b" }));
			Assert.True(mData.RequestErrorLog("Noget gik galt"));
		}

		[Fact]
		public void MediaIsFetchedById()
		{
			mData.RequestLogin("emma", "emma123", false);
			var media = mData.RequestGetMediaFromId("4");
			Assert.Equal(new object[] { 4, "Min tegning", 3 }, new object[] { media.MediaId, media.Title, media.OwnerUserId });
		}

		[Fact]
		public void MediaTheUserCannotSeeIsNotFetched()
		{
			mData.RequestLogin("emma", "emma123", false);
			Assert.Equal(0, mData.RequestGetMediaFromId("3").MediaId);
		}

		[Fact]
		public void AFileIsUploadedFromItsPath()
		{
			mData.RequestLogin("lars", "lars123", false);
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
			byte[] bytes = Enumerable.Range(0, 40000).Select(i => (byte)i).ToArray();
			File.WriteAllBytes(file, bytes);
			int percent = 0;
			Action<int> progress = p => percent = p;
			mData.MediaFileUploadProgress += progress;
			bool abort = false;
			var result = mData.UploadMediaFileFromUrl(file, ref abort);
			mData.MediaFileUploadProgress -= progress;
			Assert.True(result.Success);
			Assert.Equal(100, percent);
			Assert.Equal(bytes, new WebClient().DownloadData(result.Data));
		}

		[Fact]
		public void AnAbortedUploadStopsAtTheNextChunk()
		{
			mData.RequestLogin("lars", "lars123", false);
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
			File.WriteAllBytes(file, new byte[40000]);
			bool abort = false;
			Action<int> progress = p => abort = true;
			mData.MediaFileUploadProgress += progress;
			var result = mData.UploadMediaFileFromUrl(file, ref abort);
			mData.MediaFileUploadProgress -= progress;
			Assert.False(result.Success);
			Assert.Equal("Upload aborted!", result.Message);
		}

		[Theory]
		[InlineData("errorlog")]
		[InlineData("notifyme")]
		[InlineData("login")]
		public void AWrongPartnerKeyIsRefused(string call)
		{
			var login = mData.RequestLogin("lars", "lars123", false);
			mData.Initialize(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db"), DataManager.PartnerName_Android, "forkert");
			mData.CurrentLogin = login;
			switch (call)
			{
				case "errorlog": Assert.False(mData.RequestErrorLog("Fejl")); break;
				case "notifyme": Assert.False(mData.RequestGetPushNotifications(1).Success); break;
				case "login": Assert.Null(mData.RequestLogin("lars", "lars123", false)); break;
			}
		}
	}
}
