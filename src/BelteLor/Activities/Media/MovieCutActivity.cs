/*
 * Lets the user pick pictures and videos from a gallery grid and upload the checked ones, with a
 * dialog that shows progress and offers an abort button. OnMenuUpload queues each checked file as
 * a pending offline media file on a worker thread, adds up their sizes, then starts or restarts a
 * 100 ms timer on the UI thread. TimerCallback polls DataManager for progress and for the pending
 * list, and updates the dialog title and message on the UI thread until nothing is pending.
 * mUploading, guarded by mUploadLock, is shared by the queuing worker, the timer and the abort
 * handler, and clearing it stops all three.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Runtime;
using Android.Graphics;

using NorleRio;

using BelteLor.Data;
using BelteLor.Data.Media;
using BelteLor.Data.Channel;

using BelteLor.Containers;
using BelteLor.Adapters;

namespace BelteLor.Activities.Media
{
	[Activity (Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]			
	public class MovieCutActivity : BaseActivity
	{
		GridView mGridView;
		GalleryAdapter mGalleryAdapter;
		Dialog mDialog;
		Timer mUploadTimer;
		bool mUploading;
		/// <summary>
		/// Guards mUploading and the pending-list reads between the queuing worker, the abort
		/// handler and the timer.
		/// </summary>
		Object mUploadLock = new Object();
		float mCurrentMediaProgress;
		/// <summary>
		/// The upload counter seen on the last tick; when it changes, the pending list is read
		/// again.
		/// </summary>
		int mLastUploadCounter;
		int mTotalUploads;
		int mCurrentUploadNumber;
		/// <summary>
		/// The upload number last shown in the dialog title, so the title is only rebuilt when it
		/// changes.
		/// </summary>
		int mLastUploadNumber;
		/// <summary>
		/// Total size of the queued files, formatted once and put in front of every progress
		/// message.
		/// </summary>
		string mTotalSizeText;
		ulong mTotalSize;
		LinearLayout mBtnLayoutTopButtons;
		TextView mBtnTopMovies;
		TextView mBtnTopPics;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			mCurrentActivity = CurrentActivity.MovieCutActivity;

			AddContentView (LayoutInflater.Inflate (Resource.Layout.Activity_MovieCut, null));

			// ******
			// Initialize Title
			// ******
			Title = MainApplication.TextManager.Get ("BelteLor.App.MovieCut", "TitleUpload");

			// ******
			// Initialize Buttons
			// ******
			mBtnLayoutTopButtons = FindViewById<LinearLayout> (Resource.Id.LayoutButtonsTop);
			mBtnTopMovies = FindViewById<TextView> (Resource.Id.BtnTopMovies);
			mBtnTopPics = FindViewById<TextView> (Resource.Id.BtnTopPics);

			mBtnTopMovies.Text = MainApplication.TextManager.Get ("BelteLor.App.MovieCut", "BtnMovies");
			mBtnTopPics.Text = MainApplication.TextManager.Get ("BelteLor.App.MovieCut", "BtnPictures");

			// ******
			// Initialize GalleryAdapter
			// ******
			mGalleryAdapter = new GalleryAdapter (this);
			// Once loaded, the adapter reports picture and movie counts, which are shown in the
			// tab button labels.
			mGalleryAdapter.ImagesAndVideosLoadedEvent += OnGalleryAdapterImagesAndVideosLoadedEvent;

			// ******
			// Initialize GridView
			// ******
			mGridView = FindViewById<GridView> (Resource.Id.GridView);
			mGridView.Adapter = mGalleryAdapter;
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			mCurrentActivity = CurrentActivity.MovieCutActivity;

			mBtnTopMovies.Click += OnBtnTopMovies;
			mBtnTopPics.Click += OnBtnTopPictures;

			// The gallery is loaded again on every resume.
			mGalleryAdapter.LoadMedias (GalleryAdapter.GalleryMedia.All);
		}

		protected override void OnPause ()
		{
			base.OnPause ();

			mBtnTopMovies.Click -= OnBtnTopMovies;
			mBtnTopPics.Click -= OnBtnTopPictures;
		}

		void OnBtnTopMovies (object sender, EventArgs e)
		{
			// Movies come first in the grid, so this scrolls to the top; pictures start at
			// PictureIndex.
			mGridView.SetSelection (0);
			mBtnLayoutTopButtons.SetBackgroundResource (Resource.Drawable.button_l_d_big);
		}

		void OnBtnTopPictures (object sender, EventArgs e)
		{
			mGridView.SetSelection (mGalleryAdapter.PictureIndex);
			mBtnLayoutTopButtons.SetBackgroundResource (Resource.Drawable.button_r_d_big);
		}

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.MovieCut, menu);

			return base.OnCreateOptionsMenu (menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) 
			{
			case Resource.Id.MenuUpload:
				OnMenuUpload ();
				break;
			}

			return base.OnOptionsItemSelected (item);
		}

		void OnGalleryAdapterImagesAndVideosLoadedEvent (int images, int movies)
		{
			// Each label gets its count added in parentheses.
			mBtnTopMovies.Text = MainApplication.TextManager.Get ("BelteLor.App.MovieCut", "BtnMovies") + " ("+movies+")";
			mBtnTopPics.Text = MainApplication.TextManager.Get ("BelteLor.App.MovieCut", "BtnPictures") + " ("+images+")";
		}

		void OnMenuUpload ()
		{
			List<GalleryAdapter.MediaDetails> selectedMedia = mGalleryAdapter.GetCheckedItems ();

			// With nothing checked, an error is shown and no upload starts.
			if (selectedMedia.Count > 0) 
			{				
				mDialog = NorleRio.Views.Dialogs.ShowAlertDialog (
					this, 
					string.Format (MainApplication.TextManager.Get ("BelteLor.App.Dialog", "TitleUploading"), 0, selectedMedia.Count), 
					string.Format (MainApplication.TextManager.Get ("BelteLor.App.Dialog", "MessageUploading"), "0"), 
					MainApplication.TextManager.Get ("BelteLor.App.General", "btnAbort"),
					delegate {

						// Abort uploading. The flag also stops the worker that may still be queuing
						// files, and keeps it from starting the timer; the timer may not exist yet.
						lock (mUploadLock) 
						{
							mUploading = false;
						}
						mUploadTimer?.Change (System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

						// An abort cancels and removes from the cache every file still pending,
						// including those already queued.
						List<MediaFileData> pendingUploads = DataManager.Instance.GetOfflineMediaFileList (MediaSortOrder.ByAddTime, true, 0);

						if (pendingUploads != null) 
						{
							foreach (MediaFileData media in pendingUploads) 
							{
								DataManager.Instance.AbortMediaFileUpload (media.MediaId);
								DataManager.Instance.DeleteCachedMediaFile (media, true);
							}
						}

						RunOnUiThread (delegate {
							mDialog.Dismiss ();
							ShowAlertDialog (MainApplication.TextManager.Get("BelteLor.App.General", "AlertInfo"), MainApplication.TextManager.Get("BelteLor.App.MovieCut", "AlertCanceledUpload"));
						});
					}
				);
				mDialog.Show ();

				// Counters are reset before the worker starts, so the timer compares against fresh
				// values.
				mTotalUploads = selectedMedia.Count;
				mCurrentUploadNumber = 0;
				mLastUploadNumber = 0;
				mTotalSize = 0;
				mUploading = true;
				mLastUploadCounter = 0;

				ThreadPool.QueueUserWorkItem (delegate {
					foreach (GalleryAdapter.MediaDetails media in selectedMedia) 
					{
						// Locking per file lets an abort between two files stop the queuing.
						lock (mUploadLock) 
						{
							if (!mUploading) 
							{
								break;
							}
							MediaFileData data = new MediaFileData ();

							data.Title = MainApplication.TextManager.Get ("BelteLor.App.MovieCut", "WaitUpload");
							data.MediaState = MediaState.OfflinePendingMovieCutUpload;
							data.Filename = media.Path;

							Java.IO.File f = new Java.IO.File (media.Path);
							mTotalSize += (ulong)f.Length ();
							DataManager.Instance.AddNewOfflineMediaFile (data);
						}
					}

					mTotalSizeText = string.Format (MainApplication.TextManager.Get ("BelteLor.App.Dialog", "MessageTotalSize"), (mTotalSize/1000000.0).ToString("N1"))+System.Environment.NewLine;

					RunOnUiThread (delegate {
						// The timer is created once and restarted with Change on later uploads,
						// polling every 100 ms after a 100 ms delay. An aborted upload starts none.
						if (!mUploading) {
							return;
						}
						if (mUploadTimer == null) { 
							mUploadTimer = new Timer (TimerCallback, null, 100, 100);
						} else { 
							mUploadTimer.Change (100, 100);
						}
					});
				});
			} 
			else 
			{
				ShowErrorAlertDialog (MainApplication.TextManager.Get ("BelteLor.App.MovieCut", "AlertNoSelected"));
			}
		}

		void TimerCallback (Object state) 
		{
			if (mUploading) 
			{
				// Find out how far the uploading is on the current upload
				int uploadCounter;
				// The progress is a fraction, shown later as a percent; for example, 0.457 becomes
				// 45.
				DataManager.Instance.GetMediaFileUploadProgress (out _, out mCurrentMediaProgress, out uploadCounter);

				// If the latest upload was finished let's prepare the needed data for the next one
				bool finishedUpload = false;
				// The pending list is fetched only when the counter has changed, not on every 100
				// ms tick.
				if (uploadCounter != mLastUploadCounter) 
				{
					mLastUploadCounter = uploadCounter;

					lock (mUploadLock) 
					{							
						List<MediaFileData> pendingUploads = DataManager.Instance.GetOfflineMediaFileList (MediaSortOrder.ByAddTime, true, 0);

						if (pendingUploads == null || pendingUploads.Count == 0) 
						{ 
							finishedUpload = true;
						}

						if (!finishedUpload) 
						{ 
							// Current number is total + 1 - pending; for example, 5 total with 3
							// pending gives 3, the third file.
							mCurrentUploadNumber = mTotalUploads + 1;

							if (pendingUploads != null) 
							{
								mCurrentUploadNumber -= pendingUploads.Count;
							}
						}
					}
				}

				RunOnUiThread (delegate {
					if (finishedUpload) 
					{
						// On finish the timer is stopped rather than disposed, so a later upload
						// can restart it with Change.
						mUploading = false;
						mUploadTimer.Change (System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
						mDialog.Dismiss ();
						mGalleryAdapter.UncheckAllItems ();
						ShowAlertDialog (MainApplication.TextManager.Get ("BelteLor.App.MovieCut", "TitleUpload"), MainApplication.TextManager.Get ("BelteLor.App.Alerts", "MoviecutAlertSuccess"));
					} 
					else 
					{
						// The title is rebuilt only when the upload number changes, while the
						// percent message is updated on every tick.
						if (mCurrentUploadNumber != mLastUploadNumber) 
						{
							mLastUploadNumber = mCurrentUploadNumber;

							mDialog.SetTitle (string.Format (MainApplication.TextManager.Get ("BelteLor.App.Dialog", "TitleUploading"), mLastUploadNumber, mTotalUploads));
						}

						((AlertDialog)mDialog).SetMessage (mTotalSizeText + string.Format (MainApplication.TextManager.Get ("BelteLor.App.Dialog", "MessageUploading"), (int)(mCurrentMediaProgress*100)));
					}
				});
			}
		}
	}
}
