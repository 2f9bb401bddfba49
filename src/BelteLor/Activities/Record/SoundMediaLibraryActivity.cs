using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BelteLor.Activities.Media;
using BelteLor.Adapters;
using BelteLor.Classes;

namespace BelteLor.Activities.Record
{
	/// <summary>
	/// The sound files of the app's storage folder: the icon plays a file, a tapped row is published, and the
	/// edit mode deletes the marked files.
	/// </summary>
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class SoundMediaLibraryActivity : BaseActivity, ActionMode.ICallback
	{
		internal static readonly string[] SoundTypes = { ".3gp", ".m4a", ".mp3", ".wav" };

		SoundMediaAdapter mAdapter;
		List<SoundItem> mItems;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			mCurrentActivity = CurrentActivity.RecordSoundActivity;
			AddContentView(LayoutInflater.Inflate(Resource.Layout.sound_media_library_activity, null));
			Title = MainApplication.TextManager.Get("BelteLor.App.Menu", "btnPickSound");

			mAdapter = new SoundMediaAdapter(this);
			ListView list = FindViewById<ListView>(Resource.Id.list);
			list.Adapter = mAdapter;
			list.ItemClick += OnSoundClicked;
		}

		protected override void OnResume()
		{
			mCurrentActivity = CurrentActivity.RecordSoundActivity;
			base.OnResume();
			LoadFiles();
		}

		protected override void OnPause()
		{
			base.OnPause();
			// Stops a playing clip (the adapter's stop path).
			mAdapter.OnCompletion(null);
		}

		void LoadFiles()
		{
			mItems = new Java.IO.File(StoragePath).ListFiles()
				.Where(f => SoundTypes.Contains(System.IO.Path.GetExtension(f.Name).ToLowerInvariant()))
				.OrderBy(f => f.Name)
				.Select(f => new SoundItem(f, false)).ToList();
			mAdapter.SetFiles(mItems);
		}

		void OnSoundClicked(object sender, AdapterView.ItemClickEventArgs e)
		{
			Intent intent = new Intent(this, typeof(MediaPublishActivity));
			intent.PutExtra("MediaUrlKey", mItems[e.Position].File.Path);
			StartActivity(intent);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.sound_media_library_menu, menu);
			menu.FindItem(Resource.Id.menu_sound_media_edit).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnEdit"));
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.menu_sound_media_edit)
			{
				StartActionMode(this);
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		public bool OnCreateActionMode(ActionMode mode, IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.sound_media_library_action_menu, menu);
			menu.FindItem(Resource.Id.menu_sound_media_action_delete).SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnDelete"));
			mAdapter.HideDeleteButton(false);
			return true;
		}

		public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
		{
			return false;
		}

		public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
		{
			if (item.ItemId == Resource.Id.menu_sound_media_action_delete)
			{
				foreach (SoundItem sound in mItems.Where(s => s.IsSelected))
				{
					sound.File.Delete();
				}
			}
			mode.Finish();
			return true;
		}

		public void OnDestroyActionMode(ActionMode mode)
		{
			mAdapter.HideDeleteButton(true);
			LoadFiles();
		}
	}
}
