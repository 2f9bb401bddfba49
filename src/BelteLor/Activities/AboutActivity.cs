using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using BelteLor.Data;
using NorleRio.Utils;
using Android.Media;
using BelteLor.Classes;
using NorleRio.Views;
using Java.IO;
using Android.Provider;

namespace BelteLor.Activities
{
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class AboutActivity : BaseActivity
	{
		TextView mHeadTxt;



		/// <summary>
		/// Content goes into the shared frame built by BaseActivity.OnCreate, so base.OnCreate must
		/// run first or the main content frame is still null.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			mCurrentActivity = CurrentActivity.AboutActivity;

			AddContentView(LayoutInflater.Inflate(Resource.Layout.CommonAbout, null));

			Title = MainApplication.TextManager.Get("BelteLor.App.AboutBelteLor", "HeadTitle");

			mHeadTxt = FindViewById<TextView>(Resource.Id.headTxt);

			var version = PackageManager.GetPackageInfo(PackageName, 0);
			mHeadTxt.Text = MainApplication.TextManager.Get("BelteLor.App.AboutBelteLor", "MainTextAndroid") + "\n\nVersion: " + version.VersionName;

		}


		/// <summary>
		/// The bottom-bar click handlers are removed in BaseActivity.OnPause, so they are attached
		/// again on every resume.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			// Set again because BaseActivity.OnResume has already built the drawer from this
			// value.
			mCurrentActivity = CurrentActivity.AboutActivity;
			SetBottomBar();


		}




	}
}
