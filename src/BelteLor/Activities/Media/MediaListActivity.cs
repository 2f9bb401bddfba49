/*
 * Shows a paged list of media files, either for one channel passed in the intent as serialized
 * channel data, or, when there is no channel, for the logged-in user with pending offline files
 * placed ahead of the online results. OnResume calls ReloadPage, which attaches the click, sort
 * and upload handlers and starts the upload-progress timer; OnPause detaches them all again.
 * ReloadList fetches page 1 on the thread pool and then updates the adapter on the UI thread.
 * OnScroll then advances mCurrentPage and calls LoadMoreFiles to append further pages.
 * mMediaFiles, mCurrentPage, mTotalPages and mGettingMoreFiles are shared between these background
 * delegates and the UI thread. The options menu, search view and action mode all end by calling
 * ReloadList or by starting another activity.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.App;
using Android.Graphics;
using Android.Content;
using BelteLor.Adapters;
using BelteLor.Data;
using BelteLor.Data.Channel;
using BelteLor.Data.Media;
using System.Collections.Generic;
using BelteLor.Containers;
using BelteLor.Activities.Pick;
using BelteLor.Activities.Channel;
using System.Timers;
using System.Linq;
using Android.Content.PM;
using NorleRio.Views;

namespace BelteLor.Activities.Media
{
	/// <summary>
	/// Portrait-only activity that implements action-mode, search, scroll and search-close
	/// callbacks itself, so each registration in this class passes this.
	/// </summary>
	[Activity(Label="BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MediaListActivity : BaseActivity, ActionMode.ICallback, SearchView.IOnQueryTextListener, Android.Widget.AbsListView.IOnScrollListener, SearchView.IOnCloseListener
	{
		TextView mTxtNoMedia = null;
		ListView mListView = null;
		View mHeader = null;
		LinearLayout mBtnSortList = null;
		/// <summary>
		/// Sort order passed to every list request. OnBtnSortListClick switches it between ByName
		/// and ByAddTime.
		/// </summary>
		MediaSortOrder mSortOrder;
		MediaListAdapter mAdapter = null;
		/// <summary>
		/// The list the adapter shows and item clicks index into. ReloadList replaces it with a new
		/// list, and LoadMoreFiles appends pages to it. Both write it from thread-pool delegates.
		/// </summary>
		private List<MediaFileData> mMediaFiles = null;
		/// <summary>
		/// Last channel response. It is only set in channel mode. Its Members feed
		/// OnBtnRemoveUsersFromChannel, so that menu needs a finished channel request first.
		/// </summary>
		private MediaFileResultByChannel mMediaFileResultByChannel = null;

		/// <summary>
		/// Shared confirmation dialog. OnBtnDeletePositive and RemoveMembersFromChannel dismiss it,
		/// so they expect it to hold the dialog that called them.
		/// </summary>
		Dialog mDialog;
		/// <summary>
		/// Reused by every long operation; each new operation overwrites the reference to the
		/// previous progress dialog.
		/// </summary>
		ProgressDialog mProgressDialog;
		/// <summary>
		/// Null selects the user's own media. Several menu actions read Id, Url or Name from it
		/// without checking for null.
		/// </summary>
		ChannelData mChannel = null;
		/// <summary>
		/// Set when the delete menu starts action mode; OnActionItemClicked finishes the mode
		/// through this field.
		/// </summary>
		ActionMode mMode = null;

		/// <summary>
		/// 1-based page number of the last page requested. ReloadList sets it to 1, and OnScroll
		/// raises it before calling LoadMoreFiles.
		/// </summary>
		private int mCurrentPage = 0;
		/// <summary>
		/// Written through the out parameter of each list request, so it always reflects the most
		/// recent response.
		/// </summary>
		private int mTotalPages = 0;
		/// <summary>
		/// Set while a further page is being fetched, so scroll events during the fetch do not
		/// queue a second one.
		/// </summary>
		private bool mGettingMoreFiles = false;

		/// <summary>
		/// Null whenever no timer is running; StopUploadProgressTimer sets it back to null.
		/// </summary>
		Timer mUploadProgressTimer = null;
		/// <summary>
		/// Empty means no filter. Offline files are only merged into the list while this is empty.
		/// </summary>
		string mSearchString;

		public static bool ShowRecordAlert { get; set; }

		/// <summary>
		/// Builds the views only; the list itself is loaded later, when OnResume runs.
		/// </summary>
		protected override void OnCreate(Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			mCurrentActivity = CurrentActivity.MediaListActivity;
			AddContentView(LayoutInflater.Inflate(Resource.Layout.Medialist, null));
			MakeActionOverflowMenuShown ();


			// When this yields null, the rest of the activity works in own-media mode: a different
			// title, a different menu and the user-based requests.
			mChannel = ChannelData.DeserializeChannelData(Intent.GetStringExtra("ChannelData"));

			if (mChannel != null && !string.IsNullOrEmpty(mChannel.Name))
			{
				this.Title = mChannel.Name;
			}
			else
			{
				Title = MainApplication.TextManager.Get("BelteLor.App.MyMedia", "HeadTitle");
			}

			mTxtNoMedia = FindViewById<TextView>(Resource.Id.txtNoMedia);
			mTxtNoMedia.Text = MainApplication.TextManager.Get("BelteLor.App.General", "NoMediaShown");

			mListView = FindViewById<ListView>(Resource.Id.listView);
			mListView.DrawingCacheEnabled = false;
			mListView.CacheColorHint = Color.Transparent;
			mListView.SetFooterDividersEnabled(false);
			mListView.Divider = null;
			// The divider drawable is removed, but the height is kept, so rows are separated by 10
			// units of empty space.
			mListView.DividerHeight = 10;

			mHeader = LayoutInflater.Inflate(Resource.Layout.MedialistHeader, null);

			mBtnSortList = mHeader.FindViewById<LinearLayout>(Resource.Id.btnSortList);
			mHeader.FindViewById<TextView>(Resource.Id.lblNewest).Text = MainApplication.TextManager.Get("BelteLor.App.General", "btnAlpha");
			mHeader.FindViewById<TextView>(Resource.Id.lblLatest).Text = MainApplication.TextManager.Get("BelteLor.App.General", "btnNewest");

			mBtnSortList.Enabled = true;
			// The first tap on the sort button switches from this default to ByName.
			mSortOrder = MediaSortOrder.ByAddTime; // default is current first

			// The header is added before the adapter is set, and it occupies position 0. That is
			// why OnListItemClicked subtracts one from the clicked position.
			mListView.AddHeaderView(mHeader);
			mAdapter = new MediaListAdapter(this);
			mListView.Adapter = mAdapter;
			// Paging is driven by OnScroll below; OnScrollStateChanged does nothing.
			mListView.SetOnScrollListener(this);

			// Starting empty lets the first ReloadList include offline files.
			mSearchString = string.Empty;
		}

		/// <summary>
		/// In channel mode the list is always fetched again, because channel data exists online
		/// only. In own-media mode, ReloadPage fetches only when nothing has been loaded yet, so
		/// the list survives a return from a detail screen.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume ();

			if (mChannel != null)
			{
				ReloadPage(true);
			}
			else
			{
				ReloadPage();
			}
		}

		/// <summary>
		/// Removes exactly the handlers that ReloadPage added. Without this, each resume would
		/// attach another copy and every click or upload event would be handled several times.
		/// </summary>
		protected override void OnPause()
		{
			base.OnPause ();

			mListView.ItemClick -= OnListItemClicked;
			mBtnSortList.Click -= OnBtnSortListClick;
			DataManager.Instance.MediaFileUploaded -= OnMediaFileUploaded;

			StopUploadProgressTimer();
		}

		/// <summary>
		/// Must be paired with OnPause, since it adds event handlers with += every time it runs.
		/// </summary>
		private void ReloadPage(bool reloadList = false)
		{
			mCurrentActivity = CurrentActivity.MediaListActivity;

			mListView.ItemClick += OnListItemClicked;
			mBtnSortList.Click += OnBtnSortListClick;

			if (mMediaFiles == null || reloadList)
			{
				mCurrentPage = 1;
				ReloadList();
				// ReloadList has already cleared this flag; clearing it here again happens after
				// the fetch has been queued, while the fetch may still be running.
				mGettingMoreFiles = false;
			}

			SetBottomBar();

			DataManager.Instance.MediaFileUploaded += OnMediaFileUploaded;
			// Creates no second timer if one is already running, even when ReloadList has started
			// it too.
			StartUploadProgressTimer();
		}

		/// <summary>
		/// Chooses one of three menus: the channel owner gets channel management items, a channel
		/// member gets the leave item, and the user's own media gets a reduced set. Each variant
		/// installs a SearchView whose submit and close events come back to this activity.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			// Ownership is decided by comparing the channel's OwnerId with the logged-in user's
			// id.
			if (mChannel != null && mChannel.OwnerId == DataManager.Instance.CurrentLogin.UserId)
			{
				MenuInflater.Inflate(Resource.Menu.maincontrolandcreatemedia, menu);

				SearchView searchView = new SearchView(this.ActionBar.ThemedContext);
				searchView.SetQueryHint(MainApplication.TextManager.Get("BelteLor.App.General", "SearchText"));
				searchView.SetOnQueryTextListener(this);
				searchView.SetOnCloseListener(this);

				menu.FindItem(Resource.Id.menuSearch).SetActionView(searchView);
				menu.FindItem(Resource.Id.menuSearch).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnSearch"));

				menu.FindItem(Resource.Id.menuUpdate).SetTitle(MainApplication.TextManager.Get("BelteLor.App.MediaListActivity", "PullDownToUpdate"));
				menu.FindItem(Resource.Id.menuUpdate).SetIcon(Resource.Drawable.update);

				menu.FindItem(Resource.Id.menuImportToChannel).SetTitle(MainApplication.TextManager.Get("BelteLor.App.ImportToChannel", "HeadTitle"));
				menu.FindItem(Resource.Id.menuRemoveUsersFromChannel).SetTitle("Fjern brugere fra kanalen");
				menu.FindItem(Resource.Id.menuDeleteMedia).SetTitle("Fjern medier");
				menu.FindItem(Resource.Id.menuImportMedia).SetTitle("Importér medier");
				menu.FindItem(Resource.Id.menuDownloadMedia).SetTitle("Download medier");
				menu.FindItem(Resource.Id.menuCreateChannel).SetTitle("Opret kanal");
				menu.FindItem(Resource.Id.menuEditChannel).SetTitle("Rediger din kanal");
				menu.FindItem(Resource.Id.menuDeleteChannel).SetTitle("Slet din kanal");
				menu.FindItem(Resource.Id.menuCopyChannelUrl).SetTitle("Kopier kanallink");
				menu.FindItem(Resource.Id.menuWebmodeChannel).SetTitle("Se kanalen i Webmode");
			}
			else if (mChannel != null && mChannel.OwnerId != DataManager.Instance.CurrentLogin.UserId)
			{
				MenuInflater.Inflate(Resource.Menu.maincontrolandcreatemedia_chanelmember, menu);

				SearchView searchView = new SearchView(this.ActionBar.ThemedContext);
				searchView.SetQueryHint(MainApplication.TextManager.Get("BelteLor.App.General", "SearchText"));
				searchView.SetOnQueryTextListener(this);
				searchView.SetOnCloseListener(this);

				menu.FindItem(Resource.Id.menuSearch).SetActionView(searchView);
				menu.FindItem(Resource.Id.menuSearch).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnSearch"));

				menu.FindItem(Resource.Id.menuUpdate).SetTitle(MainApplication.TextManager.Get("BelteLor.App.MediaListActivity", "PullDownToUpdate"));
				menu.FindItem(Resource.Id.menuUpdate).SetIcon(Resource.Drawable.update);

				menu.FindItem(Resource.Id.menuRemoveSelfFromChannel).SetTitle("Fjern dig selv fra kanalen");
				menu.FindItem(Resource.Id.menuDeleteMedia).SetTitle("Fjern medier");
				menu.FindItem(Resource.Id.menuImportMedia).SetTitle("Importér medier");
				menu.FindItem(Resource.Id.menuDownloadMedia).SetTitle("Download medier");
				menu.FindItem(Resource.Id.menuCreateChannel).SetTitle("Opret kanal");

				menu.FindItem(Resource.Id.menuCopyChannelUrl).SetTitle("Kopier kanallink");
				menu.FindItem(Resource.Id.menuWebmodeChannel).SetTitle("Se kanalen i Webmode");
			}
			else
			{
				MenuInflater.Inflate(Resource.Menu.maincontrolandcreatemedia_myvideos, menu);

				SearchView searchView = new SearchView(this.ActionBar.ThemedContext);
				searchView.SetQueryHint(MainApplication.TextManager.Get("BelteLor.App.General", "SearchText"));
				searchView.SetOnQueryTextListener(this);
				searchView.SetOnCloseListener(this);

				menu.FindItem(Resource.Id.menuSearch).SetActionView(searchView);
				menu.FindItem(Resource.Id.menuSearch).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnSearch"));

				menu.FindItem(Resource.Id.menuUpdate).SetTitle(MainApplication.TextManager.Get("BelteLor.App.MediaListActivity", "PullDownToUpdate"));
				menu.FindItem(Resource.Id.menuUpdate).SetIcon(Resource.Drawable.update);

				menu.FindItem(Resource.Id.menuDeleteMedia).SetTitle("Fjern medier");
				menu.FindItem(Resource.Id.menuDownloadMedia).SetTitle("Download medier");
				menu.FindItem(Resource.Id.menuCreateChannel).SetTitle("Opret kanal");
			}

			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// Each handled item returns true; any other item falls through to the base class.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch(item.ItemId)
			{
				case Resource.Id.menuUpdate:
					ReloadList();
					return true;
				case Resource.Id.menuImportToChannel:
					OnImportUsers();
					return true;
				case Resource.Id.menuRemoveUsersFromChannel:
					OnBtnRemoveUsersFromChannel();
					return true;
				case Resource.Id.menuRemoveSelfFromChannel:
					OnBtnRemoveSelf();
					return true;
				case Resource.Id.menuDeleteMedia:
					// Delete does not remove anything yet; it enters action mode, where rows show
					// delete buttons and the user marks files.
					mMode = StartActionMode(this);
					return true;
				case Resource.Id.menuImportMedia:
					OnBtnImportMedia();
					return true;
				case Resource.Id.menuDownloadMedia:
					OnBtnDownloadMedia();
					return true;
				case Resource.Id.menuCreateChannel:
					OnBtnCreateChannel();
					return true;
				case Resource.Id.menuEditChannel:
					OnBtnEditChannel();
					return true;
				case Resource.Id.menuDeleteChannel:
					OnBtnDeleteChannel();
					return true;
				case Resource.Id.menuCopyChannelUrl:
					OnBtnCopyChannelUrl();
					return true;
				case Resource.Id.menuWebmodeChannel:
					OnBtnWebmode();
					return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		#region ICallback implementation

		/// <summary>
		/// Adds the single Delete action and makes the adapter show its per-row delete buttons.
		/// </summary>
		public bool OnCreateActionMode (ActionMode mode, IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.medialistactionmode, menu);
			menu.FindItem(Resource.Id.menuActionMediaListDelete).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnDelete"));
			menu.FindItem(Resource.Id.menuActionMediaListDelete).SetShowAsAction((ShowAsAction.IfRoom | ShowAsAction.WithText));

			mAdapter.HideDeleteButton(false);

			return true;
		}

		public bool OnPrepareActionMode (ActionMode mode, IMenu menu)
		{
			return true;
		}

		/// <summary>
		/// Any action item, even one not handled in the switch, finishes the mode. Finishing leads
		/// to OnDestroyActionMode, which hides the row buttons again.
		/// </summary>
		public bool OnActionItemClicked (ActionMode mode, IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menuActionMediaListDelete:

					OnDeleteMediaFiles();
					break;
			}

			mMode.Finish();
			return true;
		}

		public void OnDestroyActionMode (ActionMode mode)
		{
			mAdapter.HideDeleteButton(true);
		}

		#endregion

		#region Media file deletion

		/// <summary>
		/// Asks for confirmation only if at least one file is marked. With nothing marked, nothing
		/// happens, and the action mode has already been finished by the caller.
		/// </summary>
		private void OnDeleteMediaFiles()
		{
			bool somethingHasBeenMarked = false;

			foreach (MediaFileData mediaData in mMediaFiles)
			{
				if (mediaData.IsSelected)
				{
					somethingHasBeenMarked = true;
					break;
				}
			}

			if (somethingHasBeenMarked)
			{
				// Yes continues in OnBtnDeletePositive; No only dismisses the dialog.
				mDialog = Dialogs.ShowAlertDialog(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitleDeleteMedia"), MainApplication.TextManager.Get("BelteLor.App.Dialog", "MessageDeleteMedia"), MainApplication.TextManager.Get("BelteLor.App.General", "btnYes"), MainApplication.TextManager.Get("BelteLor.App.General", "btnNo"), OnBtnDeletePositive, delegate(object sender, DialogClickEventArgs e) { mDialog.Dismiss(); });
				mDialog.Show();
			}
		}

		/// <summary>
		/// Opens the same pick activity as OnBtnDownloadMedia; only the PickActivityKey value
		/// differs.
		/// </summary>
		private void OnBtnImportMedia()
		{
			Intent intent = new Intent(this, typeof(PickMediaActivity));
			intent.PutExtra("PickActivityKey", (int)Pick.Pick.PickImportMedia);
			intent.PutExtra("PickChannelData", ChannelData.SerializeChannelData(mChannel));
			StartActivity(intent);
		}

		private void OnBtnDownloadMedia()
		{
			Intent intent = new Intent(this, typeof(PickMediaActivity));
			intent.PutExtra("PickActivityKey", (int)Pick.Pick.PickDownloadMedia);
			intent.PutExtra("PickChannelData", ChannelData.SerializeChannelData(mChannel));
			StartActivity(intent);
		}

		/// <summary>
		/// Deletes the marked files one after another on the thread pool. Files never uploaded
		/// exist only in the cache, so for them removed stays true and only the cache entry is
		/// deleted. For example, with three marked files where the server refuses the one uploaded
		/// file, two cache entries are deleted, the refused file is kept, an error is shown, and
		/// the list is reloaded anyway.
		/// </summary>
		void OnBtnDeletePositive(object sender, DialogClickEventArgs args)
		{
			mDialog.Dismiss();

			mProgressDialog = ProgressDialog.Show(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), MainApplication.TextManager.Get("BelteLor.App.Dialog", "MessageDeletingMedia"));
			mProgressDialog.Show();

			System.Threading.ThreadPool.QueueUserWorkItem(delegate {

				bool allFilesGotDeleted = true;

				foreach (MediaFileData mediaData in mMediaFiles)
				{
					if (mediaData.IsSelected)
					{
						bool removed = true;

						if (mediaData.IsUploaded)
						{
							removed = DataManager.Instance.RequestMediaFileRemove(mediaData.MediaId);
						}

						if (removed)
						{
							DataManager.Instance.DeleteCachedMediaFile(mediaData, true);
						}
						else
						{
							allFilesGotDeleted = false;
						}
					}
				}

				// Dialogs and the reload touch views, so they must run on the UI thread.
				RunOnUiThread(delegate {

					mProgressDialog.Dismiss();

					if (!allFilesGotDeleted)
					{
						ShowAlertDialog (MainApplication.TextManager.Get("BelteLor.App.General", "AlertError"), MainApplication.TextManager.Get("BelteLor.App.Dialog", "MessageCouldNotDeleteAllMedia"));
					}

					ReloadList ();
				});
			});
		}

		#endregion

		#region Channel related operations

		/// <summary>
		/// Wraps the current user id in a single Member and passes true, so
		/// RemoveMembersFromChannel closes this activity when it is done.
		/// </summary>
		private void OnBtnRemoveSelf()
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(this);
			builder.SetTitle(string.Empty);
			builder.SetMessage("Er du sikker på at du vil fjernes fra kanalen?");
			builder.SetPositiveButton(MainApplication.TextManager.Get("BelteLor.App.General", "btnOK"), (sender, e) =>
			{
				List<Member> members = new List<Member>();
				members.Add(new Member() { Uid = DataManager.Instance.CurrentLogin.UserId });

				// RemoveMembersFromChannel dismisses mDialog, which is this dialog; it is assigned
				// below before it can be shown or clicked.
				RemoveMembersFromChannel(members, true);
			});

			builder.SetNegativeButton(MainApplication.TextManager.Get("BelteLor.App.General", "btnCancel"), (sender, e) =>
			{
				mDialog.Cancel();
			});

			mDialog = builder.Create();
			mDialog.Show();
		}

		/// <summary>
		/// Offers every channel member except the logged-in user, sorted by first name. If the user
		/// is the only member, a message is shown instead of the pick screen.
		/// </summary>
		private void OnBtnRemoveUsersFromChannel()
		{
			List<Member> members = new List<Member>();

			foreach(Member member in mMediaFileResultByChannel.Members)
			{
				if (DataManager.Instance.CurrentLogin.UserId != member.Uid)
				{
					members.Add(member);
				}
			}

			members = members.OrderBy(a => a.FirstName).ToList();

			if (members.Count > 0)
			{
				Intent intent = new Intent(this, typeof(PickMembersActivity));
				intent.PutExtra("PickActivityKey", (int)Pick.Pick.PickMembers);
				intent.PutExtra("PickMembersListKey", MediaFileResultByChannel.SerializeMembers(members));
				intent.PutExtra("PickChannelId", mChannel.Id);
				StartActivity(intent);
			}
			else
			{
				ShowAlertDialog(string.Empty, "Der er ingen medlemmere der kan fjernes.");
			}
		}

		/// <summary>
		/// Puts mChannel.Url on the clipboard as plain text and confirms with a second dialog. The
		/// local dialog variable is captured by the cancel lambda and assigned before Show, so the
		/// lambda never sees null.
		/// </summary>
		private void OnBtnCopyChannelUrl()
		{
			string message = "Dette link er kanalens internetadresse. Kun brugere med et Beltelorlogin eller brugere der har fået oplyst kanalens password (hvis valgt) kan åbne kanalen.";

			AlertDialog.Builder builder = new AlertDialog.Builder(this);
			builder.SetTitle("Link til kanalens webadresse");
			builder.SetMessage(message);

			Android.App.Dialog dialog = null;

			builder.SetPositiveButton("Kopier", (sender, e) =>
			{
				ClipboardManager clipboard = (ClipboardManager)GetSystemService(Service.ClipboardService);
				clipboard.PrimaryClip = ClipData.NewPlainText(string.Empty, mChannel.Url);
				Android.App.Dialog copiedDialog = Dialogs.ShowAlertDialog(this, MainApplication.TextManager.Get("BelteLor.App.MediaDetailActivity", "ToastLinkCopied"), MainApplication.TextManager.Get("BelteLor.App.MediaDetailActivity", "CopiedLink"), "OK");
				copiedDialog.Show();
			});

			builder.SetNegativeButton("Fortryd", (sender, e) =>
			{
				dialog.Cancel();
			});

			dialog = builder.Create();
			dialog.Show();
		}

		private void OnBtnCreateChannel()
		{
			Intent intent = new Intent(this, typeof(PickChannelTypeActivity));
			StartActivity(intent);
		}

		private void OnBtnEditChannel()
		{
			Intent intent = new Intent(this, typeof(CreateChannelActivity));
			intent.PutExtra("ChannelData", ChannelData.SerializeChannelData(mChannel));
			StartActivity(intent);
		}

		/// <summary>
		/// After the server confirms the deletion, the activity finishes, since the channel it
		/// lists no longer exists. On failure it stays open and shows an error.
		/// </summary>
		private void OnBtnDeleteChannel()
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(this);
			builder.SetTitle("Slet kanal");
			builder.SetMessage("Er du sikker på du vil slette '" + mChannel.Name + "'?");

			Android.App.Dialog dialog = null;

			builder.SetPositiveButton(MainApplication.TextManager.Get("BelteLor.App.General", "btnOK"), (sender, e) =>
			{
				mProgressDialog = ProgressDialog.Show(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), "Sletter kanalen");
				mProgressDialog.Show();

				// The server request runs off the UI thread, and only the result is carried back
				// to it.
				System.Threading.ThreadPool.QueueUserWorkItem(delegate { bool result = DataManager.Instance.RequestDeleteChannel(mChannel.Id); 

					RunOnUiThread(delegate
					{
						// Any exception from dismissing is swallowed so the result below is still
						// handled.
						try
						{
							mProgressDialog.Dismiss ();
						}
						catch 
						{}

						if (result)
						{
							this.Finish ();
						}
						else
						{
							ShowAlertDialog(MainApplication.TextManager.Get("BelteLor.App.General", "AlertError"), "Kunne ikke slette kanalen. Prøv igen senere.");
						}
					}); });
			});

			builder.SetNegativeButton(MainApplication.TextManager.Get("BelteLor.App.General", "btnCancel"), (sender, e) =>
			{
				dialog.Cancel();
			});

			dialog = builder.Create();
			dialog.Show();
		}

		private void OnBtnWebmode()
		{
			OpenUrl(mChannel.Url);
		}

		#endregion

		#region List and update management

		/// <summary>
		/// Resets paging and fetches page 1 with 20 items per page. In channel mode the request
		/// goes online only. In own-media mode, offline files come first when no search is active,
		/// followed by the online results. The result is published on the UI thread; a null or
		/// empty list hides the ListView and shows the no-media text.
		/// </summary>
		private void ReloadList()
		{
			mCurrentPage = 1;
			mGettingMoreFiles = false;
			mProgressDialog = ProgressDialog.Show(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), MainApplication.TextManager.Get("BelteLor.App.Dialog", "MessageGettingList"));
			mProgressDialog.Show();

			System.Threading.ThreadPool.QueueUserWorkItem(delegate
			{
				if (mChannel != null)
				{
					// only online support for channels

					mMediaFileResultByChannel = DataManager.Instance.RequestMediaFileListByChannel(mChannel.Id, -1, 1, 20, mSortOrder, MediaListType.All, out mTotalPages);
					mMediaFiles = mMediaFileResultByChannel.Result.MediaFiles;
				}
				else
				{
					List<MediaFileData> offlineMediaFiles = null;

					if (string.IsNullOrEmpty(mSearchString))
					{
						offlineMediaFiles = DataManager.Instance.GetOfflineMediaFileList(mSortOrder, false);
						
						if (offlineMediaFiles != null)
						{
							// The timer is only needed when offline entries may be uploading, and
							// it is created on the UI thread.
							RunOnUiThread(StartUploadProgressTimer);
						}
					}

					List<MediaFileData> onlineMediaFiles = DataManager.Instance.RequestMediaFileListByUser(DataManager.Instance.CurrentLogin.UserId, mSearchString, 1, 20, mSortOrder, MediaListType.All, out mTotalPages);

					// When the online request fails (null), the offline files are shown alone; with
					// none, mMediaFiles keeps its previous contents.
					if (onlineMediaFiles != null)
					{
						if (offlineMediaFiles != null)
						{
							// Offline files go first, so pending uploads sit at the top of the
							// list, which the progress timer relies on. For example, 2 offline
							// files and 20 online files give 22 items, with the uploads at indexes
							// 0 and 1.
							offlineMediaFiles.AddRange(onlineMediaFiles);
							mMediaFiles = offlineMediaFiles;
						}
						else
						{
							mMediaFiles = onlineMediaFiles;
						}
					}
					else if (offlineMediaFiles != null)
					{
						mMediaFiles = offlineMediaFiles;
					}
				}

				RunOnUiThread(delegate
				{
					try 
					{
						mProgressDialog.Dismiss();
					} 
					catch 
					{

					}

					// The adapter receives the same list object that LoadMoreFiles and
					// OnMediaFileUploaded later change in place.
					mAdapter.SetMediaFileDatas(mMediaFiles);

					if (mMediaFiles == null || mMediaFiles.Count == 0)
					{
						mListView.Visibility = ViewStates.Gone;
						mTxtNoMedia.Visibility = ViewStates.Visible;
					}
					else
					{
						mListView.Visibility = ViewStates.Visible;
						mTxtNoMedia.Visibility = ViewStates.Gone;
					}
				});
			});
		}

		// Loads more files when scrolling
		private void LoadMoreFiles()
		{
			// A reload meanwhile replaces mMediaFiles; the page then goes to the list it belongs to.
			var mediaFiles = mMediaFiles;
			// The page requested is mCurrentPage, which OnScroll has already raised. New items are
			// appended to the captured list.
			System.Threading.ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					if (mChannel != null)
					{
						mMediaFileResultByChannel = DataManager.Instance.RequestMediaFileListByChannel(mChannel.Id, -1, mCurrentPage, 20, mSortOrder, MediaListType.All, out mTotalPages);
						// This also replaces mMediaFileResultByChannel, so its Members come from
						// the latest page fetched.
						mediaFiles.AddRange(mMediaFileResultByChannel.Result.MediaFiles);
					}
					else
					{
						// Search results are paged the same way as the first request; a page asked
						// for after a new search or sort goes to the replaced list and is not shown.
						mediaFiles.AddRange(DataManager.Instance.RequestMediaFileListByUser(DataManager.Instance.CurrentLogin.UserId, mSearchString, mCurrentPage, 20, mSortOrder, MediaListType.All, out mTotalPages));
					}
				}
				catch (Exception e)
				{
					// A failed request is logged, and the UI update below still runs and clears
					// the flag.
					Log(e);
				}

				RunOnUiThread(delegate
				{
					// When a reload has replaced the list, ReloadList has already reset the flag
					// and the adapter, so nothing more is done here.
					if (mediaFiles != mMediaFiles)
					{
						return;
					}
					mAdapter.SetMediaFileDatas(mMediaFiles);
					mGettingMoreFiles = false;
				});
			});
		}

		/// <summary>
		/// Switches to the other sort order, shows the matching button image, and reloads from page
		/// 1.
		/// </summary>
		void OnBtnSortListClick(object sender, EventArgs e)
		{
			if (mSortOrder == MediaSortOrder.ByName)
			{
				mSortOrder = MediaSortOrder.ByAddTime;
				mBtnSortList.SetBackgroundResource(Resource.Drawable.newestselected);
			}
			else
			{
				mSortOrder = MediaSortOrder.ByName;
				mBtnSortList.SetBackgroundResource(Resource.Drawable.alphaselected);
			}

			ReloadList();
		}

		void OnListItemClicked(object sender, AdapterView.ItemClickEventArgs e)
		{
			// index 0 is header!
			if (e.Position > 0)
			{
				MediaDetailContainer detailContainer = new MediaDetailContainer();
				detailContainer.mChannelData = mChannel;
				detailContainer.mMediaFiles = mMediaFiles;
				detailContainer.mMediaFilesIndex = e.Position - 1;
				// The detail screen gets the whole list, the index, and the paging and search
				// state, so it can move between files and load further pages itself.
				detailContainer.mData = mMediaFiles[e.Position - 1];
				detailContainer.mSearchString = mSearchString;
				detailContainer.mSortOrder = mSortOrder;
				detailContainer.mTotalPages = mTotalPages;
				detailContainer.mLoadedPages = mCurrentPage;
				detailContainer.mBeltelorCommunity = false;

				Intent intent = new Intent(this, typeof(MediaDetailActivity));
				intent.PutExtra("MediaDetailContainerKey", MediaDetailContainer.SerializeMediaDetailContainer(detailContainer));
				StartActivity(intent);
			}
		}

		#region Scrolling

		/// <summary>
		/// Fires when the last visible row reaches the total row count, which includes the header.
		/// For example, first visible row 15 plus 6 visible rows against 21 rows (header plus 20
		/// files) gives 21 &gt;= 21, so page 2 is requested if mTotalPages is at least 2.
		/// </summary>
		public void OnScroll (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
		{
			bool isLastItem = (firstVisibleItem + visibleItemCount >= totalItemCount);

			if (isLastItem && mMediaFiles != null)
			{
				if (!mGettingMoreFiles)
				{
					// The flag is set before the page check. Once the last page is loaded it stays
					// set, and no further loads are attempted until ReloadList clears it.
					mGettingMoreFiles = true;

					lock (mMediaFiles)
					{
						// With mTotalPages 3, scrolling loads page 2 and then page 3, and then
						// stops.
						if (mCurrentPage < mTotalPages)
						{
							mCurrentPage++;
							LoadMoreFiles();
						}
					}
				}
			}
		}

		/// <summary>
		/// Required by IOnScrollListener; paging depends only on OnScroll.
		/// </summary>
		public void OnScrollStateChanged (AbsListView view, ScrollState scrollState)
		{

		}

		#endregion

		#endregion

		/// <summary>
		/// Dismisses the confirmation dialog held in mDialog and shows progress while the request
		/// runs on the thread pool. Afterwards it closes the activity when the user removed
		/// themself, or reloads the list otherwise.
		/// </summary>
		private void RemoveMembersFromChannel(List<Member> members, bool removingCurrentUser = false)
		{
			string progress = "Fjerner valgte medlemmer fra kanalen";

			if (removingCurrentUser)
			{
				progress = "Fjerner dig fra kanalen";
			}

			mDialog.Dismiss();
			mProgressDialog = ProgressDialog.Show(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), progress);
			mProgressDialog.Show();

			System.Threading.ThreadPool.QueueUserWorkItem(delegate
			{
				DataManager.Instance.RequestRemoveMembersFromChannel(mChannel.Id, members);

				RunOnUiThread(delegate
				{

					try
					{
						mProgressDialog.Dismiss();
					}
					catch
					{ }

					if (removingCurrentUser)
					{
						Finish();
					}
					else
					{
						ReloadList();
					}
				});
			});
		}

		private void OnImportUsers()
		{
			Intent intent = new Intent(this, typeof(ImportToChannelActivity));
			intent.PutExtra("ChannelData", ChannelData.SerializeChannelData(mChannel));
			// Passes false for ClearStackToMediaListKey.
			intent.PutExtra("ClearStackToMediaListKey", false);
			StartActivity(intent);
		}

		#region MediaFileUploaded

		/// <summary>
		/// Handles the upload event on the UI thread. It first shows a general error, if any, and
		/// then finds the entry whose MediaId equals OfflineMediaId. A null Result removes the
		/// entry; an error Result removes it and names its title; a successful Result copies the
		/// server fields into the entry.
		/// </summary>
		private void OnMediaFileUploaded(DataManager.MediaFileUploadedEventArgs args)
		{
			RunOnUiThread(delegate 
			{
				if (args != null && args.Result != null && args.Result.IsError)
				{
					ShowErrorAlertDialog(args.Result.ErrorMessage);
				}
				else if (args != null && args.Result == null && args.OfflineMediaId == -1)
				{
					ShowAlertDialog(MainApplication.TextManager.Get("BelteLor.App.Alerts", "UploadError"), MainApplication.TextManager.Get("BelteLor.App.Dialog", "AlertUploadFailed"));
				}

				if (mMediaFiles != null)
				{
					for(int i = 0; i < mMediaFiles.Count; i++)
					{
						MediaFileData fileData = mMediaFiles[i];

						if (args.OfflineMediaId == mMediaFiles[i].MediaId)
						{
							if (args.Result == null)
							{
								mMediaFiles.RemoveAt(i);
								mAdapter.SetMediaFileDatas(mMediaFiles);
							}
							else if (args.Result.IsError)
							{
								mMediaFiles.RemoveAt(i);
								mAdapter.SetMediaFileDatas(mMediaFiles);
								ShowAlertDialog(MainApplication.TextManager.Get("BelteLor.App.Alerts", "UploadError"), string.Format(MainApplication.TextManager.Get("BelteLor.App.Alerts", "AlertUploadFailed"), fileData.Title));
							}
							else
							{
								// After the server MediaId replaces the offline id, later events
								// carrying the old offline id no longer match this entry.
								mMediaFiles[i].MediaId = args.Result.MediaId;
								mMediaFiles[i].Title = args.Result.Title;
								mMediaFiles[i].AddTime = args.Result.AddTime;
								mMediaFiles[i].DownloadUrl = args.Result.DownloadUrl;
								mMediaFiles[i].ThumbnailUrl = args.Result.ThumbnailUrl;
								mMediaFiles[i].ImageUrl = args.Result.ImageUrl;
								mMediaFiles[i].VideoUrl = args.Result.VideoUrl;

								// Picture
								if (mMediaFiles[i].MediaType == MediaType.Image)
								{
									// Images are marked as still converting on the server and get
									// a notice below; every other type is marked Uploaded at once.
									mMediaFiles[i].MediaState = MediaState.UploadedPendingConvert;
								}
								else
								{
									mMediaFiles[i].MediaState = MediaState.Uploaded;
								}

								mAdapter.SetMediaFileDatas(mMediaFiles);

								if (mMediaFiles[i].MediaType == MediaType.Image)
								{
									ShowAlertDialog("Medie klargøres", MainApplication.TextManager.Get("BelteLor.App.Alerts", "alertUpload"));
								}
							}

							// Only the first matching entry is updated for each event.
							break;
						}
					}
				}
			});
		}

		/// <summary>
		/// Safe to call repeatedly: a second timer is never created while one exists. It runs on the
		/// UI thread only (ReloadList posts it there), so two callers cannot both create one.
		/// </summary>
		private void StartUploadProgressTimer()
		{
			// Ticks every 500 ms on a System.Timers thread, so each tick posts its work to the UI
			// thread. The scan stops at the first uploaded entry and asks the adapter to redraw
			// for each entry still waiting to upload. For example, [pending, pending, uploaded,
			// ...] gives two redraw calls per tick and stops at index 2.
			if (mUploadProgressTimer == null)
			{
				mUploadProgressTimer = new Timer ();
				mUploadProgressTimer.Interval = 500;
				mUploadProgressTimer.AutoReset = true;
				mUploadProgressTimer.Elapsed += delegate 
				{
					RunOnUiThread(delegate
		            {
						if (mMediaFiles != null)
						{
							// uploads are on top
							for(int i = 0; i < mMediaFiles.Count; i++)
							{
								MediaFileData mediaData = mMediaFiles[i];

								if (mediaData.IsUploaded)
								{
									break;
								}

								if (mediaData.MediaState == MediaState.OfflinePendingBelteLorUpload)
								{
									mAdapter.NotifyDataSetChanged();
								}
							}
						}
					});
				};
				mUploadProgressTimer.Start ();
			}
		}

		/// <summary>
		/// Setting the field to null lets the next StartUploadProgressTimer create a fresh timer.
		/// </summary>
		private void StopUploadProgressTimer()
		{
			if (mUploadProgressTimer != null)
			{
				mUploadProgressTimer.Stop();
				mUploadProgressTimer = null;
			}
		}

		#endregion

		#region SearchView related

		/// <summary>
		/// Returns true and does nothing else, so typing alone changes nothing; the list is
		/// filtered only on submit.
		/// </summary>
		public bool OnQueryTextChange(String newText)
		{
			return true;
		}

		/// <summary>
		/// Stores the query and reloads page 1. Only the own-media requests pass mSearchString, and
		/// while it is non-empty no offline files are shown.
		/// </summary>
		public bool OnQueryTextSubmit(String query)
		{
			mSearchString = query;
			ReloadList();
			return true;
		}

		/// <summary>
		/// Clears the filter and reloads. Returning false lets the SearchView run its default close
		/// behaviour, clearing and collapsing the field.
		/// </summary>
		public bool OnClose()
		{
			mSearchString = string.Empty;
			ReloadList();
			return false;
		}

		#endregion
	}
}
