using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using BelteLor.Activities.Media;

namespace BelteLor.Activities.Record
{
	/// <summary>
	/// Records a sound from the microphone into the app's storage folder, showing the elapsed time; after stop
	/// the recording gets its name and is saved to the sound library or published.
	/// </summary>
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class RecordSoundActivity : BaseActivity
	{
		ViewGroup mRecordView;
		TextView mTxtTime;
		Button mBtnRecord, mBtnStop;
		EditText mEditTitle;
		MediaRecorder mRecorder;
		Timer mTimer;
		DateTime mStart;
		string mFile;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			mCurrentActivity = CurrentActivity.RecordSoundActivity;
			mRecordView = (ViewGroup)LayoutInflater.Inflate(Resource.Layout.record_sound_activity, null);
			AddContentView(mRecordView);
			Title = MainApplication.TextManager.Get("BelteLor.App.Menu", "btnRecordSound");

			mTxtTime = FindViewById<TextView>(Resource.Id.twTime);
			mBtnRecord = FindViewById<Button>(Resource.Id.btn_record);
			mBtnStop = FindViewById<Button>(Resource.Id.btn_stoprecord);
			mBtnStop.Enabled = false;
			mBtnRecord.Click += OnBtnRecordClick;
			mBtnStop.Click += OnBtnStopClick;
		}

		protected override void OnResume()
		{
			mCurrentActivity = CurrentActivity.RecordSoundActivity;
			base.OnResume();
		}

		protected override void OnPause()
		{
			base.OnPause();
			// The microphone is not kept when the screen is left.
			if (mRecorder != null)
			{
				OnBtnStopClick(null, null);
			}
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(mEditTitle == null ? Resource.Menu.RecordSoundMenu : Resource.Menu.SaveRecordedAudioMenu, menu);
			menu.FindItem(Resource.Id.action_save)?.SetTitle(MainApplication.TextManager.Get("BelteLor.App.General", "btnSave"));
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_archive:
					ShowSoundOptions();
					return true;
				case Resource.Id.action_save:
				case Resource.Id.action_upload:
					if (Save())
					{
						Intent intent = new Intent(this, item.ItemId == Resource.Id.action_save ? typeof(SoundMediaLibraryActivity) : typeof(MediaPublishActivity));
						intent.PutExtra("MediaUrlKey", mFile);
						StartActivity(intent);
						Finish();
					}
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		void OnBtnRecordClick(object sender, EventArgs e)
		{
			mFile = System.IO.Path.Combine(StoragePath, "Lyd " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".3gp");
			mRecorder = new MediaRecorder();
			mRecorder.SetAudioSource(AudioSource.Mic);
			mRecorder.SetOutputFormat(OutputFormat.ThreeGpp);
			mRecorder.SetAudioEncoder(AudioEncoder.AmrNb);
			mRecorder.SetOutputFile(mFile);
			mRecorder.Prepare();
			mRecorder.Start();

			mStart = DateTime.Now;
			mTimer = new Timer(1000);
			mTimer.Elapsed += delegate
			{
				RunOnUiThread(delegate
				{
					mTxtTime.Text = (DateTime.Now - mStart).ToString(@"mm\:ss");
				});
			};
			mTimer.Start();
			mBtnRecord.Enabled = false;
			mBtnStop.Enabled = true;
		}

		/// <summary>
		/// Ends the recording; its length stays shown above the save form, which holds the recording's file name to edit.
		/// </summary>
		void OnBtnStopClick(object sender, EventArgs e)
		{
			mTimer.Stop();
			mRecorder.Stop();
			mRecorder.Release();
			mRecorder = null;
			mTxtTime.Text = (DateTime.Now - mStart).ToString(@"mm\:ss");

			mBtnRecord.Visibility = ViewStates.Gone;
			mBtnStop.Visibility = ViewStates.Gone;
			mEditTitle = (EditText)LayoutInflater.Inflate(Resource.Layout.save_recorded_audio_activity, null);
			mEditTitle.Text = System.IO.Path.GetFileNameWithoutExtension(mFile);
			mRecordView.AddView(mEditTitle);
			InvalidateOptionsMenu();
		}

		/// <summary>
		/// Gives the recording the typed name; a name that is empty, not a file name or already taken is refused.
		/// </summary>
		bool Save()
		{
			string name = mEditTitle.Text.Trim();
			string path = System.IO.Path.Combine(StoragePath, name + ".3gp");
			if (path != mFile)
			{
				if (name.Length == 0 || name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || System.IO.File.Exists(path))
				{
					ShowErrorAlertDialog("Vælg et andet navn til lyden");
					return false;
				}
				System.IO.File.Move(mFile, path);
				mFile = path;
			}
			return true;
		}
	}
}
