using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Java.IO;
using NorleRio.Utils;
using NorleRio.Views;
using BelteLor.Activities;
using BelteLor.Adapters;
using BelteLor.Classes;
using BelteLor.Data;
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Database;
using Android.Provider;
using Android.Net;
using Java.Lang.Reflect;
using Android.Runtime;

namespace BelteLor.Activities
{
	/// <summary>
	/// Shared frame for the app's screens: a side drawer menu, a main content area that subclasses
	/// fill through AddContentView, an optional bottom bar, and helpers for picking and recording
	/// media, dialogs and device details.
	/// </summary>
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class BaseActivity : Activity
	{
		/// <summary>
		/// Both request codes are matched in OnActivityResult, so they must stay distinct.
		/// </summary>
		private const int CAPTURE_VIDEO_REQUEST_CODE = 500;
		private const int PICK_MEDIA_REQUEST_CODE = 1;

		/// <summary>
		/// Subclasses set this before base.OnResume runs, so SetDrawerMenu can mark the current
		/// page and menu clicks that lead to it are ignored.
		/// </summary>
		protected CurrentActivity mCurrentActivity;


		DrawerLayout mDrawerLayout;
		Android.Support.V4.App.ActionBarDrawerToggle mDrawerToggle;
		ListView mDrawerList;
		DrawerListAdapter mAdapter;
		List<MenuItem> mMenuItems;
		FrameLayout mLayoutMainContent;
		ImageView mBtnRecordVideo, mBtnPickMedia;

		protected AlertDialog mAlertDialog;
		private Android.App.Dialog mDialog;

		/// <summary>
		/// Only some of these values have a drawer entry; the rest select no menu icon in
		/// SetDrawerMenu.
		/// </summary>
		protected enum CurrentActivity
		{
			MediaListActivity,
			ChannelListActivity,
			OpenActivity, 
			BelteLorActivity,
			MultiUploadActivity,
			AboutActivity,
			PushNotificationsActivity,
            RecordSoundActivity,
            MovieCutActivity,
			MediaPublishActivity
		}

		public bool IsTablet
		{
			get
			{
				// Only the size bits of ScreenLayout are kept, so large and extra-large screens
				// both count as tablets.
				var layout = Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask;

				return layout >= ScreenLayout.SizeLarge;
			}
		}

		/// <summary>
		/// Forces the framework to believe there is no hardware menu key, so the action overflow
		/// button is drawn. Any reflection failure is swallowed and the default behaviour stays.
		/// </summary>
		protected void MakeActionOverflowMenuShown()
		{
			//devices with hardware menu button (e.g. Samsung Note) don't show action overflow menu
			try
			{
				ViewConfiguration config = ViewConfiguration.Get(this);
				Java.Lang.Reflect.Field menuKeyField = config.Class.GetDeclaredField("sHasPermanentMenuKey");
				if (menuKeyField != null)
				{
					menuKeyField.Accessible = true;
					menuKeyField.SetBoolean(config, false);
				}
			}
			catch
			{

			}

		}

		/// <summary>
		/// Each read creates the BelteLor folder under external storage if it is missing. The setter
		/// discards the value.
		/// </summary>
		public string StoragePath
		{
			get
			{
				File dir = new File(Android.OS.Environment.ExternalStorageDirectory, "BelteLor");
				if (!dir.Exists())
				{
					dir.Mkdirs();
				}
				return dir.Path;
			}
			private set { }
		}

		protected override void OnCreate(Android.OS.Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.Dashboard);

			mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
			mDrawerList = FindViewById<ListView>(Resource.Id.left_drawer);
			mLayoutMainContent = FindViewById<FrameLayout>(Resource.Id.main_content);
			mAdapter = new DrawerListAdapter(this);
			mDrawerList.Adapter = mAdapter;

			ActionBar.SetDisplayHomeAsUpEnabled(true);
			ActionBar.SetHomeButtonEnabled(true);

			mDrawerToggle = new Android.Support.V4.App.ActionBarDrawerToggle(this, mDrawerLayout, Resource.Drawable.ic_drawer, Resource.String.drawer_open, Resource.String.drawer_close);
			mDrawerToggle.SyncState();
			mDrawerLayout.SetDrawerListener(mDrawerToggle);

			// With no stored login this shows the logout dialog, but OnCreate still goes on to
			// build the menu.
			if (DataManager.Instance.CurrentLogin == null)
			{
				RestartApp();
			}



			// Item order must match the position cases in OnMenuItemClicked and the indexes used
			// in SetDrawerMenu; adding or reordering items means updating both.
			mMenuItems = new List<MenuItem>();
			mMenuItems.Add(new MenuItem(Resource.Drawable.mymedia_dark, MainApplication.TextManager.Get("BelteLor.App.Menu", "MyMedia")));
			mMenuItems.Add(new MenuItem(Resource.Drawable.mychannels_dark, MainApplication.TextManager.Get("BelteLor.App.Menu", "MyChannels")));
			mMenuItems.Add(new MenuItem(Resource.Drawable.toolbox_dark, MainApplication.TextManager.Get("BelteLor.App.Menu", "ToolBox")));

			mMenuItems.Add(new MenuItem(Resource.Drawable.beltelor_dark, MainApplication.TextManager.Get("BelteLor.App.Menu", "BelteLor")));
			mMenuItems.Add(new MenuItem(Resource.Drawable.small_videoopload_dark, MainApplication.TextManager.Get("BelteLor.App.Menu", "btnRecordVideo")));
			mMenuItems.Add(new MenuItem(Resource.Drawable.small_pick_video_dark, MainApplication.TextManager.Get("BelteLor.App.Menu", "btnPickVideo")));

			mMenuItems.Add(new MenuItem(Resource.Drawable.multiupload_dark, MainApplication.TextManager.Get("BelteLor.App.Menu", "MultiUpload")));
			mMenuItems.Add(new MenuItem(Resource.Drawable.about_dark, MainApplication.TextManager.Get("BelteLor.App.Menu", "AboutApp")));
			mMenuItems.Add(new MenuItem(Resource.Drawable.notifications_dark, MainApplication.TextManager.Get("BelteLor.App.Menu", "Logout")));


		}

