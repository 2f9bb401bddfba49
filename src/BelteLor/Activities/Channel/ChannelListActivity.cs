/*
 * Shows the signed-in user's channels in one of two modes. The mode depends on whether the
 * starting intent carries a serialized MediaFileData. Without it, the list is a browsable "my
 * channels" screen with a sort header, create/edit/download menu items and a delete action mode.
 * With it, the list is a picker that toggles channel ids in mCheckedIds and hands the edited
 * MediaFileData back as the activity result. Every load goes through ReloadList, which fetches
 * from DataManager on a thread-pool thread and then updates the adapter and the empty-state view
 * on the UI thread; handlers are attached in OnResume and detached in OnPause.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using NorleRio.Views;
using BelteLor.Activities.Media;

using BelteLor;
using BelteLor.Adapters;
using BelteLor.Data;
using BelteLor.Data.Channel;
using BelteLor.Data.Media;
using BelteLor.Activities.Pick;

namespace BelteLor.Activities.Channel
{
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class ChannelListActivity : BaseActivity, ActionMode.ICallback
	{
		private TextView mTxtNoMedia;
		private ListView mListView;
		private View mHeader;
		private LinearLayout mBtnSortList;
		/// <summary>
		/// False sorts by add time (the "newest" button) and true sorts by name; OnBtnSortListClick
		/// flips it and ReloadList reads it on the worker thread.
		/// </summary>
		private bool mSortByName;
		private ChannelListAdapter mAdapter;

		/// <summary>
		/// Last list fetched by ReloadList, and null until the first load completes. In pick mode
		/// its indices match adapter rows; in browse mode each index is one less than the row
		/// position because of the header.
		/// </summary>
		private List<ChannelData> mListChannels;
		private Dialog mDialog;
		private ProgressDialog mProgressDialog;

		/// <summary>
		/// Non-null selects pick mode, and this object is what SetReturnIntent serializes back to
		/// the caller.
		/// </summary>
		private MediaFileData mMediaFileData;
		/// <summary>
		/// Channel ids ticked in pick mode, seeded from MediaFileData.ChannelIds and handed to the
		/// adapter on each load; it is a set, so repeated ids collapse to one.
		/// </summary>
		private HashSet<int> mCheckedIds { get; set; }

		/// <summary>
		/// Stored when the edit menu item starts the action mode, so OnActionItemClicked can finish
		/// it.
		/// </summary>
		private ActionMode mMode;

		// ******************************************************************************************************
		// Methods
		// ******************************************************************************************************

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// Whatever DeserializeMediaFileData returns fixes the mode for the whole life of the
			// activity; null means browse mode.
			mMediaFileData = MediaFileData.DeserializeMediaFileData(Intent.GetStringExtra("MediaFileData"));
			mCurrentActivity = CurrentActivity.ChannelListActivity;

			if (mMediaFileData == null) {
				// Browse mode adds the layout to the existing content, while pick mode replaces
				// the whole content view.
				AddContentView(LayoutInflater.Inflate(Resource.Layout.channellist, null));
				Title = MainApplication.TextManager.Get("BelteLor.App.MyChannels", "HeadTitle");
			} else {
				SetContentView(Resource.Layout.channellist);
				Title = MainApplication.TextManager.Get("BelteLor.App.ChooseChannels", "HeadTitle");
			}
			MakeActionOverflowMenuShown();

			this.mTxtNoMedia = FindViewById<TextView>(Resource.Id.txtNoMedia);
			this.mTxtNoMedia.Text = MainApplication.TextManager.Get("BelteLor.App.General", "NoMediaShown");
			this.mListView = FindViewById<ListView>(Resource.Id.listVideos);
			this.mListView.DrawingCacheEnabled = false;
			this.mListView.CacheColorHint = Color.Transparent;
			this.mListView.SetFooterDividersEnabled(false);
			this.mListView.Divider = null;
			this.mListView.DividerHeight = 10;
			this.mHeader = LayoutInflater.Inflate(Resource.Layout.channellistheader, null);
			this.mBtnSortList = mHeader.FindViewById<LinearLayout>(Resource.Id.btnSortList);

			this.mHeader.FindViewById<TextView>(Resource.Id.btnText).Text = MainApplication.TextManager.Get("BelteLor.App.General", "btnAlpha");
			this.mHeader.FindViewById<TextView>(Resource.Id.btnText2).Text = MainApplication.TextManager.Get("BelteLor.App.General", "btnNewest");

			this.mBtnSortList.Enabled = true;
			// Starts in add-time order, so the first tap on the sort button switches to name
			// order.
			this.mSortByName = false;

			// Only browse mode gets the header row, which shifts every channel row down by one
			// position; OnListItemClicked relies on this offset.
			if (mMediaFileData == null) {
				this.mListView.AddHeaderView(mHeader);
			}
			this.mAdapter = new ChannelListAdapter(this);
			this.mListView.Adapter = mAdapter;

			this.mCheckedIds = new HashSet<int>();
			if (mMediaFileData != null) {
				
				// Pick mode hides home/up, so the user leaves through cancel, save or Back, and
				// each of these calls SetReturnIntent.
				ActionBar.SetDisplayShowHomeEnabled(false);
				ActionBar.SetHomeButtonEnabled(false);
				ActionBar.SetDisplayHomeAsUpEnabled(false);

				// Pre-ticks the channels the media file already belongs to.
				if (mMediaFileData.ChannelIds != null) {
					foreach (int channelId in mMediaFileData.ChannelIds) {
						this.mCheckedIds.Add(channelId);
					}
				}
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			this.mCurrentActivity = CurrentActivity.ChannelListActivity;

			// Handlers are added here and removed in OnPause, so repeated resumes don't stack
			// duplicate subscriptions.
			this.mListView.ItemClick += this.OnListItemClicked;
			this.mBtnSortList.Click += this.OnBtnSortListClick;
			// The list is fetched again each time the activity returns to the foreground.
			this.ReloadList();

			if (mMediaFileData == null) {
				SetBottomBar();
			} else {
				this.RemoveBottomBar();
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
			this.mListView.ItemClick -= this.OnListItemClicked;
			this.mBtnSortList.Click -= this.OnBtnSortListClick;
		}

		public override void OnBackPressed()
		{
			// In pick mode, Back returns Result.Ok with the MediaFileData as received, because
			// only the save item copies the selection into it.
			this.SetReturnIntent();
			base.OnBackPressed();
		}

		// MENU!
		// ******************************************************************************************************

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			if (mMediaFileData != null) {
				MenuInflater.Inflate(Resource.Menu.actionbarselectchannel, menu);
				menu.FindItem(Resource.Id.menu_cancelselectchannels).SetIcon(Resource.Drawable.ActionBar_BtnBack);
				menu.FindItem(Resource.Id.menu_cancelselectchannels).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnCancel"));
				menu.FindItem(Resource.Id.menu_saveselectchannels).SetIcon(Resource.Drawable.ActionBar_BtnOk);
				menu.FindItem(Resource.Id.menu_saveselectchannels).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnSave"));
			} else {
				MenuInflater.Inflate(Resource.Menu.actionbarmychannels, menu);
				menu.FindItem(Resource.Id.menu_createchannel).SetIcon(Resource.Drawable.ActionBar_MenuIcon_AddCourse);
				menu.FindItem(Resource.Id.menu_createchannel).SetTitle(MainApplication.TextManager.Get("BelteLor.App.CreateChannel", "HeadTitle"));
				menu.FindItem(Resource.Id.menu_editchannels).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnEdit"));
				menu.FindItem(Resource.Id.menu_editchannels).SetIcon(Resource.Drawable.ActionBar_MenuIcon_Edit);
				menu.FindItem(Resource.Id.menu_downloadmedia).SetTitle("Download media");
			}
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (mMediaFileData != null) {
				switch (item.ItemId) {
					case Resource.Id.menu_cancelselectchannels:
						this.SetReturnIntent();
						this.Finish();
						return true;
					case Resource.Id.menu_saveselectchannels:
						// Save replaces whatever ids the media file had with a fresh array built
						// from the set, so the array order is the set's unspecified order. For
						// example, the set {4, 9} gives a two-element array holding 4 and 9.
						this.mMediaFileData.ChannelIds = new int[this.mCheckedIds.Count];
						this.mCheckedIds.CopyTo(this.mMediaFileData.ChannelIds);
						this.SetReturnIntent();
						this.Finish();
						return true;
					default:
						return base.OnOptionsItemSelected(item);
				}
			} else {
				switch (item.ItemId) {
					case Resource.Id.menu_editchannels:
						// Starting the action mode calls OnCreateActionMode, which reveals the
						// per-row delete buttons.
						this.mMode = StartActionMode(this);
						return true;	
					case Resource.Id.menu_createchannel:
						var intent = new Intent(this, typeof(PickChannelTypeActivity));
						StartActivity(intent);
						return true;
					case Resource.Id.menu_downloadmedia:
						OnBtnDownloadMedia();
						return true;
					default:
						return base.OnOptionsItemSelected(item);
				}
			}
		}

		// ACTION MODE
		// ******************************************************************************************************

		public bool OnCreateActionMode(ActionMode mode, IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.channellistdeletechannelmenu, menu);
			menu.FindItem(Resource.Id.menu_deletechannels).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnDelete"));
			menu.FindItem(Resource.Id.menu_deletechannels).SetShowAsAction(ShowAsAction.Always | ShowAsAction.WithText);

			// Passing false shows the delete buttons; OnDestroyActionMode passes true to hide them
			// again.
			mAdapter.HideDeleteButton(false);

			return true;
		}

		public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
		{
			return true;
		}

		public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
		{
			switch (item.ItemId) {
				case Resource.Id.menu_deletechannels:
					OnDeleteChannels();
					break;
			}
			// The mode is finished after any action item, which in turn runs OnDestroyActionMode.
			this.mMode.Finish();
			return true;
		}

		public void OnDestroyActionMode(ActionMode mode)
		{
			mAdapter.HideDeleteButton(true);
		}

		// EVENT LISTENER
		// ******************************************************************************************************

		private void OnDeleteChannels()
		{
			// The confirmation opens only when at least one row has IsSelected set; otherwise the
			// delete tap does nothing.
			bool atLeastOneSelected = false;
			// mListChannels is null until the list has loaded; nothing is marked then.
			foreach (ChannelData data in this.mListChannels ?? new List<ChannelData>()) {
				if (data.IsSelected) {
					atLeastOneSelected = true;
					break;
				}
			}
			if (atLeastOneSelected) {
				// Confirming runs OnBtnDeletePositive; the other button only dismisses the dialog.
				mDialog = Dialogs.ShowAlertDialog(this, "Slet kanaler", "Er du sikker på at du vil slette de valgte kanaler?", 
				                                          MainApplication.TextManager.Get("BelteLor.App.General", "btnYes"), 
				                                          MainApplication.TextManager.Get("BelteLor.App.General", "btnNo"),
				                                          OnBtnDeletePositive,
				                                          delegate(object obj, DialogClickEventArgs args) {
					mDialog.Dismiss();
				});
				mDialog.Show();
			}
		}

		private void OnBtnDeletePositive(object sender, DialogClickEventArgs args)
		{
			this.mDialog.Dismiss();
			mProgressDialog = ProgressDialog.Show(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), "Sletter kanaler");
			mProgressDialog.Show();

			// Deletes selected channels one request at a time on a pool thread, and a failed
			// request does not stop the remaining ones.
			ThreadPool.QueueUserWorkItem(delegate(object state) {
				// Stays true only if every RequestDeleteChannel call succeeds. A single failure
				// shows the error alert, but the list is reloaded either way, so channels that
				// were deleted disappear.
				bool allChannelsDeleted = true;
				foreach (ChannelData data in this.mListChannels) {
					if (data.IsSelected) {
						if (!DataManager.Instance.RequestDeleteChannel(data.Id)) {
							allChannelsDeleted = false;
						}
					}
				}
				this.RunOnUiThread(() => {
					this.mProgressDialog.Dismiss();
					if (!allChannelsDeleted) {
						ShowAlertDialog(MainApplication.TextManager.Get("BelteLor.App.General", "AlertError"), "Kunne ikke slette alle kanaler. Prøv igen senere.");
					}
					this.ReloadList();
				});
			});
		}

		private void OnBtnDownloadMedia()
		{
			var intent = new Intent(this, typeof(PickMediaActivity));
			intent.PutExtra("PickActivityKey", (int)Pick.Pick.PickDownloadMedia);
			StartActivity(intent);
		}

		private void SetReturnIntent()
		{
			// Only pick mode sets a result; browse mode returns nothing.
			if (this.mMediaFileData != null) {
				Intent intent = new Intent();
				intent.PutExtra("MediaFileData", MediaFileData.SerializeMediaFileData(this.mMediaFileData));
				this.SetResult(Result.Ok, intent);
			}
		}

		private void ReloadList()
		{
			this.mProgressDialog = ProgressDialog.Show(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), MainApplication.TextManager.Get("BelteLor.App.Dialog", "MessageGettingList"));
			this.mProgressDialog.Show();

			// The request runs off the UI thread, and afterwards the list is read from
			// CurrentLogin.ChannelList rather than from the call itself.
			ThreadPool.QueueUserWorkItem(delegate(object state) {
				if (this.mSortByName) {
					DataManager.Instance.RequestChannelList(MediaSortOrder.ByName, false);
				} else {
					DataManager.Instance.RequestChannelList(MediaSortOrder.ByAddTime, false);
				}

				// Written here on the pool thread and read by the click and delete handlers on the
				// UI thread.
				this.mListChannels = DataManager.Instance.CurrentLogin.ChannelList;
				this.RunOnUiThread(delegate {
					try {
						// Errors from dismissing are swallowed so the list is still updated.
						this.mProgressDialog.Dismiss();
					} catch {
					}
					if (this.mMediaFileData != null) {
						this.mAdapter.SetChannelDatas(this.mListChannels, mCheckedIds, false);
					} else {
						this.mAdapter.SetChannelDatas(this.mListChannels, mCheckedIds, true);
					}

					// A null or empty list swaps the list view for the "no media" text.
					if (this.mListChannels == null || this.mListChannels.Count == 0) {
						this.mListView.Visibility = ViewStates.Gone;
						this.mTxtNoMedia.Visibility = ViewStates.Visible;
					} else {
						this.mListView.Visibility = ViewStates.Visible;
						this.mTxtNoMedia.Visibility = ViewStates.Gone;
					}
				});
			});
		}

		private void OnBtnSortListClick(object sender, EventArgs e)
		{
			// Flips the order, moves the selected-state background between the left and right
			// halves of the header, then refetches. For example, starting from false, a tap sets
			// true, applies the right-selected background and reloads by name.
			if (this.mSortByName) {
				this.mSortByName = false;
				this.mBtnSortList.SetBackgroundResource(Resource.Drawable.Button_Left_SelectedState);
			} else {
				this.mSortByName = true;
				this.mBtnSortList.SetBackgroundResource(Resource.Drawable.Button_Right_SelectedState);
			}
			this.ReloadList();
		}

		private void OnListItemClicked(object sender, AdapterView.ItemClickEventArgs e)
		{
			if (this.mMediaFileData == null) {
				// Position 0 is the header in browse mode, so tapping position 3 opens
				// mListChannels[2], and taps on the header are ignored.
				if (e.Position > 0) {
					var intent = new Intent(this, typeof(MediaListActivity));
					intent.PutExtra("ChannelData", ChannelData.SerializeChannelData(mListChannels[e.Position - 1]));
					StartActivity(intent);
				}	
			} else {
				// Pick mode has no header, so the position indexes mListChannels directly. Only
				// on-screen rows are handled, because the row view is looked up among the list's
				// visible children.
				if (e.Position >= this.mListView.FirstVisiblePosition && e.Position <= this.mListView.LastVisiblePosition) {
					var channel = this.mListChannels[e.Position];
					// The child index is relative to the first visible row: with first visible 5
					// and tapped 7, the child index is 2.
					var view = (ViewGroup)this.mListView.GetChildAt(e.Position - this.mListView.FirstVisiblePosition);

					if (view != null) {
						var toggle = view.FindViewById<ToggleButton>(Resource.Id.btnSelected);
						// The tick indicator's background and its 26×26 top-right placement are
						// applied on every tap, before its visibility is toggled.
						toggle.SetBackgroundResource(Resource.Drawable.CircleCheckBox);
						RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(26, 26);
						lp.AddRule(LayoutRules.AlignParentRight);
						lp.AddRule(LayoutRules.AlignParentTop);
						lp.SetMargins(0, 10, 10, 0);
						toggle.LayoutParameters = lp;

						if (toggle != null) {
							// A tap toggles the id's membership in mCheckedIds, and the indicator
							// is visible exactly when the id is in the set.
							if (this.mCheckedIds.Contains(channel.Id)) {
								this.mCheckedIds.Remove(channel.Id);
								toggle.Visibility = ViewStates.Gone;
							} else {
								this.mCheckedIds.Add(channel.Id);
								toggle.Visibility = ViewStates.Visible;
							}
						}
					}
				}
			}
		}
	}
}
