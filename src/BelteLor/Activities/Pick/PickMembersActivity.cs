/*
 * Lets the user tick members of a channel and remove them after a confirmation. OnCreate rebuilds
 * the member list from a serialized string extra, hands it to a PickMembersAdapter that tracks the
 * ticks, and shows the list. The menu item reads the ticked members and asks for confirmation. On
 * OK the removal is sent on a thread-pool thread, and the screen closes once that request call
 * returns.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using BelteLor.Adapters;
using BelteLor.Data;
using BelteLor.Data.Media;

namespace BelteLor.Activities.Pick
{
	[Activity(Label = "BelteLor", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait)]			
	public class PickMembersActivity : PickActivity
	{
		private List<Member>	mMembers;

		private PickMembersAdapter		mAdapter;
		
		private Dialog					mDialog;
		private ProgressDialog			mProgressDialog;
		
		private int						mChannelId;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// The pick kind arrives as an int and is cast to the Pick enum; PickChannel is used
			// when it is missing.
			mPick = (Pick)Intent.GetIntExtra("PickActivityKey", (int)Pick.PickChannel);
			mMembers = MediaFileResultByChannel.DeserializeMembers(Intent.GetStringExtra("PickMembersListKey"));
			// -1 is kept when the extra is absent, and is passed on to the removal request as it
			// is.
			mChannelId = Intent.GetIntExtra("PickChannelId", -1);

			Title = "Fjern medlemmere fra kanalen";

			mAdapter = new PickMembersAdapter(this, mMembers);

			mListView.Adapter = mAdapter;
			ShowList();
		}
		
		#region Menu Handling

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.pick_menu, menu);
			 
			menu.FindItem(Resource.Id.menuItemPick).SetTitle("Fjern valgte");

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch(item.ItemId)
			{
			case Resource.Id.menuItemPick:		// Fjern valgte
				OnBtnPickMembers();
				return true;
			}
			
			return base.OnOptionsItemSelected(item);
		}
		
		#endregion

		private void OnBtnPickMembers()
		{
			// The selection is taken when the menu item is tapped, and the OK lambda below
			// captures this list. An empty selection still shows the dialog and sends an empty
			// list.
			List<Member>	members = mAdapter.GetSelected();
						
			mDialog = null;
			
			AlertDialog.Builder	builder = new AlertDialog.Builder(this);
			builder.SetTitle(string.Empty);
			builder.SetMessage("Er du sikker på at du vil fjerne de valgte medlemmere fra kanalen?");
			builder.SetPositiveButton(MainApplication.TextManager.Get("BelteLor.App.General", "btnOK"), (sender, e) =>
			{
				RemoveMembersFromChannel(members);
			});
			builder.SetNegativeButton(MainApplication.TextManager.Get("BelteLor.App.General", "btnCancel"), (sender, e) =>
			{
				// mDialog is read at tap time, after it has been assigned from builder.Create
				// below.
				mDialog.Cancel();
			});
			
			mDialog = builder.Create();
			
			mDialog.Show();
		}

		private void RemoveMembersFromChannel(List<Member> members)
		{
			string	message = "Fjerner valgte medlemmer fra kanalen";

			mDialog.Dismiss();
			
			mProgressDialog = ProgressDialog.Show(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), message);
			mProgressDialog.Show();

			System.Threading.ThreadPool.QueueUserWorkItem(a =>
			{
				DataManager.Instance.RequestRemoveMembersFromChannel(mChannelId, members);

				RunOnUiThread(() =>
				{
					// A failing Dismiss is swallowed so that Finish still runs.
					try { mProgressDialog.Dismiss(); } catch {}
					Finish();
				});
			});
		}
	}
}
