/*
 * Login screen and launcher entry. On each resume it may fill the fields from stored auto-login
 * preferences and log in at once, and it checks the service status and the minimum app version.
 * OnBtnLoginClick validates the fields, stores or clears the auto-login preferences, and then
 * calls DataManager.RequestLogin on a pool thread. On success it opens ChannelListActivity.
 */
using System;
using System.Drawing;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Graphics;
using Android.Content.PM;
using NorleRio.Views;
using NorleRio.Utils;

using BelteLor.Activities.Channel;
using BelteLor.Activities.Media;
using BelteLor.Data;

namespace BelteLor.Activities
{
	/// <summary>
	/// NoHistory drops this activity from the back stack once ChannelListActivity starts, so Back
	/// from there does not return here.
	/// </summary>
	[Activity(Label = "BelteLor", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]			
	public class LoginActivity : Activity
	{
		private TextView mTxtWelcome, mTxtInfo;
		private EditText mEditUsername, mEditPassword;
		private Button mBtnLogin;
		private ProgressDialog mProgressDialog;
		private Dialog mDialog;
		private TextView mUniLoginStatus;
		/// <summary>
		/// Read on the worker thread in OnBtnLoginClick to decide whether credentials are saved or
		/// cleared.
		/// </summary>
		private Switch mSwitchAutoLogin;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			this.RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.loginview);

			mTxtWelcome = FindViewById<TextView>(Resource.Id.txtWelcome);
			mTxtInfo = FindViewById<TextView>(Resource.Id.txtInfo);
			mTxtWelcome.Text = MainApplication.TextManager.Get("BelteLor.App.Welcome", "Title");
			mTxtInfo.Text = MainApplication.TextManager.Get("BelteLor.App.Welcome", "MainText");
			mEditUsername = FindViewById<EditText>(Resource.Id.editUsername);
			mEditPassword = FindViewById<EditText>(Resource.Id.editPassword);
			mEditUsername.Hint = MainApplication.TextManager.Get("BelteLor.App.Welcome", "PlaceholderUsername");
			mEditPassword.Hint = MainApplication.TextManager.Get("BelteLor.App.Welcome", "PlaceholderPassword");

			mTxtWelcome.SetTextColor(Android.Graphics.Color.White);
			mTxtInfo.SetTextColor(Android.Graphics.Color.White);

			mBtnLogin = FindViewById<Button>(Resource.Id.btnLogin);
			mBtnLogin.Text = MainApplication.TextManager.Get("BelteLor.App.Welcome", "btnLogIn");

			mSwitchAutoLogin = FindViewById<Switch>(Resource.Id.switchAutoLogin);

			mUniLoginStatus = FindViewById<TextView>(Resource.Id.txtUniLoginStatus);
			mUniLoginStatus.SetText(Html.FromHtml(MainApplication.TextManager.Get("BelteLor.App.Welcome", "UniLogin")), TextView.BufferType.Spannable);
			// Stays hidden unless CheckServiceAndVersion reports the service as not working.
			mUniLoginStatus.Visibility = ViewStates.Gone;
		}

		protected override void OnResume()
		{
			base.OnResume();
			this.mBtnLogin.Click += this.OnBtnLoginClick;


			// Auto-login fires only when the flag is set and both stored values are non-empty. The
			// username comes from GlobalPreferenceFile, and the password from a store named
			// KeyAutoLoginPassword.
			if (SharedPreferencesManager.GetGlobalPrefsBool(this, "GlobalPreferenceFile", "KeyAutoLoginEnabled", false)) {
				this.mSwitchAutoLogin.Checked = true;

				this.mEditUsername.Text = SharedPreferencesManager.GetGlobalPrefsString(this, "GlobalPreferenceFile", "KeyAutoLoginUsername", string.Empty);
				this.mEditPassword.Text = SharedPreferencesManager.GetGlobalPrefsString(this, "KeyAutoLoginPassword", "KeyAutoLoginPassword", string.Empty);
				if (!string.IsNullOrEmpty(this.mEditUsername.Text) && !string.IsNullOrEmpty(this.mEditPassword.Text)) {
					// Calls the click handler directly; it never reads its sender or event
					// arguments, so nulls are fine.
					this.OnBtnLoginClick(null, null);
				}
			}

			// Runs synchronously on the UI thread, after any auto-login work has been queued.
			CheckServiceAndVersion();
		}

		protected override void OnPause()
		{
			base.OnPause();
			this.mBtnLogin.Click -= this.OnBtnLoginClick;
		}

		public override void OnBackPressed()
		{
			// Back terminates the whole process instead of finishing the activity.
			Java.Lang.JavaSystem.Exit(0);
		}

