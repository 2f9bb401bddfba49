/*
 * Shows a searchable, sortable list of media files for a channel, fetched in pages from
 * DataManager, and lets the user delete selected files through an action mode. ReloadList starts
 * again at page 1 on a thread pool thread behind a progress dialog, then hands the list to the
 * adapter on the UI thread. OnScroll asks LoadMoreFiles for the next page when the end of the list
 * is reached, and that page is appended to the same list. The sort toggle, a search submit and a
 * search close each change the shared query state (mSortOrder, mSearchString) and then call
 * ReloadList. Tapping a row packs the list and its paging state into a container for
 * MediaDetailActivity.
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
using Android.Graphics.Drawables;

using NorleRio;

using BelteLor.Data;
using BelteLor.Data.Media;
using BelteLor.Data.Channel;

using BelteLor.Containers;
using BelteLor.Adapters;

namespace BelteLor.Activities.Media
{
	[Activity (Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class BelteLorActivity : BaseActivity, ActionMode.ICallback, SearchView.IOnQueryTextListener, SearchView.IOnCloseListener, AbsListView.IOnScrollListener
	{
		/// <summary>
		/// Page size for every list request; with mTotalPages 3, scrolling can fetch up to 60 files
		/// in all.
		/// </summary>
		const int FILES_PER_PAGE = 20;

		ListView mListView;
		View mHeader;
		LinearLayout mBtnSortList;

		MediaSortOrder mSortOrder;

		MediaListAdapter mAdapter;
		List<MediaFileData> mMediaFiles;

		Dialog mDialog;
		ProgressDialog mProgressDialog;
		ChannelData mChannel;
		ActionMode mMode;
		/// <summary>
		/// The last requested page, counting from 1; mTotalPages comes back as an out value from
		/// each list request.
		/// </summary>
		int mCurrentPage;
		int mTotalPages;
		/// <summary>
		/// Keeps OnScroll from starting a second page load while one is queued; once the last page
		/// is reached it stays set until ReloadList clears it.
		/// </summary>
		bool mGettingMoreFiles;
		/// <summary>
		/// Passed as the query to every list request; set by a search submit and cleared when the
		/// search view closes.
		/// </summary>
		string mSearchString;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			mCurrentActivity = CurrentActivity.BelteLorActivity;

			AddContentView (LayoutInflater.Inflate(Resource.Layout.Activity_BelteLor, null));

			// ******
			// Initialize Title
			// ******
			Title = MainApplication.TextManager.Get ("BelteLor.App.BelteLor", "HeadTitle");

			// ******
			// Get Channel Data
			// ******
			mChannel = ChannelData.DeserializeChannelData (Intent.GetStringExtra ("ChannelData"));

			// ******
			// Initialize ListView
			// ******
			mListView = FindViewById<ListView> (Resource.Id.ListView);
			mListView.DrawingCacheEnabled = false;
			mListView.CacheColorHint = Color.Transparent;
			mListView.SetFooterDividersEnabled (false);
			mListView.Divider = null;
			mListView.DividerHeight = 10;

			mHeader = LayoutInflater.Inflate (Resource.Layout.Activity_BelteLor_ListHeader, null);

			mBtnSortList = mHeader.FindViewById<LinearLayout> (Resource.Id.BtnSortList);
			mHeader.FindViewById<TextView> (Resource.Id.BtnSortListTextRight).Text = MainApplication.TextManager.Get ("BelteLor.App.General", "btnAlpha");
			mHeader.FindViewById<TextView> (Resource.Id.BtnSortListTextLeft).Text = MainApplication.TextManager.Get ("BelteLor.App.General", "btnNewest");
			mBtnSortList.Enabled = true;
			// The default order matches the sort button's first state, and OnBtnSortListClick
			// switches between the two orders.
			mSortOrder = MediaSortOrder.ByAddTime;

			// The header takes list position 0, so each data row sits one position after its index
			// in mMediaFiles.
			mListView.AddHeaderView (mHeader);
			mAdapter = new MediaListAdapter (this);
			mListView.Adapter = mAdapter;
			// This activity gets the scroll callbacks that drive paging.
			mListView.SetOnScrollListener (this);

			mSearchString = string.Empty;
		}
		protected override void OnResume ()
		{
			base.OnResume ();
			mCurrentActivity = CurrentActivity.BelteLorActivity;

			// Handlers are attached here and detached in OnPause, so they are never added twice
			// and a paused activity gets no clicks.
			mListView.ItemClick += OnListItemClicked;
			mBtnSortList.Click += OnBtnSortListClick;

			// The list is fetched only while none is held, so coming back from the detail screen
			// keeps the loaded pages and scroll state.
			if (mMediaFiles == null) 
			{
				mCurrentPage = 1;
				ReloadList ();
				mGettingMoreFiles = false;
			}

			SetBottomBar ();
		}
		protected override void OnPause ()
		{
			base.OnPause ();

			mListView.ItemClick -= OnListItemClicked;
			mBtnSortList.Click -= OnBtnSortListClick;
		}

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.BelteLor, menu);

			menu.FindItem (Resource.Id.MenuEdit).SetTitle (MainApplication.TextManager.Get ("BelteLor.App.General", "btnEdit"));
			menu.FindItem (Resource.Id.MenuEdit).SetIcon (Resource.Drawable.icontext_edit_big);

			menu.FindItem (Resource.Id.MenuUpdate).SetTitle (MainApplication.TextManager.Get ("BelteLor.App.MediaListActivity", "PullDownToUpdate"));
			menu.FindItem (Resource.Id.MenuUpdate).SetIcon (Resource.Drawable.icontext_refresh_big);
	
			// The SearchView is built in code with the action bar's themed context and reports
			// submit and close to this activity.
			SearchView searchView = new SearchView (this.ActionBar.ThemedContext);

			searchView.SetQueryHint (MainApplication.TextManager.Get ("BelteLor.App.MediaListActivity", "hintSearchQuery"));
			searchView.SetOnQueryTextListener (this);
			searchView.SetOnCloseListener (this);
			menu.FindItem (Resource.Id.MenuSearch).SetActionView (searchView);
			menu.FindItem (Resource.Id.MenuSearch).SetTitle ("Søg");
	

			return base.OnCreateOptionsMenu (menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) 
			{
			case Resource.Id.MenuEdit:
				// mMode is kept so OnActionItemClicked can finish the mode after an action.
				mMode = StartActionMode (this);
				return true;
			case Resource.Id.MenuUpdate:
				ReloadList ();
				return true;
			}

			return base.OnOptionsItemSelected (item);
		}

		// ******
		// ActionMode Stuff
		// ******
		public bool OnCreateActionMode (ActionMode mode, IMenu menu)
		{
			// Inflate a menu resource providing context menu items
			MenuInflater.Inflate(Resource.Menu.BelteLorActionBar, menu);
			menu.FindItem (Resource.Id.MenuDelete).SetTitle("Slet");
			menu.FindItem (Resource.Id.MenuDelete).SetShowAsAction(ShowAsAction.Always | ShowAsAction.WithText);
			// Shows the adapter's per-row delete controls for as long as the mode lasts;
			// OnDestroyActionMode hides them again.
			mAdapter.HideDeleteButton (false);

			return true;
		}
		public bool OnPrepareActionMode (ActionMode mode, IMenu menu)
		{
			return true;
		}

		public bool OnActionItemClicked (ActionMode mode, IMenuItem item)
		{
			switch (item.ItemId) 
			{
			case Resource.Id.MenuDelete:
				OnDeleteMediaFiles ();
				break;
			}

			// The mode ends after any action item; a delete goes on through the confirmation
			// dialog on its own.
			mMode.Finish();
			return true;
		}
		public void OnDestroyActionMode (ActionMode mode)
		{
			mAdapter.HideDeleteButton (true);
		}

		void OnDeleteMediaFiles ()
		{
			// "No" only dismisses the dialog, while "Yes" leads to OnBtnDeletePositive.
			mDialog = NorleRio.Views.Dialogs.ShowAlertDialog (
				this, 
				MainApplication.TextManager.Get ("BelteLor.App.Dialog", "TitleDeleteMedia"), 
				MainApplication.TextManager.Get ("BelteLor.App.Dialog", "MessageDeleteMedia"), 
				MainApplication.TextManager.Get ("BelteLor.App.General", "btnYes"),
				MainApplication.TextManager.Get ("BelteLor.App.General", "btnNo"),
				OnBtnDeletePositive,
				delegate {
					mDialog.Dismiss ();
				}
			);
			mDialog.Show ();
		}

		void OnBtnDeletePositive (object sender, DialogClickEventArgs args)
		{
			mDialog.Dismiss ();

			mProgressDialog = ProgressDialog.Show (this, MainApplication.TextManager.Get ("BelteLor.App.Dialog", "TitlePleaseWait"), MainApplication.TextManager.Get ("BelteLor.App.Dialog", "MessageDeletingMedia"));
			mProgressDialog.Show ();

			// Deletion runs off the UI thread because each uploaded file needs a server request.
			ThreadPool.QueueUserWorkItem (delegate {
				bool allFilesGotDeleted = true;

				foreach (MediaFileData media in mMediaFiles) 
				{
					if (media.IsSelected) 
					{								
						// A file that was never uploaded has nothing to remove on the server, so
						// only its cached copy is deleted.
						bool requestResponse = true;

						if (media.IsUploaded) 
						{
							// A false response keeps the cached copy and marks the result as
							// partial, and the loop goes on with the remaining files.
							requestResponse = DataManager.Instance.RequestMediaFileRemove (media.MediaId);
						}

						if (requestResponse) 
						{
							DataManager.Instance.DeleteCachedMediaFile (media, true);
						} 
						else 
						{
							allFilesGotDeleted = false;
						}
					}
				}

				RunOnUiThread (delegate {
					
					mProgressDialog.Dismiss ();
					
					if (!allFilesGotDeleted) { 
						ShowAlertDialog (MainApplication.TextManager.Get ("BelteLor.App.General", "AlertError"), 
										 MainApplication.TextManager.Get ("BelteLor.App.Dialog", "MessageCouldNotDeleteAllMedia"));
					}
					
					// The list is reloaded whether or not every delete worked; for example, with 3
					// selected and 1 failing, the error is shown and the 2 deletions drop out of
					// the list.
					ReloadList ();
				});
			});
		}

		// ******
		// List Stuff
		// ******
		void ReloadList ()
		{ 
			// Paging is reset so the request starts at page 1 and a later scroll can load more
			// pages.
			mCurrentPage = 1;
			mGettingMoreFiles = false;
			mProgressDialog = ProgressDialog.Show (this, MainApplication.TextManager.Get ("BelteLor.App.Dialog", "TitlePleaseWait"), MainApplication.TextManager.Get ("BelteLor.App.Dialog", "MessageGettingList"));
			mProgressDialog.Show ();

			ThreadPool.QueueUserWorkItem (delegate {

				// Both the new list and mTotalPages are written on the worker thread.
				mMediaFiles = DataManager.Instance.RequestGlobalMediaFileList (mSearchString, 1, FILES_PER_PAGE, mSortOrder, out mTotalPages);

				RunOnUiThread (delegate {
					mProgressDialog.Dismiss ();
					mAdapter.SetMediaFileDatas (mMediaFiles);
				});
			});
		}

		void LoadMoreFiles ()
		{
			// A reload meanwhile replaces mMediaFiles; the page then goes to the list it belongs to
			// and is not shown.
			var mediaFiles = mMediaFiles;
			ThreadPool.QueueUserWorkItem (delegate {

				// Later pages are appended to the current list, so the adapter receives the whole
				// list each time.
				// A failed request (null) adds nothing.
				mediaFiles.AddRange (DataManager.Instance.RequestGlobalMediaFileList (mSearchString, mCurrentPage, FILES_PER_PAGE, mSortOrder, out mTotalPages) ?? new List<MediaFileData> ());
				
				RunOnUiThread (delegate {
					if (mediaFiles != mMediaFiles) {
						return;
					}
					mAdapter.SetMediaFileDatas (mMediaFiles);
					// The flag is cleared only for the list in use; after a stale page ReloadList
					// has already reset it.
					mGettingMoreFiles = false;
				});
			});
		}

		// ******
		// Button Stuff
		// ******
		void OnBtnSortListClick (object sender, EventArgs e)
		{
			// Each press switches to the other order, sets the background for the chosen half of
			// the button and reloads from page 1.
			if (mSortOrder == MediaSortOrder.ByName) 
			{
				mSortOrder = MediaSortOrder.ByAddTime;
				mBtnSortList.SetBackgroundResource (Resource.Drawable.button_l_d_big);
			} 
			else 
			{
				mSortOrder = MediaSortOrder.ByName;
				mBtnSortList.SetBackgroundResource (Resource.Drawable.button_r_d_big);
			}
			ReloadList ();
		}

		void OnListItemClicked (object sender, AdapterView.ItemClickEventArgs e)
		{
			// The selection offset on the list refers to the headerview count (1)
			if (e.Position > 0) 
			{
				MediaDetailContainer container = new MediaDetailContainer ();
				container.mChannelData = mChannel;
				container.mMediaFiles = mMediaFiles;
				// The header offset is taken off; for example, position 3 opens mMediaFiles[2].
				container.mMediaFilesIndex = e.Position - 1;
				container.mData = mMediaFiles [e.Position - 1];
				container.mSearchString = mSearchString;
				container.mSortOrder = mSortOrder;
				container.mTotalPages = mTotalPages;
				// The loaded and total page counts go along with the query and sort order so the
				// detail screen can keep paging the same list.
				container.mLoadedPages = mCurrentPage;
				container.mBeltelorCommunity = true;
				Intent i = new Intent (this, typeof(MediaDetailActivity));
				i.PutExtra ("MediaDetailContainerKey", MediaDetailContainer.SerializeMediaDetailContainer (container));
				StartActivity (i);
			}
		}

		// ******
		// Scroll Stuff
		// ******
		public void OnScroll (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
		{
			// True once the last visible row reaches the end; for example, first 15 with 6 visible
			// out of 21 rows (header plus 20 files) gives 21 >= 21.
			bool loadMore = (firstVisibleItem + visibleItemCount >= totalItemCount);

			if (loadMore && mMediaFiles != null && !mGettingMoreFiles) 
			{
				// The flag is set before the page check, so when no further page exists it stays
				// set and later scrolls do nothing.
				mGettingMoreFiles = true;

				lock (mMediaFiles) 
				{
					// With mTotalPages 3, loads stop after page 3 has been requested.
					if (mCurrentPage < mTotalPages) 
					{ 
						mCurrentPage++;
						LoadMoreFiles (); 
					}
				}
			}
		}

		public void OnScrollStateChanged (AbsListView view, ScrollState scrollState)
		{
		}

		// ******
		// Search Stuff
		// ******
		public bool OnQueryTextChange (string newText)
		{
			// return false to let actionbar do default processing on string query
			return true;
		}

		public bool OnQueryTextSubmit (string query)
		{
			// A submit replaces the query and reloads from page 1; OnClose clears the query the
			// same way.
			mSearchString = query;
			ReloadList ();
            // return false to let actionbar do default processing on string query
			return true;
		}
		
		public bool OnClose ()
		{
			mSearchString = string.Empty;
			ReloadList ();
			// return false to let actionbar do default processing on string query
			return false;
		} 
	}
}
