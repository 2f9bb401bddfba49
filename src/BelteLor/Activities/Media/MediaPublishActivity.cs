using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BelteLor.Activities.Record;
using BelteLor.Adapters;
using BelteLor.Data;
using BelteLor.Data.Channel;
using BelteLor.Data.Media;

namespace BelteLor.Activities.Media
{
	/// <summary>
	/// Publishes new files (one path or several under "MediaUrlKey") through the upload queue, or edits an
	/// uploaded item ("MediaFileData" with "MediaEditMode"), which is handed back to the caller to send.
	/// </summary>
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MediaPublishActivity : BaseActivity
	{
		static readonly string[] LicenseNames = { "Ingen licens", "CC BY", "CC BY-NC", "CC BY-SA", "CC BY-ND", "CC BY-NC-SA", "CC BY-NC-ND", "Alle rettigheder forbeholdes" };

		MediaFileData mData;
		string[] mPaths;
		bool mEditMode;
		EditText mEditTitle, mEditDescription, mEditTags;
		Button mBtnCategory, mBtnLicense;
		ToggleButton mBtnPrivate;
		ChannelListAdapter mChannelAdapter;
		HashSet<int> mCheckedIds = new HashSet<int>();

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			mCurrentActivity = CurrentActivity.MediaPublishActivity;
			AddContentView(LayoutInflater.Inflate(Resource.Layout.media_publish_activity, null));

			mEditMode = Intent.GetBooleanExtra("MediaEditMode", false);
			mData = MediaFileData.DeserializeMediaFileData(Intent.GetStringExtra("MediaFileData")) ?? new MediaFileData();
			mPaths = Intent.GetStringArrayExtra("MediaUrlKey") ?? new[] { Intent.GetStringExtra("MediaUrlKey") };
			Title = mEditMode ? MainApplication.TextManager.Get("BelteLor.App.General", "btnEdit") : "Udgiv";

			mEditTitle = FindViewById<EditText>(Resource.Id.editTitle);
			mEditDescription = FindViewById<EditText>(Resource.Id.editDescription);
			mEditTags = FindViewById<EditText>(Resource.Id.editTags);
			mBtnCategory = FindViewById<Button>(Resource.Id.btnCategory);
			mBtnLicense = FindViewById<Button>(Resource.Id.btnLicense);
			mBtnPrivate = FindViewById<ToggleButton>(Resource.Id.btnPrivate);
			FindViewById<TextView>(Resource.Id.textChannelSelect).Text = MainApplication.TextManager.Get("BelteLor.App.ChooseChannels", "HeadTitle");

			mEditTitle.Text = mData.Title;
			mEditDescription.Text = mData.Description;
			mEditTags.Text = mData.Keywords;
			mBtnPrivate.Checked = !mData.IsPublic;
			if (mData.ChannelIds != null)
			{
				mCheckedIds.UnionWith(mData.ChannelIds);
			}
			UpdateButtons();

			mBtnCategory.Click += OnBtnCategoryClick;
			mBtnLicense.Click += OnBtnLicenseClick;
			mChannelAdapter = new ChannelListAdapter(this);
			ListView listChannels = FindViewById<ListView>(Resource.Id.listChannelSelect);
			listChannels.Adapter = mChannelAdapter;
			listChannels.ItemClick += OnChannelClicked;

			// Only the channels the user may upload into are offered. The channel list below this screen
			// reloads the shared list at the same time, so this request's list is taken under the lock.
			ThreadPool.QueueUserWorkItem(delegate
			{
				List<ChannelData> channels;
				lock (DataManager.Instance)
				{
					DataManager.Instance.RequestChannelList(MediaSortOrder.ByName, true);
					channels = DataManager.Instance.CurrentLogin.ChannelList;
				}
				RunOnUiThread(delegate
				{
					mChannelAdapter.SetChannelDatas(channels, mCheckedIds);
				});
			});
		}

		protected override void OnResume()
		{
			mCurrentActivity = CurrentActivity.MediaPublishActivity;
			base.OnResume();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.media_publish_menu, menu);
			if (mEditMode)
			{
				menu.FindItem(Resource.Id.menu_publish_media).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnSave"));
			}
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId != Resource.Id.menu_publish_media)
			{
				return base.OnOptionsItemSelected(item);
			}

			mData.Title = mEditTitle.Text;
			mData.Description = mEditDescription.Text;
			mData.Keywords = mEditTags.Text;
			mData.IsPublic = !mBtnPrivate.Checked;
			mData.ChannelIds = mCheckedIds.ToArray();

			if (mEditMode)
			{
				Intent result = new Intent();
				result.PutExtra("MediaFileData", MediaFileData.SerializeMediaFileData(mData));
				SetResult(Result.Ok, result);
			}
			else
			{
				foreach (string path in mPaths)
				{
					MediaFileData data = MediaFileData.DeserializeMediaFileData(MediaFileData.SerializeMediaFileData(mData));
					data.Filename = path;
					data.Title = string.IsNullOrEmpty(mData.Title) ? System.IO.Path.GetFileNameWithoutExtension(path) : mData.Title;
					data.MediaType = GetMediaType(path);
					data.MediaState = MediaState.OfflinePendingBelteLorUpload;
					data.AddTime = DateTime.Now;
					DataManager.Instance.AddNewOfflineMediaFile(data);
				}

				// My media shows the queued files while the upload thread sends them.
				Intent intent = new Intent(this, typeof(MediaListActivity));
				intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
				StartActivity(intent);
			}
			Finish();
			return true;
		}

		/// <summary>
		/// Pictures are images; sound files, and the sound recorder's .3gp files in the app's storage folder, are
		/// audio; everything else is a video.
		/// </summary>
		MediaType GetMediaType(string path)
		{
			string ext = System.IO.Path.GetExtension(path).ToLowerInvariant();
			if (ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".gif")
			{
				return MediaType.Image;
			}
			if (SoundMediaLibraryActivity.SoundTypes.Contains(ext) && (ext != ".3gp" || path.StartsWith(StoragePath + "/")))
			{
				return MediaType.Audio;
			}
			return MediaType.Video;
		}

		void UpdateButtons()
		{
			mBtnCategory.Text = string.IsNullOrEmpty(mData.CategoryName) ? "Vælg kategori" : mData.CategoryName;
			mBtnLicense.Text = LicenseNames[(int)mData.LicenseType];
		}

		void OnBtnCategoryClick(object sender, EventArgs e)
		{
			var categories = DataManager.Instance.CurrentLogin.CategoryList;
			new AlertDialog.Builder(this).SetItems(categories.Select(c => c.Name).ToArray(), (s, a) =>
			{
				mData.CategoryId = categories[a.Which].Id;
				mData.CategoryName = categories[a.Which].Name;
				UpdateButtons();
			}).Show();
		}

		void OnBtnLicenseClick(object sender, EventArgs e)
		{
			new AlertDialog.Builder(this).SetItems(LicenseNames, (s, a) =>
			{
				mData.LicenseType = (LicenseType)a.Which;
				UpdateButtons();
			}).Show();
		}

		void OnChannelClicked(object sender, AdapterView.ItemClickEventArgs e)
		{
			int id = mChannelAdapter[e.Position].Id;
			if (!mCheckedIds.Remove(id))
			{
				mCheckedIds.Add(id);
			}
			mChannelAdapter.NotifyDataSetChanged();
		}
	}
}