		protected override void OnResume()
		{
			base.OnResume();
			// Paired with the removal in OnPause, so the handler is attached only once per resume.
			mDrawerList.ItemClick += OnMenuItemClicked;
			SetDrawerMenu();
		}

		protected override void OnPause()
		{
			base.OnPause();
			mDrawerList.ItemClick -= OnMenuItemClicked;
			if (mBtnRecordVideo != null)
			{
				mBtnRecordVideo.Click -= OnBtnRecordVideoClick;
			}
			if (mBtnPickMedia != null)
			{
				mBtnPickMedia.Click -= OnBtnPickMediaClick;
			}


		}

		/// <summary>
		/// Unknown request codes fall through with no action.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			if (requestCode == PICK_MEDIA_REQUEST_CODE)
			{
				if (resultCode == Android.App.Result.Ok && data != null)
				{
					// A picked item that resolves to no file path still starts
					// MediaPublishActivity, with an empty string under "MediaUrlKey".
					if(!string.IsNullOrEmpty(data.DataString))
					{
						string selectedImagePath = GetRealPathFromUri(Android.Net.Uri.Parse(data.DataString));
						Intent intent = new Intent(this, typeof(BelteLor.Activities.Media.MediaPublishActivity));
						intent.PutExtra("MediaUrlKey", selectedImagePath);
						StartActivity(intent);
					}
				}
			}
			else if (requestCode == CAPTURE_VIDEO_REQUEST_CODE)
			{
				// A recorded video is not passed on here; the user only sees a confirmation.
				if (resultCode == Android.App.Result.Ok)
				{
					ShowAlertDialog(MainApplication.TextManager.Get("BelteLor.App.General", "AlertInfo"), MainApplication.TextManager.Get("BelteLor.App.Video", "VideoRecorded"));
				}
			}

		}


		public override bool OnOptionsItemSelected(IMenuItem item)
		{		
			if (item.ItemId == Android.Resource.Id.Home)
			{
				OpenCloseDrawer();
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// The hardware menu key toggles the drawer instead of opening an options menu.
		/// </summary>
		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Menu)
			{
				OpenCloseDrawer();
				return true;
			}
			return base.OnKeyDown(keyCode, e);
		}

		private void OpenCloseDrawer()
		{
			if (mDrawerLayout.IsDrawerOpen(mDrawerList))
			{
				mDrawerLayout.CloseDrawer(mDrawerList);
			}
			else
			{
				mDrawerLayout.OpenDrawer(mDrawerList);
			}
		}

		/// <summary>
		/// Swaps in the "selected" icon for the current page. The icon stays changed on the shared
		/// item object, so repeated resumes set the same value.
		/// </summary>
		private void SetDrawerMenu()
		{

			switch (mCurrentActivity)
			{
				case CurrentActivity.MediaListActivity:
					mMenuItems[0].MenuIcon = Resource.Drawable.mymedia_selected;
					mAdapter.SetMenuItems(mMenuItems);
					break;
				case CurrentActivity.ChannelListActivity:
					mMenuItems[1].MenuIcon = Resource.Drawable.mychannels_selected;
					mAdapter.SetMenuItems(mMenuItems);
					break;
				case CurrentActivity.OpenActivity:
					mMenuItems[2].MenuIcon = Resource.Drawable.toolbox_selected;
					mAdapter.SetMenuItems(mMenuItems);
					break;
				case CurrentActivity.BelteLorActivity:
					mMenuItems[3].MenuIcon = Resource.Drawable.beltelor_selected;
					mAdapter.SetMenuItems(mMenuItems);
					break;
				// These screens have no drawer entry, so the list is shown with no item marked.
				case CurrentActivity.MediaPublishActivity:
					mAdapter.SetMenuItems(mMenuItems);
					break;
				case CurrentActivity.MultiUploadActivity:
					mMenuItems[6].MenuIcon = Resource.Drawable.multiupload_selected;
					mAdapter.SetMenuItems(mMenuItems);
					break;
				case CurrentActivity.AboutActivity:
					mMenuItems[7].MenuIcon = Resource.Drawable.about_selected;
					mAdapter.SetMenuItems(mMenuItems);
					break;
				case CurrentActivity.PushNotificationsActivity:
					mMenuItems[8].MenuIcon = Resource.Drawable.notifications_selected;
					mAdapter.SetMenuItems(mMenuItems);
					break;
				case CurrentActivity.RecordSoundActivity:					
					mAdapter.SetMenuItems(mMenuItems);
					break;
                case CurrentActivity.MovieCutActivity:
                    mAdapter.SetMenuItems(mMenuItems);
                    break;
				default:
					break;
			}
		}

		/// <summary>
		/// Subclasses whose layout holds the bottom-bar buttons call this in OnResume; either
		/// button may be missing from the layout, hence the null checks.
		/// </summary>
		protected void SetBottomBar()
		{
			mBtnRecordVideo = FindViewById<ImageView>(Resource.Id.btnRecordVideo);

			mBtnPickMedia = FindViewById<ImageView>(Resource.Id.btnPickMedia);

			if (mBtnRecordVideo != null)
			{
				mBtnRecordVideo.Click += OnBtnRecordVideoClick;
			}
			if(mBtnPickMedia != null)
			{
				mBtnPickMedia.Click += OnBtnPickMediaClick;
			}
		}

		protected void RemoveBottomBar()
		{
			// Assumes the layout contains layoutMenu; if it is missing, the lookup returns null.
			RelativeLayout layoutMenu = FindViewById<RelativeLayout>(Resource.Id.layoutMenu);
			layoutMenu.Visibility = ViewStates.Gone;
		}

		void OnMenuItemClicked(object sender, AdapterView.ItemClickEventArgs e)
		{
			Intent intent = new Intent();
			// Positions follow the order mMenuItems was filled in OnCreate.
			switch (e.Position)
			{
				case 0: //Mymedia
					if (mCurrentActivity != CurrentActivity.MediaListActivity)
					{
						intent.SetClass(this, typeof(BelteLor.Activities.Media.MediaListActivity));
						// ClearTop with NewTask brings an existing instance to the top instead of
						// stacking copies.
						intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
						StartActivity(intent);
					}

					break;
				case 1: //Mychannels
					if (mCurrentActivity != CurrentActivity.ChannelListActivity)
					{
						intent.SetClass(this, typeof(BelteLor.Activities.Channel.ChannelListActivity));
						intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
						StartActivity(intent);
					}
					break;
				case 2: //toolbox
					if (mCurrentActivity != CurrentActivity.OpenActivity)
					{
						intent.SetClass(this, typeof(OpenActivity));
						intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
						StartActivity(intent);
					}
					break;
				case 3: //beltelor
					if (mCurrentActivity != CurrentActivity.BelteLorActivity)
					{
						intent.SetClass(this, typeof(BelteLor.Activities.Media.BelteLorActivity));
						intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
						StartActivity(intent);
					}
					break;
				case 4: // Record video
					// Called with null sender and args; the handlers do not read them.
					OnBtnRecordVideoClick(null, null);
					break;
				// The popup is anchored to mBtnPickMedia, which is set only after SetBottomBar has
				// run.
				case 5: // Pick media
					OnBtnPickMediaClick(null, null);
					break;
				case 6: //Multiupload
					if (mCurrentActivity != CurrentActivity.MultiUploadActivity)
					{
						intent.SetClass(this, typeof(BelteLor.Activities.MultiUpload.MultiUploadPickerActivity));
						intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
						StartActivity(intent);
					}
					break;
				case 7: //about
					if (mCurrentActivity != CurrentActivity.AboutActivity)
					{
						intent.SetClass(this, typeof(AboutActivity));
						intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
						StartActivity(intent);
					}
					break;
				// Position 8 is labelled Logout and opens the logout confirmation.
				case 8: //Logout
					RestartApp();
					break;
				default:
					break;
			}
		}

		protected void ShowSoundOptions()
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(this);
			ArrayAdapter<string> arrAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, new string[] { MainApplication.TextManager.Get("BelteLor.App.Menu", "btnPickSound"), MainApplication.TextManager.Get("BelteLor.App.Menu", "btnRecordSound") });
			builder.SetAdapter(arrAdapter, ShowSoundOptionsClick);
			mAlertDialog = builder.Create();
			mAlertDialog.Show();
		}

		/// <summary>
		/// Indexes 0 and 1 follow the order of the strings added to the adapter in
		/// ShowSoundOptions.
		/// </summary>
		private void ShowSoundOptionsClick(object sender, DialogClickEventArgs e)
		{
			Intent intent = new Intent();
			switch (e.Which)
			{
				case 0:
					intent.SetClass(this, typeof(Record.SoundMediaLibraryActivity));
					break;
				case 1:
					intent.SetClass(this, typeof(Record.RecordSoundActivity));
					break;
				default:
					break;
			}

			intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
			StartActivity(intent);

			mAlertDialog.Dismiss();
		}

		private void OnBtnRecordVideoClick(object sender, EventArgs e)
		{
			// The capture intent starts only when the user presses OK on the tips dialog.
			mAlertDialog = NorleRio.Views.Dialogs.ShowAlertDialog(this, "Tips ved videooptagelse", MainApplication.TextManager.Get("BelteLor.App.Video", "VideoRecordMessage"), MainApplication.TextManager.Get("BelteLor.App.General","btnOK"), (a, d) =>
				{
					Intent intent = new Intent(MediaStore.ActionVideoCapture);
					StartActivityForResult(intent, CAPTURE_VIDEO_REQUEST_CODE);
				});
			mAlertDialog.SetCancelable(true);
			mAlertDialog.Show();
		}

		private void OnBtnPickMediaClick(object sender, EventArgs e)
		{
			PopupMenu menu = new PopupMenu(this, mBtnPickMedia);
			menu.Inflate(Resource.Menu.PickMediaMenu);
			// Both choices share PICK_MEDIA_REQUEST_CODE, so OnActivityResult handles images and
			// videos the same way.
			menu.MenuItemClick += (sender, e) =>
			{
				Intent intent = new Intent(Intent.ActionPick);
				switch (e.Item.ItemId)
				{
					case Resource.Id.pickImage:
						intent.SetType("image/*");
						StartActivityForResult(Intent.CreateChooser
							(intent, MainApplication.TextManager.Get("BelteLor.App.Menu", "TitleChooseImage")), PICK_MEDIA_REQUEST_CODE);
						break;
					case Resource.Id.pickVideo:
						intent.SetType("video/*");
						StartActivityForResult(Intent.CreateChooser
							(intent, MainApplication.TextManager.Get("BelteLor.App.Menu", "TitleChooseImage")), PICK_MEDIA_REQUEST_CODE);
						break;
					default:
						break;
				}
			};
			menu.Show();
		}

		private void OnBtnResourceChannels()
		{

		}

		protected void AddContentView(View view)
		{
			mLayoutMainContent.AddView(view);
		}

		/// <summary>
		/// On confirmation, clears the saved auto-login username and password and relaunches the
		/// app's launch intent. Declining only closes the dialog.
		/// </summary>
		private void RestartApp()
		{
			mDialog = NorleRio.Views.Dialogs.ShowAlertDialog(this, MainApplication.TextManager.Get("BelteLor.App.Menu", "Logout"), MainApplication.TextManager.Get("BelteLor.App.Welcome", "LogOutAreYouSure"), MainApplication.TextManager.Get("BelteLor.App.General", "btnYes"), MainApplication.TextManager.Get("BelteLor.App.General", "btnNo"), (a, d) =>
				{
					SharedPreferencesManager.SetGlobalPrefsString(this, "GlobalPreferenceFile", "KeyAutoLoginUsername", string.Empty);
					SharedPreferencesManager.SetGlobalPrefsString(this, "KeyAutoLoginPassword", "KeyAutoLoginPassword", string.Empty);

					Intent intent = BaseContext.PackageManager.GetLaunchIntentForPackage(BaseContext.PackageName);
					intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
					StartActivity(intent);
               
				},(a, d) =>
				{
					mDialog.Dismiss();
				});

			mDialog.Show();
		}

		/// <summary>
		/// Looks up the file-system path for a content URI through the Data column. Any failure,
		/// such as a null cursor or a missing column, is caught and returns an empty string.
		/// </summary>
		protected string GetRealPathFromUri(Android.Net.Uri contentUri)
		{
			try
			{
				string[] proj = { MediaStore.Images.Media.InterfaceConsts.Data };
				ICursor cursor = this.ContentResolver.Query(contentUri, proj, null, null, null);
				int column_index = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
				// Only the first row is read; the query is expected to match a single item.
				cursor.MoveToFirst();
				return cursor.GetString(column_index);
			}
			catch (Exception ex)
			{
				Log(ex);
				return string.Empty;
			}
		}

		protected void ShowShortToast(string message)
		{
			Toast.MakeText(this, message, ToastLength.Short).Show();
		}

		protected void ShowErrorAlertDialog(string message)
		{
			ShowAlertDialog(MainApplication.TextManager.Get("BelteLor.App.General", "AlertError"), message);
		}

		protected void ShowInfoAlertDialog(string message)
		{
			ShowAlertDialog(MainApplication.TextManager.Get("BelteLor.App.General", "AlertInfo"), message);
		}

		protected void ShowAlertDialog(string title, string message)
		{
			AlertDialog.Builder alert = new AlertDialog.Builder(this);			
			alert.SetNeutralButton(MainApplication.TextManager.Get("BelteLor.App.General", "btnOK"), (a, d) =>
			{
				alert.Dispose();
			});
			alert.SetMessage(message);
			if (!string.IsNullOrEmpty(title))
			{
				alert.SetTitle(title);
			}
			alert.Show();
		}

		protected void OpenUrl(string url)
		{
			Intent intent = new Intent(Intent.ActionView);
			intent.SetData(Android.Net.Uri.Parse(url));
			this.StartActivity(intent);
		}

		protected void Log(Exception ex)
		{
		}

		protected void Log(string message)
		{
			Android.Util.Log.Debug("BelteLor", message);
		}

		/// <summary>
		/// Example: manufacturer "samsung", model "SM-G900F" gives "Samsung SM-G900F"; a model that
		/// already starts with the manufacturer is returned alone, with its first letter
		/// capitalised.
		/// </summary>
		protected string GetDeviceName()
		{
			string manufacturer = Android.OS.Build.Manufacturer;
			string model = Android.OS.Build.Model;
			if (model.StartsWith(manufacturer))
			{
				return Capitalize(model);
			}
			return Capitalize(manufacturer) + " " + model;
		}

		protected string GetDeviceManufacturer()
		{
			string manufacturer = Android.OS.Build.Manufacturer;
			return Capitalize(manufacturer);
		}

		protected string GetAndroidVersion()
		{
			return Android.OS.Build.VERSION.Release;
		}

		/// <summary>
		/// Null or empty input gives an empty string; otherwise only the first character is
		/// upper-cased, so "lge" becomes "Lge".
		/// </summary>
		private string Capitalize(string s)
		{
			if (s == null || s.Length == 0)
			{
				return string.Empty;
			}
			char first = s[0];
			if (char.IsUpper(first))
			{
				return s;
			}
			else
			{
				return char.ToUpper(first) + s.Substring(1);
			}
		}

	}
}
