/*
 * Base screen for pick lists. It inflates a layout holding a status text and a list, and the
 * helper methods switch between them so that one of the two is visible. Subclasses call
 * base.OnCreate first, because the views are looked up there, then fill mListView and call
 * ShowList, Loading or NoFiles as their data changes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

using BelteLor.Adapters;
using BelteLor.Data.Media;

namespace BelteLor.Activities.Pick
{
	[Activity(Label = "BelteLor", ScreenOrientation=ScreenOrientation.Portrait)]			
	public class PickActivity : BaseActivity
	{
		protected Pick	mPick;
		protected TextView		mTxtNoMedia;
		protected ListView		mListView;
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView(Resource.Layout.pick_activity);

			mTxtNoMedia = FindViewById<TextView>(Resource.Id.txtNoPickMedia);
			mTxtNoMedia.Text = "Indlæser...";
			
			mListView = FindViewById<ListView>(Resource.Id.listView);
			mListView.DrawingCacheEnabled = false;
			mListView.CacheColorHint = Color.Transparent;
			mListView.SetFooterDividersEnabled (false);
			// Divider is cleared before DividerHeight is set, because assigning a divider resets
			// the height to that drawable's height (zero for null). In this order the rows get a
			// blank 10-pixel gap with no line drawn.
			mListView.Divider = null;
			mListView.DividerHeight = 10;

			ActionBar.SetDisplayShowHomeEnabled(false);
			ActionBar.SetHomeButtonEnabled(false);
			ActionBar.SetDisplayHomeAsUpEnabled(false);
		}

		protected void Loading()
		{
			mTxtNoMedia.Text = "Indlæser...";
			mListView.Visibility = ViewStates.Gone;
			mTxtNoMedia.Visibility = ViewStates.Visible;
		}

		protected void NoFiles()
		{
			mTxtNoMedia.Text = "Ingen medier i denne mappe...";
			mListView.Visibility = ViewStates.Gone;
			mTxtNoMedia.Visibility = ViewStates.Visible;
		}

		protected void HideList()
		{
			mListView.Visibility = ViewStates.Gone;
			mTxtNoMedia.Visibility = ViewStates.Visible;
		}

		protected void ShowList()
		{
			mListView.Visibility = ViewStates.Visible;
			mTxtNoMedia.Visibility = ViewStates.Gone;
		}
	}
}
