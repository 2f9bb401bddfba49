/*
 * A portrait screen that adds the push-notifications layout to the base content. It takes its
 * title from the "ToolBox" entry of the "BelteLor.App.Menu" texts and records itself in the
 * inherited mCurrentActivity marker.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using BelteLor.Activities;

namespace BelteLor {
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class PushNotificationsActivity : BaseActivity {

		protected override void OnCreate(Bundle bundle) {
			base.OnCreate(bundle);
			mCurrentActivity = CurrentActivity.PushNotificationsActivity;
			// Inflate content
			AddContentView(LayoutInflater.Inflate(Resource.Layout.PushNotificationsLayout, null));
			// Set title
			Title = MainApplication.TextManager.Get("BelteLor.App.Menu", "ToolBox");
		}

		/// <summary>
		/// Setting the marker again on every resume makes it name this screen whenever the user
		/// returns here.
		/// </summary>
		protected override void OnResume() {
			base.OnResume();
			// Actions
			mCurrentActivity = CurrentActivity.PushNotificationsActivity;
		}

	}
}
