using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BelteLor.Activities.Media;
using BelteLor.Adapters;

namespace BelteLor.Activities.MultiUpload
{
	/// <summary>
	/// The device's photos with check marks; the marked ones are handed on to be published together.
	/// </summary>
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MultiUploadPickerActivity : BaseActivity
	{
		GalleryAdapter mGalleryAdapter;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			mCurrentActivity = CurrentActivity.MultiUploadActivity;
			AddContentView(LayoutInflater.Inflate(Resource.Layout.multi_upload_picker_activity, null));
			Title = MainApplication.TextManager.Get("BelteLor.App.Menu", "MultiUpload");

			mGalleryAdapter = new GalleryAdapter(this);
			FindViewById<GridView>(Resource.Id.gridview).Adapter = mGalleryAdapter;
		}

		protected override void OnResume()
		{
			mCurrentActivity = CurrentActivity.MultiUploadActivity;
			base.OnResume();
			mGalleryAdapter.LoadMedias(GalleryAdapter.GalleryMedia.Pictures);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.multi_upload_picker_menu, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.pick_finish)
			{
				string[] paths = mGalleryAdapter.GetCheckedItems().Select(m => m.Path).ToArray();
				if (paths.Length == 0)
				{
					ShowErrorAlertDialog(MainApplication.TextManager.Get("BelteLor.App.MovieCut", "AlertNoSelected"));
					return true;
				}
				Intent intent = new Intent(this, typeof(MediaPublishActivity));
				intent.PutExtra("MediaUrlKey", paths);
				StartActivity(intent);
				mGalleryAdapter.UncheckAllItems();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}
	}
}
