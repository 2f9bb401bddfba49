using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BelteLor.Data;
using BelteLor.Data.Media;
using Xunit;

namespace BelteLor.Tests
{
	public class UploadQueueTests : IClassFixture<Portal>
	{
		// Stops the upload thread and lets its loop end, so that queued items wait until the test starts it again.
		internal static void Hold()
		{
			if (DataManager.Instance.IsUploadThreadStarted)
			{
				DataManager.Instance.StopUploadThread();
				Thread.Sleep(1500);
			}
		}

		static DataManager LoggedIn()
		{
			Hold();
			var dm = Portal.Data();
			dm.RequestLogin("lars", "lars123", false);
			return dm;
		}

		static MediaFileData Add(DataManager dm, string title, MediaState state, int size)
		{
			string file = Path.Combine(Path.GetTempPath(), "beltelor-upload-" + title + ".png");
			File.WriteAllBytes(file, size == 0 ? PublishTests.Png : new byte[size]);
			var data = new MediaFileData { Title = title, MediaType = MediaType.Image, MediaState = state, Filename = file };
			dm.AddNewOfflineMediaFile(data);
			return data;
		}

		[Fact]
		public void TheNewestPendingItemIsSentFirstToItsServiceAndAnOfflineOneStays()
		{
			var dm = LoggedIn();
			var offline = Add(dm, "A", MediaState.Offline, 0);
			var first = Add(dm, "B", MediaState.OfflinePendingBelteLorUpload, 0);
			var movieCut = Add(dm, "C", MediaState.OfflinePendingMovieCutUpload, 0);
			var last = Add(dm, "D", MediaState.OfflinePendingBelteLorUpload, 0);
			Assert.Equal(new[] { last.MediaId, movieCut.MediaId, first.MediaId }, dm.GetOfflineMediaFileList(MediaSortOrder.ByAddTime, true).Select(m => m.MediaId));

			var sent = new List<DataManager.MediaFileUploadedEventArgs>();
			DataManager.MediaFileUploadedDelegate handler = a => { lock (sent) sent.Add(a); };
			dm.MediaFileUploaded += handler;
			dm.StartUploadThread();
			for (int i = 0; i < 150 && sent.Count < 3; i++)
			{
				Thread.Sleep(100);
			}
			dm.MediaFileUploaded -= handler;

			Assert.Equal(new[] { last.MediaId, movieCut.MediaId, first.MediaId }, sent.Select(a => a.OfflineMediaId));
			Assert.Equal(new[] { "D", "C", "B" }, sent.Select(a => a.Result.Title));
			Assert.True(sent[0].Result.MediaId > 0 && sent[2].Result.MediaId > sent[0].Result.MediaId);
			Assert.Equal(movieCut.MediaId, sent[1].Result.MediaId);
			Assert.Contains("/files/", sent[1].Result.VideoUrl);
			Assert.Null(dm.GetOfflineMediaFileList(MediaSortOrder.ByAddTime, true));
			Assert.Equal(new[] { offline.MediaId }, dm.GetOfflineMediaFileList(MediaSortOrder.ByAddTime, false).Select(m => m.MediaId));
		}

		[Fact]
		public void StoppingDoesNotWaitForTheRunningUploadAndARestartGoesOnSending()
		{
			var dm = LoggedIn();
			var big = Add(dm, "Stor2", MediaState.OfflinePendingBelteLorUpload, 16 << 20);
			var sent = new List<string>();
			DataManager.MediaFileUploadedDelegate handler = a => { lock (sent) sent.Add(a.Result.Title); };
			dm.MediaFileUploaded += handler;
			dm.StartUploadThread();
			Assert.True(SpinWait.SpinUntil(() => { int id, counter; float progress; dm.GetMediaFileUploadProgress(out id, out progress, out counter); return id == big.MediaId && progress > 0; }, 10000));
			dm.StopUploadThread();
			lock (sent) Assert.Empty(sent);
			dm.StartUploadThread();
			// Once the stopped loop has sent its item and ended, the new one still sends what is queued.
			Assert.True(SpinWait.SpinUntil(() => { lock (sent) return sent.Contains("Stor2"); }, 20000));
			Thread.Sleep(2500);
			Add(dm, "Lille", MediaState.OfflinePendingBelteLorUpload, 0);
			Assert.True(SpinWait.SpinUntil(() => { lock (sent) return sent.Contains("Lille"); }, 10000));
			dm.MediaFileUploaded -= handler;
		}

		[Fact]
		public void ProgressRisesToOneForTheItemBeingSentAndIsClearedAfterIt()
		{
			var dm = LoggedIn();
			var big = Add(dm, "Stor", MediaState.OfflinePendingBelteLorUpload, 16 << 20);
			bool done = false;
			DataManager.MediaFileUploadedDelegate handler = a => done = true;
			dm.MediaFileUploaded += handler;
			dm.StartUploadThread();
			var seen = new List<float>();
			for (var clock = Stopwatch.StartNew(); !done && clock.ElapsedMilliseconds < 20000; Thread.Sleep(1))
			{
				int id, counter;
				float progress;
				dm.GetMediaFileUploadProgress(out id, out progress, out counter);
				if (id == big.MediaId)
				{
					seen.Add(progress);
				}
			}
			dm.MediaFileUploaded -= handler;

			Assert.True(done);
			Assert.Contains(seen, p => p > 0 && p < 1);
			Assert.Equal(seen.OrderBy(p => p), seen);
			Assert.All(seen, p => Assert.InRange(p, 0f, 1f));
			int lastId, lastCounter;
			float lastProgress;
			dm.GetMediaFileUploadProgress(out lastId, out lastProgress, out lastCounter);
			Assert.Equal(0, lastId);
			Assert.Equal(0f, lastProgress);
		}
	}
}
