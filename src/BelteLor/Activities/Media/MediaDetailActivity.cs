/*
 * Shows one media item from a list passed in by the caller, and lets the user step through that
 * list by swiping or with arrow buttons. The list, the current index and the paging state live in
 * a MediaDetailContainer that is deserialized from the intent; ShowMediaAt moves the index and
 * reloads the page through UpdateMediaData. UpdateMediaData picks a viewer from the item's type or
 * file extension: an image view, a web view, a thumbnail with an open button, or a MediaPlayer
 * drawn on a SurfaceView with a custom controller. The options menu downloads the file with a
 * WebClient, copies or texts its link, and lets the owner edit the item or add it to channels.
 * When the user reaches the last loaded item and more pages exist, the next page is fetched on a
 * worker thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Media;
using Android.Content;
using BelteLor.Data;
using Android.Net;
using Java.IO;
using System.Net;
using NorleRio.Views;
using System.Threading;
using BelteLor.Data.Media;
using Android.Util;
using Stream = Android.Media.Stream;
using Android.Webkit;
using Android.Text;
using BelteLor.Activities.Channel;
using Android.Telephony;
using Android.Provider;
using Java.Lang;
using BelteLor.Containers;

namespace BelteLor.Activities.Media
{
	/// <summary>
	/// Portrait-only screen that also serves as the surface callback and as the player control for
	/// its MediaController.
	/// </summary>
	[Activity (Label = "BelteLor", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class MediaDetailActivity : BaseActivity, ISurfaceHolderCallback, MediaController.IMediaPlayerControl
	{
		/// <summary>
		/// Shared by the edit screen and the channel list; both return an edited MediaFileData that
		/// OnActivityResult stores.
		/// </summary>
		const int REQUEST_CODE_GET_CHANNEL_IDS = 200;
		/// <summary>
		/// Used when opening the item in an outside viewer; OnActivityResult does not act on this
		/// code.
		/// </summary>
		const int REQUEST_CODE_FULLSCREEN = 600;
		/// <summary>
		/// Finger x positions of the last touch down and up; OnTouchEvent compares them to detect a
		/// swipe.
		/// </summary>
		float mTouchDownX;
		float mTouchUpX;
		/// <summary>
		/// Horizontal travel in pixels that a touch must exceed to count as a swipe.
		/// </summary>
		const int MIN_DISTANCE = 150;
		/// <summary>
		/// Holds the item list, current index, current item, search and sort settings, channel, and
		/// loaded and total page counts; every item change writes its index and mData together.
		/// </summary>
		MediaDetailContainer mContainer;
		/// <summary>
		/// Controller that stays on screen once shown and closes the whole activity when Back
		/// reaches it.
		/// </summary>
		public class MyMediaController: MediaController
		{
			public MyMediaController(Context context) : base(context)
			{
			}

			public MyMediaController(Context context, bool useFastForward) : base(context, useFastForward)
			{
			}

			public MyMediaController(Context context, IAttributeSet attrs) : base(context, attrs)
			{
			}
			/// <summary>
			/// Empty on purpose, so the controls never time out or hide; StopMediaPlayer's call to
			/// Hide therefore leaves the controller where it is.
			/// </summary>
			public override void Hide()
			{
			}
			/// <summary>
			/// While the controller is shown it receives key events, so Back must finish the host
			/// activity here; the event is still passed to the base class afterwards.
			/// </summary>
			public override bool DispatchKeyEvent(KeyEvent e)
			{
				if (e.KeyCode == Keycode.Back)
				{
					((Activity)Context).Finish();
				}
				return base.DispatchKeyEvent(e);
			}
		}
		TextView mTxtDate;
		TextView mTxtViews;
		TextView mTxtPublisher;
		ImageView mBtnFullscreen;
		TextView mTxtTitle;
		TextView mTxtDescription;
		/// <summary>
		/// One client for the activity's life, so only one download can run at a time through it.
		/// </summary>
		WebClient mWebClient;
		/// <summary>
		/// Shared by the download dialog and the page-loading dialog; each completion handler
		/// dismisses whichever dialog the field holds at that moment.
		/// </summary>
		ProgressDialog mProgressDialog;
		/// <summary>
		/// Target of the running download; the cancel and completion handlers use it to delete or
		/// scan the file.
		/// </summary>
		Java.IO.File mDownloadFile;
		/// <summary>
		/// False on devices with no phone radio; the SMS menu entry is then hidden.
		/// </summary>
		bool mCanSendSms;
		MediaPlayer mPlayer;
		ISurfaceHolder mHolder;
		SurfaceView mSurfaceView;
		MyMediaController mController;
		RelativeLayout mAnchorView;
		WebImageView mWebImageView;
		WebView mWebView;
		Button mBtnOpenFile;
		ImageButton mBtnLeft;
		ImageButton mBtnRight;
		/// <summary>
		/// Sets up views and the download client once; item content is filled in OnResume, and
		/// click handlers are attached there so OnPause can detach them.
		/// </summary>
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.MediaDetailLayout);

			Title = MainApplication.TextManager.Get("BelteLor.App.MediaDetailActivity", "Title" );

			MakeActionOverflowMenuShown();

			#region Get extras from Intents
			// The caller must pass a serialized container under this key; every later step reads
			// the current item from it.
			mContainer = MediaDetailContainer.DeserializeMediaDetailContainer (Intent.GetStringExtra ("MediaDetailContainerKey"));
			#endregion

            mTxtDate = FindViewById<TextView>(Resource.Id.mediadetail_txtDate);
			mTxtViews = FindViewById<TextView>(Resource.Id.mediadetail_txtViews);
			mSurfaceView = FindViewById<SurfaceView>(Resource.Id.mediadetail_surfaceView);
			mHolder = mSurfaceView.Holder;
			mHolder.AddCallback(this);
			mAnchorView = FindViewById<RelativeLayout> (Resource.Id.mediadetail_anchorView);
			mWebImageView = FindViewById<WebImageView> (Resource.Id.mediadetail_webImageView);
			mWebView = FindViewById<WebView> (Resource.Id.mediadetail_webView);
			var settings = mWebView.Settings;
			settings.JavaScriptEnabled = true;
			settings.BuiltInZoomControls = true;
			settings.DefaultZoom = WebSettings.ZoomDensity.Far;
			settings.DomStorageEnabled = true;
			settings.UseWideViewPort = true;
			var display = WindowManager.DefaultDisplay;
			var size = new Point ();
			display.GetSize(size);
			// The media area height is screen width minus 15, divided by 1.5; a 1080-pixel-wide
			// screen gives 1065 / 1.5 = 710 pixels.
			var height = (size.X-15)/1.5;
			mSurfaceView.LayoutParameters = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, (int)height);
			mWebImageView.LayoutParameters = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, (int)height);
			mWebView.LayoutParameters = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, (int)height);
			mBtnOpenFile = FindViewById<Button>(Resource.Id.btnOpenFile);
			mBtnOpenFile.Text = "Åbn fil";
			mTxtPublisher = FindViewById<TextView>(Resource.Id.mediadetail_txtPublisher);
			mBtnFullscreen = FindViewById<ImageView>(Resource.Id.mediadetail_btnFullscreen);
			mTxtTitle = FindViewById<TextView>(Resource.Id.mediadetail_txtTitle);
			mTxtDescription = FindViewById<TextView>(Resource.Id.mediadetail_txtDescription);
			mBtnLeft = FindViewById<ImageButton>(Resource.Id.btnLeft);
			mBtnRight = FindViewById<ImageButton>(Resource.Id.btnRight);

			ActionBar.SetDisplayShowHomeEnabled (false);
			ActionBar.SetHomeButtonEnabled (false);
			ActionBar.SetDisplayHomeAsUpEnabled (false);

			#region Get Phone type
			// A phone type of None marks a device with no telephony, which decides whether the SMS
			// menu entry is shown.
			TelephonyManager tm = (TelephonyManager)GetSystemService (Context.TelephonyService);
			if (tm.PhoneType == PhoneType.None)
			{
				mCanSendSms = false;
			}
			else
			{
				mCanSendSms = true;
			}
			#endregion

			mWebClient = new WebClient ();
			// The client's handlers stay for the activity's life, so a download that ends while the
			// screen is paused is still finished, and a second download adds no more handlers.
			mWebClient.DownloadFileCompleted += OnWebClientDownloadFileCompleted;
			mWebClient.DownloadProgressChanged += (object sender, DownloadProgressChangedEventArgs e) => {
				RunOnUiThread(() => {
					// Progress is 0 to 100, matching the dialog's Max set in OnDownloadFile.
					mProgressDialog.Progress = e.ProgressPercentage;
				});
			};
		}

		/// <summary>
		/// Refills the texts and rebuilds the viewer each time the screen returns, because OnPause
		/// releases the player.
		/// </summary>
		protected override void OnResume ()
		{
			base.OnResume ();

			mTxtDate.Text = mContainer.mData.AddTime.ToString("dd-MM-yyyy");
			mTxtViews.Text = mContainer.mData.NumberOfViews.ToString("N0");
			mTxtPublisher.Text = mContainer.mData.OwnerFullName;
			mTxtTitle.Text = mContainer.mData.Title;
			mTxtDescription.Text = mContainer.mData.Description;

			// The fullscreen icon and the open-file button share one handler; which is shown
			// depends on the item type.
			mBtnFullscreen.Click += OnBtnFullscreenClick;
			mBtnOpenFile.Click += OnBtnFullscreenClick;
			mBtnLeft.Click += OnSwipeLeft;
			mBtnRight.Click += OnSwipeRight;

			// For audio this creates a new MediaPlayer; playback starts later, once the surface
			// exists and the player is prepared.
			UpdateMediaData ();

			SetLeftRightButtons ();

		}

		/// <summary>
		/// Undoes OnResume: detaches click handlers and player events, then frees the player.
		/// </summary>
		protected override void OnPause ()
		{
			base.OnPause ();

			mBtnFullscreen.Click -= OnBtnFullscreenClick;
			mBtnOpenFile.Click -= OnBtnFullscreenClick;
			mBtnLeft.Click -= OnSwipeLeft;
			mBtnRight.Click -= OnSwipeRight;

			mWebView.LoadUrl (string.Empty);

			if (mPlayer != null) {
				try {
					mPlayer.Error -= OnMediaPlayerHandleError;
					mPlayer.Prepared -= OnMediaPlayerHandlePrepared;
					mPlayer.BufferingUpdate-= OnMediaPlayerHandleBufferingUpdate;
					mAnchorView.Touch -= OnAnchorClicked;
					// Pause can throw if the player is not yet prepared or has failed; any such
					// exception is ignored so the release below still runs.
					mPlayer.Pause();
				}
				catch (System.Exception)
				{

				}
				// The player is released here; OnResume shows the item again with a new one.
				mPlayer.Release();
				mPlayer = null;
			}
		}

		/// <summary>
		/// On an OK result from edit or add-to-channels, the returned item replaces both the
		/// current item and its slot in the list, then is sent to the data manager as an edit.
		/// </summary>
		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			if (requestCode == REQUEST_CODE_GET_CHANNEL_IDS) {
				if (resultCode == Result.Ok) {
					mContainer.mData = MediaFileData.DeserializeMediaFileData(data.GetStringExtra("MediaFileData"));
					mContainer.mMediaFiles[mContainer.mMediaFilesIndex] = mContainer.mData;
					DataManager.Instance.RequestMediaFileEdit(mContainer.mData);
				}
			}
		}

		public override void OnBackPressed ()
		{
			base.OnBackPressed ();

			Finish ();
		}

		/// <summary>
		/// A swipe is judged only from the down and up x positions. Example: down at 400 and up at
		/// 100 gives a delta of -300, past the 150 limit, so the next item is shown; a finger
		/// moving right shows the previous one.
		/// </summary>
		public override bool OnTouchEvent (MotionEvent e)
		{
			switch (e.Action)
			{
			case MotionEventActions.Down:
				mTouchDownX = e.GetX ();
				break;
			case MotionEventActions.Up:
				mTouchUpX = e.GetX ();
				float deltaX = mTouchUpX - mTouchDownX;
				if (System.Math.Abs(deltaX) > MIN_DISTANCE)
				{
					// Left to Right swipe action
					if (mTouchUpX > mTouchDownX)
					{
                        OnSwipeLeft(null, null);
					}
					else
					{
                        OnSwipeRight(null, null);
					}
				}
				break;
			}
			return base.OnTouchEvent (e);
		}

		/// <summary>
		/// Reuses the ids of a shared menu resource with new titles: delete downloads, copy_all
		/// copies the link, save_as_new_recipe shares by SMS, and share edits. ShowMediaAt calls
		/// InvalidateOptionsMenu so the owner check is redone for each item.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.MediaItemActions, menu);

			menu.FindItem (Resource.Id.delete).SetTitle (
				"Download medie");
			menu.FindItem (Resource.Id.copy_all).SetTitle (
				MainApplication.TextManager.Get ("BelteLor.App.MediaDetailActivity", "btnCopyLink"));

			if (mCanSendSms) {
				menu.FindItem (Resource.Id.save_as_new_recipe).SetTitle (
					MainApplication.TextManager.Get ("BelteLor.App.MediaDetailActivity", "btnShareBySms"));
			} else {
				menu.FindItem (Resource.Id.save_as_new_recipe).SetVisible (false);
			}

			// The edit and add-to-channels entries are visible only to the item's owner.
			if (mContainer.mData.OwnerUserId == DataManager.Instance.CurrentLogin.UserId) {
				menu.FindItem (Resource.Id.share).SetTitle (
					MainApplication.TextManager.Get ("BelteLor.App.General", "btnEdit"));
				menu.FindItem (Resource.Id.menu_detail_add_to_channels).SetTitle ("Tilføj til kanaler");
			} else {
				menu.FindItem (Resource.Id.share).SetVisible (false);
				menu.FindItem (Resource.Id.menu_detail_add_to_channels).SetVisible (false);
			}

			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// Maps the reused menu ids from OnCreateOptionsMenu to their actions; unknown items go to
		/// the base class.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Handle item selection
			switch (item.ItemId)
			{
			case Resource.Id.delete:
				OnDownloadFile ();
				return true;
			case Resource.Id.copy_all:
				OnCopyUrlToClipboard ();
				return true;
			case Resource.Id.save_as_new_recipe:
				OnShareBySms ();
				return true;
			case Resource.Id.share:
				OnEditMediaFile ();
				return true;
			case Resource.Id.menu_detail_add_to_channels:
				OnAddToChannels ();
				return true;
			default:
				return base.OnOptionsItemSelected(item);
			}
		}

		/// <summary>
		/// Downloads the current item into StoragePath under the item's own file name, with a
		/// cancellable progress dialog.
		/// </summary>
		void OnDownloadFile()
		{
			var downloadFile = new Java.IO.File (StoragePath, mContainer.mData.Filename);
			// The file name comes from the item data; a name that resolves outside the storage
			// folder, such as one starting with "../", stops the download before anything is
			// written.
			if (!IsInsideFolder (new Java.IO.File (StoragePath, string.Empty), downloadFile))
			{
				return;
			}
			mDownloadFile = downloadFile;

			mProgressDialog = new ProgressDialog (this);
			mProgressDialog.SetTitle (MainApplication.TextManager.Get ("BelteLor.App.Dialog", "TitlePleaseWait"));
			mProgressDialog.SetMessage (MainApplication.TextManager.Get ("BelteLor.App.Dialog", "MessageDownloadingMedia"));
			mProgressDialog.Indeterminate = false;
			mProgressDialog.Max = 100;
			mProgressDialog.SetProgressStyle (ProgressDialogStyle.Horizontal);
			mProgressDialog.Progress = 0;
			mProgressDialog.Show ();
			// Cancelling stops the client and deletes the partial file; the completion handler
			// then sees Cancelled and only dismisses the dialog.
			mProgressDialog.SetCancelable (true);
			mProgressDialog.CancelEvent += (sender, args) => {
				mWebClient.CancelAsync();
				try
				{
					System.IO.File.Delete(mDownloadFile.Path);
				}
				catch (System.Exception e)
				{
					Log(e);
				}
			};
			mWebClient.DownloadFileAsync (new System.Uri (mContainer.mData.DownloadUrl), mDownloadFile.AbsolutePath);
		}

		/// <summary>
		/// Compares canonical paths, so ".." parts and links are resolved first. The added
		/// separator stops a sibling with a longer name from matching: folder /data/media would
		/// otherwise contain /data/media2/x.
		/// </summary>
		bool IsInsideFolder(Java.IO.File folder, Java.IO.File file)
		{
			var folderPath = folder.CanonicalPath;
			if (!folderPath.EndsWith (Java.IO.File.Separator, StringComparison.Ordinal))
			{
				folderPath += Java.IO.File.Separator;
			}
			return file.CanonicalPath.StartsWith (folderPath, StringComparison.Ordinal);
		}

		void OnCopyUrlToClipboard()
		{
			Android.Content.ClipboardManager clipboard = (Android.Content.ClipboardManager)GetSystemService (Context.ClipboardService);
			clipboard.Text = mContainer.mData.DownloadUrl;
			ShowAlertDialog (MainApplication.TextManager.Get ("BelteLor.App.MediaDetailActivity", "btnCopyLink"), MainApplication.TextManager.Get ("BelteLor.App.MediaDetailActivity", "CopiedLink"));
		}

		/// <summary>
		/// Checks the telephony feature again at tap time and opens the messaging app with the
		/// download link as the message body.
		/// </summary>
		void OnShareBySms()
		{
			if (PackageManager.HasSystemFeature (Android.Content.PM.PackageManager.FeatureTelephony)) 
			{
				Intent smsIntent = new Intent(Intent.ActionView);
				smsIntent.SetData (Android.Net.Uri.Parse ("sms:"));
				smsIntent.PutExtra ("sms_body", mContainer.mData.DownloadUrl);
				StartActivity (smsIntent);
			}
			else 
			{
				ShowAlertDialog (MainApplication.TextManager.Get ("BelteLor.App.General", "AlertInfo"), MainApplication.TextManager.Get ("BelteLor.App.MediaDetailActivity", "ErrSendSMS"));
			}
		}

		/// <summary>
		/// Opens the publish screen in edit mode; the edited item comes back through
		/// OnActivityResult.
		/// </summary>
		void OnEditMediaFile()
		{
			var intent = new Intent (this, typeof(MediaPublishActivity));
			intent.PutExtra ("MediaFileData", MediaFileData.SerializeMediaFileData(mContainer.mData));
			intent.PutExtra ("MediaEditMode", true);
			StartActivityForResult (intent, REQUEST_CODE_GET_CHANNEL_IDS);
		}

		void OnWebClientDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Runs for finished, failed and cancelled downloads alike; only a finished file is
			// scanned, which makes it visible to other apps through the media store.
			mProgressDialog.Dismiss ();
			if (e.Cancelled)
			{
				return;
			}
			// A failed download deletes whatever was written and tells the user; nothing is
			// scanned.
			if (e.Error != null)
			{
				System.IO.File.Delete (mDownloadFile.Path);
				ShowAlertDialog (MainApplication.TextManager.Get ("BelteLor.App.General", "AlertError"), "Kunne ikke downloade mediet. Prøv igen senere.");
				return;
			}
			MediaScannerConnection.ScanFile (this, new string[] { mDownloadFile.Path }, null, null);
		}

		#region IMediaPlayerControl implementation

		public bool CanPause ()
		{
			return true;
		}

		public bool CanSeekBackward ()
		{
			return true;
		}

		public bool CanSeekForward ()
		{
			return true;
		}

		/// <summary>
		/// Pause and Start both flip between playing and paused, so a tap on the controller's play
		/// button toggles whichever way the controller calls.
		/// </summary>
		public void Pause ()
		{
			try 
			{
				if (mPlayer.IsPlaying) {
					mPlayer.Pause ();
				} else {
					mPlayer.Start ();
				}
			}
			catch (System.Exception e)
			{
				Log (e);
			}
		}

		public void SeekTo (int pos)
		{
			try {
				mPlayer.SeekTo (pos);
			}
			catch (System.Exception e)
			{
				Log (e);
			}
		}

		public void Start ()
		{
			try {
				if (mPlayer.IsPlaying) {
					mPlayer.Pause ();
				} else {
					mPlayer.Start ();
				}
			}
			catch (System.Exception e)
			{
				Log (e);
			}
		}

		public int AudioSessionId {
			get {
				var value = 0;
				try {
					value = mPlayer.AudioSessionId;
				}
				catch (System.Exception e) 
				{
					Log (e);
				}
				return value;
			}
		}

		/// <summary>
		/// Reports played position as a percentage of duration: 30,000 ms of 120,000 ms gives 25. A
		/// zero duration throws, which is caught and logged, and 0 is returned.
		/// </summary>
		public int BufferPercentage {
			get {
				var value = 0;
				try {
					value = mPlayer.CurrentPosition * 100 / mPlayer.Duration;
				}
				catch (System.Exception e)
				{
					Log (e);
				}
				return value;
			}
		}

		public int CurrentPosition {
			get {
				var value = 0;
				try 
				{
					value = mPlayer.CurrentPosition;
				}
				catch (System.Exception e)
				{
					Log (e);
				}
				return value;
			}
		}

		public int Duration {
			get {
				var value = 0;
				try 
				{
					value = mPlayer.Duration;
				}
				catch (System.Exception e)
				{
					Log (e);
				}
				return value;
			}
		}

		public bool IsPlaying {
			get {
				var value = false;
				try 
				{
					value = mPlayer.IsPlaying;
				}
				catch (System.Exception e)
				{
					Log (e);
				}
				return value;
			}
		}

		#endregion

		#region ISurfaceHolderCallback

		public void SurfaceChanged (ISurfaceHolder holder, Format format, int width, int height)
		{
		}

		/// <summary>
		/// Runs when the surface becomes visible, which happens only in UpdateMediaData's audio
		/// branch after StartMediaPlayer has made a new player. Preparing is asynchronous; playback
		/// begins in OnMediaPlayerHandlePrepared.
		/// </summary>
		public void SurfaceCreated (ISurfaceHolder holder)
		{
			// The extension checks are case-sensitive, so a URL ending in ".MP3" never reaches the
			// player.
			if (mContainer.mData.DownloadUrl.EndsWith(".mp4") || mContainer.mData.DownloadUrl.EndsWith(".mov") || mContainer.mData.DownloadUrl.EndsWith(".mp3") || mContainer.mData.DownloadUrl.EndsWith(".wav"))
			{
				try {
					mPlayer.SetDisplay (holder);
					mPlayer.SetDataSource (mContainer.mData.DownloadUrl);
					mPlayer.SetAudioStreamType (Stream.Music);
					mPlayer.PrepareAsync ();
				}
				catch (IllegalStateException) {
				}
				catch (System.Exception e)
				{
				    Log(e);
				}
			}
		}

		public void SurfaceDestroyed (ISurfaceHolder holder)
		{
		}

		#endregion

		/// <summary>
		/// Swipes and arrow buttons share these handlers; swiping left to right means going back in
		/// the list.
		/// </summary>
		void OnSwipeLeft(object sender, EventArgs e)
		{
		    ShowPreviousMedia(false);
		}

	    void OnSwipeRight(object sender, EventArgs e)
		{
		    ShowNextMedia(false);
		}

		void ShowNextMedia(bool animate)
		{
			ShowMediaAt (mContainer.mMediaFilesIndex + 1);
		}

		void ShowPreviousMedia(bool animate)
		{
			ShowMediaAt (mContainer.mMediaFilesIndex - 1);
		}

		/// <summary>
		/// Does nothing for an index outside the list, so the first and last items are limits.
		/// Otherwise it stops any player, moves index and current item together, rebuilds the view,
		/// buttons and menu, then checks whether to fetch more.
		/// </summary>
		void ShowMediaAt(int index)
		{
			if (index < 0 || index >= mContainer.mMediaFiles.Count) {
				return;
			}
			if (mPlayer != null) {
				StopMediaPlayer ();
			}
			mContainer.mMediaFilesIndex = index;
			mContainer.mData = mContainer.mMediaFiles [index];
			UpdateMediaData ();
			SetLeftRightButtons ();
			// The owner-only menu entries depend on the new item, so the menu must be rebuilt.
			InvalidateOptionsMenu ();
			// Must come after the index changes, because it tests whether the new index is the
			// last loaded item.
			PossiblyLoadNewMedia ();
		}

		void SetLeftRightButtons()
		{
            // Left shows only after the first item, right only before the last; Invisible keeps
            // the layout in place.
            mBtnLeft.Visibility = mContainer.mMediaFilesIndex > 0 ? ViewStates.Visible : ViewStates.Invisible;
            mBtnRight.Visibility = mContainer.mMediaFilesIndex + 1 < mContainer.mMediaFiles.Count ? ViewStates.Visible : ViewStates.Invisible;
		}

		/// <summary>
		/// Fetches the next page only when the user stands on the last loaded item and fewer pages
		/// are loaded than exist. Example: 20 items, index 19, one of three pages loaded, so page 2
		/// is requested.
		/// </summary>
		void PossiblyLoadNewMedia()
		{
			if (mContainer.mMediaFilesIndex + 1 == mContainer.mMediaFiles.Count && mContainer.mLoadedPages < mContainer.mTotalPages) {
				mProgressDialog = ProgressDialog.Show (this, MainApplication.TextManager.Get ("BelteLor.App.Dialog", "TitlePleaseWait"), "Henter medier...");
				mProgressDialog.Show ();

				// The request runs on a pool thread to keep the UI responsive; the dialog and
				// buttons are changed only on the UI thread.
				ThreadPool.QueueUserWorkItem (state => {
					var mediaFiles = RequestNextMediaListPage();

					// Counted even when the request fails, so a failed page is not asked for
					// again.
					mContainer.mLoadedPages++;
					// A failed request (null) adds nothing.
					mContainer.mMediaFiles.AddRange(mediaFiles ?? new List<MediaFileData>());

					// Arrow visibility is redone once the new items are in, since the right arrow
					// may now be needed.
					RunOnUiThread(() => {
						mProgressDialog.Dismiss ();
						SetLeftRightButtons ();
					});
				});
			}
		}

		/// <summary>
		/// Picks the source from the container: the community-wide list with the search text, a
		/// channel's files, or the signed-in user's own files. Each asks for page 1 + loaded pages
		/// at 20 items and writes the server's page total back into the container.
		/// </summary>
		List<MediaFileData> RequestNextMediaListPage()
		{
			List<MediaFileData> data = null;

			if (mContainer.mBeltelorCommunity) {
				data = DataManager.Instance.RequestGlobalMediaFileList (mContainer.mSearchString, 1 + mContainer.mLoadedPages, 20, mContainer.mSortOrder, out mContainer.mTotalPages);
			} else {
				if (mContainer.mChannelData != null) {
					var result = DataManager.Instance.RequestMediaFileListByChannel (mContainer.mChannelData.Id, -1, 1 + mContainer.mLoadedPages, 20, mContainer.mSortOrder, MediaListType.All, out mContainer.mTotalPages);
					data = result.Result.MediaFiles;
				} else {
					data = DataManager.Instance.RequestMediaFileListByUser (DataManager.Instance.CurrentLogin.UserId, mContainer.mSearchString, 1 + mContainer.mLoadedPages, 20, mContainer.mSortOrder, MediaListType.All, out mContainer.mTotalPages);
				}
			}

			return data;
		}

		/// <summary>
		/// Builds a fresh player and controller for the current audio item and hooks up its events;
		/// StopMediaPlayer and OnPause remove the same handlers.
		/// </summary>
		void StartMediaPlayer()
		{
			mSurfaceView = FindViewById<SurfaceView>(Resource.Id.mediadetail_surfaceView);
			mHolder = mSurfaceView.Holder;
			mHolder.AddCallback(this);
			mAnchorView = FindViewById<RelativeLayout> (Resource.Id.mediadetail_anchorView);
			var display = WindowManager.DefaultDisplay;
			var size = new Point ();
			display.GetSize(size);
			var height = (size.X - 15)/1.5;
			mSurfaceView.LayoutParameters = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, (int)height);

			mController = new MyMediaController (this);
			mController.SetAnchorView (mSurfaceView);
			// The later call sets the anchor, so the controller is placed against the anchor
			// layout, not the surface.
			mController.SetAnchorView (mAnchorView);
			// A new player starts idle; SurfaceCreated gives it the source and prepares it.
			mPlayer = new MediaPlayer ();
			mPlayer.Error += OnMediaPlayerHandleError;
			mPlayer.Prepared += OnMediaPlayerHandlePrepared;
			mPlayer.BufferingUpdate += OnMediaPlayerHandleBufferingUpdate;
			mAnchorView.Touch += OnAnchorClicked;

		}

		/// <summary>
		/// Any touch on the anchor area brings the controls back.
		/// </summary>
		void OnAnchorClicked(object sender, View.TouchEventArgs e)
		{
			mController.Show ();
		}

		/// <summary>
		/// Stops playback and drops the player without releasing it; the controller stays on screen
		/// because Hide is overridden to do nothing.
		/// </summary>
		void StopMediaPlayer()
		{
			mController.Hide ();
			mPlayer.Error -= OnMediaPlayerHandleError;
			mPlayer.Prepared -= OnMediaPlayerHandlePrepared;
			mPlayer.BufferingUpdate-= OnMediaPlayerHandleBufferingUpdate;
			mAnchorView.Touch -= OnAnchorClicked;

			mPlayer.Stop ();
			mPlayer = null;
		}

		/// <summary>
		/// Chooses a viewer and sets exactly one of the image view, web view or surface visible,
		/// with the fullscreen or open-file button as fits.
		/// </summary>
		void UpdateMediaData ()
		{
			mTxtDate.Text = mContainer.mData.AddTime.ToString ("dd-MM-yyyy");
			mTxtViews.Text = mContainer.mData.NumberOfViews.ToString ("N0");

			// A non-empty PdfDownload replaces the download URL when choosing the viewer by
			// extension; the image branch goes by media type alone.
			var filepath = string.Format ("{0}", mContainer.mData.DownloadUrl);
			if (!string.IsNullOrEmpty (mContainer.mData.PdfDownload)) {
				filepath = mContainer.mData.PdfDownload;
			}

			if (mContainer.mData.MediaType == MediaType.Image) 
			{
				mSurfaceView.Visibility = ViewStates.Gone;
				mAnchorView.Visibility = ViewStates.Gone;
				mWebView.Visibility = ViewStates.Gone;
				mWebImageView.Visibility = ViewStates.Visible;
				mBtnFullscreen.Visibility = ViewStates.Visible;
				mBtnOpenFile.Visibility = ViewStates.Gone;
				mWebImageView.LoadAsync (mContainer.mData.ImageUrl, true);
			}
			else if (filepath.EndsWith(".mp4") || filepath.EndsWith(".mov"))
			{
				// Video plays inside the web view from the download URL, not through the
				// MediaPlayer.
				mSurfaceView.Visibility = ViewStates.Gone;
				mAnchorView.Visibility = ViewStates.Gone;
				mWebView.Visibility = ViewStates.Visible;
				mWebImageView.Visibility = ViewStates.Gone;
				mBtnFullscreen.Visibility = ViewStates.Visible;
				mBtnOpenFile.Visibility = ViewStates.Gone;
				mWebView.LoadUrl (mContainer.mData.DownloadUrl);
			}
			else if(filepath.EndsWith(".doc") || 
			        filepath.EndsWith(".docx") || 
			        filepath.EndsWith(".pdf") ||
			        filepath.EndsWith(".pages.zip") ||
			        filepath.EndsWith(".pages") ||
			        filepath.EndsWith(".numbers.zip") ||
			        filepath.EndsWith(".key.zip") ||
			        filepath.EndsWith(".key") ||
			        filepath.EndsWith(".epub") ||
			        filepath.EndsWith(".xpl") ||
			        filepath.EndsWith(".ixmp") ||
			        filepath.EndsWith(".zip") ||
			        filepath.EndsWith(".notebook") ||
			        filepath.EndsWith(".ppt") ||
			        filepath.EndsWith(".pptx") ||
			        filepath.EndsWith(".mbprj"))
			{
				// Documents and archives show their thumbnail and an open-file button that hands
				// the URL to another app.
				mSurfaceView.Visibility = ViewStates.Gone;
				mAnchorView.Visibility = ViewStates.Gone;
				mWebView.Visibility = ViewStates.Gone;
				mWebImageView.Visibility = ViewStates.Visible;
				mBtnFullscreen.Visibility = ViewStates.Gone;
				mBtnOpenFile.Visibility = ViewStates.Visible;
				mWebImageView.LoadAsync (mContainer.mData.ThumbnailUrl, true);
			}
			else if(filepath.EndsWith(".mp3") || filepath.EndsWith(".wav"))
			{
				// The player must exist before the controller's visibility is set, because
				// StartMediaPlayer creates mController.
				StartMediaPlayer ();
				mSurfaceView.Visibility = ViewStates.Visible;
				mController.Visibility = ViewStates.Visible;
				mAnchorView.Visibility = ViewStates.Visible;
				mWebView.Visibility = ViewStates.Gone;
				mWebImageView.Visibility = ViewStates.Gone;
				mBtnFullscreen.Visibility = ViewStates.Gone;
				mBtnOpenFile.Visibility = ViewStates.Gone;
			}
			else
			{
				// Anything unrecognized, including upper-case extensions, loads the download URL
				// in the web view.
				mSurfaceView.Visibility = ViewStates.Gone;
				mAnchorView.Visibility = ViewStates.Gone;
				mWebView.Visibility = ViewStates.Visible;
				mWebImageView.Visibility = ViewStates.Gone;
				mBtnFullscreen.Visibility = ViewStates.Visible;
				mBtnOpenFile.Visibility = ViewStates.Gone;
				mWebView.LoadUrl (mContainer.mData.DownloadUrl);
			}

			mTxtPublisher.Text = mContainer.mData.OwnerFullName;
			mTxtTitle.Text = mContainer.mData.Title;
			mTxtDescription.Text = mContainer.mData.Description;
		}

		/// <summary>
		/// Opens the download URL in another app, with a MIME type of image, video, or any type for
		/// other files. It checks only the download URL, not PdfDownload.
		/// </summary>
		void OnBtnFullscreenClick(object sender, System.EventArgs e)
		{
			var filepath = string.Format ("{0}", mContainer.mData.DownloadUrl);

			var intent = new Intent (Intent.ActionView);
			if (mContainer.mData.MediaType == MediaType.Image)
			{
				intent.SetDataAndType (Android.Net.Uri.Parse (mContainer.mData.DownloadUrl), "image/*");
			}
			else if (filepath.EndsWith(".mp4") || filepath.EndsWith(".mov"))
			{
				intent.SetDataAndType (Android.Net.Uri.Parse (mContainer.mData.DownloadUrl), "video/*");
			}
			else 
			{
				intent.SetDataAndType (Android.Net.Uri.Parse (mContainer.mData.DownloadUrl), "*/*");
			}
			StartActivityForResult(intent, REQUEST_CODE_FULLSCREEN);
		}

		/// <summary>
		/// Sends the current item to the channel list; the changed item returns through
		/// OnActivityResult under the same request code as editing.
		/// </summary>
		void OnAddToChannels()
		{
			var intent = new Intent (this, typeof(ChannelListActivity));
			intent.PutExtra ("MediaFileData", MediaFileData.SerializeMediaFileData (mContainer.mData));
			StartActivityForResult(intent, REQUEST_CODE_GET_CHANNEL_IDS);
		}

		/// <summary>
		/// Picks a video or audio message from the download URL's extension.
		/// </summary>
		void OnMediaPlayerHandleError (object sender, MediaPlayer.ErrorEventArgs e)
		{
			if (mContainer.mData.DownloadUrl.EndsWith(".mp4") || mContainer.mData.DownloadUrl.EndsWith(".mov"))
			{
				NorleRio.Views.Dialogs.ShowAlertDialog (this, "Desværre", "Kan ikke afspille filmen, prøv på en anden enhed.", "Ok").Show ();
			}
			else
			{
				NorleRio.Views.Dialogs.ShowAlertDialog (this, "Desværre", "Kan ikke afspille lydfilen, prøv på en anden enhed.", "Ok").Show ();
			}
		}

		/// <summary>
		/// Runs once the player is prepared: sizes the surface to the media, attaches and shows the
		/// controller, then starts playback.
		/// </summary>
		void OnMediaPlayerHandlePrepared (object sender, EventArgs e)
		{
			try
			{
				var videoWidth = mPlayer.VideoWidth;
				var videoHeight = mPlayer.VideoHeight;
				var lp = (RelativeLayout.LayoutParams)mSurfaceView.LayoutParameters;
				lp.AddRule (LayoutRules.CenterHorizontal);
				var display = WindowManager.DefaultDisplay;
				var size = new Point ();
				display.GetSize(size);

				// Wide media fills the width less 15 pixels and sets height by aspect: 1920x1080
				// on a 1080-pixel screen gives 1080 / 1920 * 1065 = 599 pixels.
				if (videoWidth > videoHeight)
				{
					lp.Height = (int)(((float)videoHeight / videoWidth) * (size.X - 15));
				}
				else
				{
					// Tall or square media keep the current height and take a width from the
					// aspect ratio.
					lp.Width = (int)(((float)videoWidth / videoHeight) * lp.Height);
				}
				mSurfaceView.LayoutParameters = lp;
				// The activity itself is the control, so the controller's buttons go through
				// Pause, Start and SeekTo above.
				mController.SetMediaPlayer (this);
				mController.SetAnchorView (mAnchorView);

				var filepath = string.Format ("{0}", mContainer.mData.DownloadUrl);
				if (!string.IsNullOrEmpty (mContainer.mData.PdfDownload)) {
					filepath = mContainer.mData.PdfDownload;
				}

				mController.Show ();

				if(filepath.EndsWith(".mp4") || filepath.EndsWith(".mov") || filepath.EndsWith(".mp3") || filepath.EndsWith(".wav"))
				{
					mController.Visibility = ViewStates.Visible;
				}
				else
				{
					mController.Visibility = ViewStates.Gone;
				}

				mPlayer.Start ();

				// On devices whose name contains "samsung", space is also reserved below the
				// content for the controller.
				if(GetDeviceName().ToLower().Contains("samsung"))
				{
					CheckHeight();
				}
			}
			catch (System.Exception ex)
			{
				Log (ex);
			}
		}

		void OnMediaPlayerHandleBufferingUpdate (object sender, MediaPlayer.BufferingUpdateEventArgs e)
		{
			
		}

		/// <summary>
		/// Polls on a pool thread until the controller has a height, then on the UI thread pads the
		/// bottom of the anchor's parent by that height so the controls do not cover the content.
		/// </summary>
		void CheckHeight()
		{
			ThreadPool.QueueUserWorkItem (state => {
				bool found = false;
				while(!found)
				{
					if(mController.Height > 0)
					{
						RunOnUiThread (() => {
							((RelativeLayout)mAnchorView.Parent).SetPadding (0, 0, 0, mController.Height);
							});
						found = true;
					}
				}
			});
		}
	}
}