		private void CheckServiceAndVersion()
		{
			// Any exception, such as a failed request or a version string that System.Version
			// cannot parse, is swallowed so the login screen still works.
			try {
				var checkService = DataManager.Instance.RequestCheckService();
				if (!checkService.Error) {
					if (!checkService.IsWorking) {
						this.mUniLoginStatus.Visibility = ViewStates.Visible;
					}
					var packageInfo = PackageManager.GetPackageInfo(PackageName, 0);
					// Versions compare component by component. Installed 1.2 against service 1.3
					// gives a negative result and shows the update prompt; an equal or newer
					// installed version shows nothing.
					Version currentVersion = new Version(packageInfo.VersionName);
					Version serviceVersion = new Version(checkService.AppAndroidVersion);
					if (currentVersion.CompareTo(serviceVersion) < 0) {
						string appStoreUrl = "market://details?id=dk.melrotia.beltelor";
						// The first button has no handler and only closes the dialog; the second
						// opens the store page through an ActionView intent.
						AlertDialog alertDialog = Dialogs.ShowAlertDialog(this, string.Empty, "Der er ny version af app'en tilgængelig. Vil du opdatere nu eller senere?\n\n(Vi anbefaler at I opdaterer snarest)", "Senere", "Opdatér", null,
							delegate(object sender, DialogClickEventArgs e) {
							var intent = new Intent(Intent.ActionView);
							intent.SetData(Android.Net.Uri.Parse(appStoreUrl));
							this.StartActivity(intent);
						});
						alertDialog.Show();
					}
				}
			} catch {
			}
		}

		// EVENTS
		// ********************************************************************************

		private void OnBtnLoginClick(object sender, EventArgs e)
		{
			var username = this.mEditUsername.Text;
			var password = this.mEditPassword.Text;

			string errorMessage = null;
			// The username is checked first, so with both fields empty only the missing-username
			// message appears.
			if (string.IsNullOrEmpty(username)) { // username is empty?
				errorMessage = MainApplication.TextManager.Get("BelteLor.App.Welcome", "errMissingUsername");
			} else if (string.IsNullOrEmpty(password)) {
				errorMessage = MainApplication.TextManager.Get("BelteLor.App.Welcome", "errMissingPassword");
			}
			if (!string.IsNullOrEmpty(errorMessage)) {
				this.mDialog = Dialogs.ShowAlertDialog(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitleLoginError"), errorMessage, MainApplication.TextManager.Get("BelteLor.App.General", "btnOK"));
				this.mDialog.Show();
				return;
			}
			this.mProgressDialog = ProgressDialog.Show(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), MainApplication.TextManager.Get("BelteLor.App.Dialog", "MessageLoggingIn"));
			this.mProgressDialog.Show();

			System.Threading.ThreadPool.QueueUserWorkItem(delegate {
				// Preferences are written before the login request, so credentials are saved or
				// cleared whether or not the login succeeds.
				if (this.mSwitchAutoLogin.Checked) {
					SharedPreferencesManager.SetGlobalPrefsString(this, "GlobalPreferenceFile", "KeyAutoLoginUsername", username);
					SharedPreferencesManager.SetGlobalPrefsString(this, "KeyAutoLoginPassword", "KeyAutoLoginPassword", password);
					SharedPreferencesManager.SetGlobalPrefsBool(this, "GlobalPreferenceFile", "KeyAutoLoginEnabled", true);
				} else {
					SharedPreferencesManager.SetGlobalPrefsString(this, "GlobalPreferenceFile", "KeyAutoLoginUsername", string.Empty);
					SharedPreferencesManager.SetGlobalPrefsString(this, "KeyAutoLoginPassword", "KeyAutoLoginPassword", string.Empty);
					SharedPreferencesManager.SetGlobalPrefsBool(this, "GlobalPreferenceFile", "KeyAutoLoginEnabled", false);
				}

				// A null result is treated as a failed login and shows the login error dialog.
				LoginData loginData = DataManager.Instance.RequestLogin(username, password, true);
				RunOnUiThread(delegate  {
					try {
						this.mProgressDialog.Dismiss();
					} catch {
					}
					if (loginData != null) {
						// Set to true on every successful login, before the channel list opens.
						MediaListActivity.ShowRecordAlert = true;
						this.StartActivity(new Intent(this, typeof(ChannelListActivity)));
					} else {
						mDialog = Dialogs.ShowAlertDialog(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitleLoginError"), MainApplication.TextManager.Get("BelteLor.App.Dialog", "MessageLoginError"), MainApplication.TextManager.Get("BelteLor.App.General", "btnOK"));
						mDialog.Show();
					}
				});
			});
		}

	}
}
