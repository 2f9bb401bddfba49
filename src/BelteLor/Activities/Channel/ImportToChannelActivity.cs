/*
 * Drives the screen for adding users to a channel. The channel arrives serialized in the intent,
 * and the user walks from a start menu into personnel, institutions, classes and pupils, or looks
 * up a user by name, collecting picks into an import list. The activity and its adapter share one
 * ImportToChannelAdapterShare, whose Mode picks which list is shown and which back and row-tap
 * rules apply. UpdateListShowingDialog runs UpdateList on a pool thread behind a progress dialog,
 * and UpdateList posts its view changes back to the UI thread. Importing sends one add request per
 * selected entry on a pool thread, then clears the selections and offers to open the channel or
 * add more.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;

using Melrotia.Localization;
using NorleRio;
using NorleRio.Views;

using BelteLor.Adapters;
using BelteLor.AdapterShares;
using BelteLor.Data;
using BelteLor.Data.Channel;
using BelteLor.Data.Import;

namespace BelteLor.Activities.Channel
{
    [Activity (Label = "BelteLor", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class ImportToChannelActivity : BaseActivity
    {
        /// <summary>
        /// Action-bar item that starts the import; it stays hidden until OnUpdateMenu finds at
        /// least one selection.
        /// </summary>
        IMenuItem mMenuItem; 
        LinearLayout mLayoutBottom;
        Button mBtnImport;
        Button mBtnAddMore;
        ListView mListView;
        ImportToChannelAdapter mAdapter;
        ImportToChannelAdapterShare mShare;
        ChannelData mChannel;
        /// <summary>
        /// Read from the intent extra ClearStackToMediaListKey; when true, back from the start menu
        /// opens the media list on a cleared task instead of finishing.
        /// </summary>
        bool mClearStackAtFinish = false;
        /// <summary>
        /// Progress dialog of the latest UpdateListShowingDialog call, dismissed by that call's
        /// worker when it finishes.
        /// </summary>
        ProgressDialog mProgressDialog;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

            SetContentView (Resource.Layout.ImportToChannelActivityLayout);

            Title = TextManager.Current.Get ("BelteLor.App.ImportToChannel", "HeadTitle");

            mChannel = ChannelData.DeserializeChannelData(Intent.GetStringExtra("ChannelData"));
            mClearStackAtFinish = Intent.GetBooleanExtra("ClearStackToMediaListKey", false);

            ActionBar.SetDisplayShowHomeEnabled (false);
            ActionBar.SetHomeButtonEnabled (false);
			ActionBar.SetDisplayHomeAsUpEnabled (false);

            mLayoutBottom = FindViewById<LinearLayout> (Resource.Id.LinearLayoutAddMoreOrImport);
            mLayoutBottom.SetBackgroundResource (Resource.Drawable.ButtonBottomUp);

            mBtnImport = FindViewById<Button> (Resource.Id.ButtonImport);
            mBtnAddMore = FindViewById<Button> (Resource.Id.ButtonAddMore);

            mListView = FindViewById<ListView> (Resource.Id.ListViewImport);

            // The share is created first and handed to the adapter, so the activity and the
            // adapter work on the same Mode and lists.
            mShare = new ImportToChannelAdapterShare ();
            mAdapter = new ImportToChannelAdapter (this, mShare);
            mListView.Adapter = mAdapter;
		}

		protected override void OnResume()
		{
			base.OnResume();

            // Handlers are attached here and detached in OnPause, so each resume adds one
            // subscription per event.
            mBtnImport.Touch += OnBtnImport;
            mBtnAddMore.Touch += OnBtnAddMore;
            mListView.ItemClick += OnCellClicked;

            // Each resume starts over at the start menu with the bottom bar hidden; selections
            // already in the share are kept.
            mLayoutBottom.Visibility = ViewStates.Gone;
            mShare.Mode = ImportToChannelMode.Initial;

            UpdateListShowingDialog ();

			// The adapter raises UpdateMenu, and OnUpdateMenu then shows or hides the import item.
			mAdapter.UpdateMenu += OnUpdateMenu;
		}

		protected override void OnPause()
		{
			base.OnPause();

            mBtnImport.Touch -= OnBtnImport;
            mBtnAddMore.Touch -= OnBtnAddMore;
            mListView.ItemClick -= OnCellClicked;

			mAdapter.UpdateMenu -= OnUpdateMenu;
		}

		public override void OnBackPressed()
		{
			// Back steps up one level: Pupils returns to Classes, the other sublists and the
			// import list return to the start menu, and only the start menu leaves the screen.
			// Each step back reloads through UpdateListShowingDialog.
			switch (mShare.Mode) {
			case ImportToChannelMode.Basket:
				mShare.Mode = ImportToChannelMode.Initial;
				UpdateListShowingDialog ();
				break;
			case ImportToChannelMode.Classes:
				mShare.Mode = ImportToChannelMode.Initial;
				UpdateListShowingDialog ();
				break;
			case ImportToChannelMode.Initial:
			default:
				if (mClearStackAtFinish) {
					var intent = new Intent (this, typeof (BelteLor.Activities.Media.MediaListActivity));
					// NewTask with ClearTask drops every activity in the task, so the media list
					// becomes the only one.
					intent.SetFlags (ActivityFlags.NewTask | ActivityFlags.ClearTask);
					StartActivity (intent);
				}
				else {
					base.OnBackPressed ();
				}
				break;
			case ImportToChannelMode.Institutions:
				mShare.Mode = ImportToChannelMode.Initial;
				UpdateListShowingDialog ();
				break;
			case ImportToChannelMode.Personnel:
				mShare.Mode = ImportToChannelMode.Initial;
				UpdateListShowingDialog ();
				break;
			case ImportToChannelMode.Pupils:
				mShare.Mode = ImportToChannelMode.Classes;
				UpdateListShowingDialog ();
				break;
			}
		}

		#region Menu

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.BasketEdit, menu);
			// The item is hidden each time the menu is built; OnUpdateMenu reveals it.
			mMenuItem = menu.FindItem (Resource.Id.edit);
			mMenuItem.SetTitle ("IMPORTER VALGTE");
			mMenuItem.SetVisible (false);

			return base.OnCreateOptionsMenu (menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			if (item.ItemId == Resource.Id.edit) {
				// Null arguments make OnBtnImport skip its touch-phase check and import at once.
				OnBtnImport (null, null);
				return true;
			}
			else {
				return base.OnOptionsItemSelected (item);
			}
		}

		/// <summary>
		/// Must run on the UI thread and after the options menu exists, since it touches mMenuItem.
		/// </summary>
		void OnUpdateMenu ()
		{
			if (mShare.GetNumberOfSelected () > 0) {
				mMenuItem.SetVisible (true);
			}
			else {
				mMenuItem.SetVisible (false);
			}
		}

		#endregion

		#region Buttons

		void OnBtnAddMore (object sender, View.TouchEventArgs e)
		{
			// Down shows the pressed background; only Up acts, returning to the start menu, so a
			// press that never reports Up does nothing.
			if (e.Event.Action == MotionEventActions.Down) {
				mLayoutBottom.SetBackgroundResource (Resource.Drawable.ButtonBottomDown);
			} else if (e.Event.Action == MotionEventActions.Up) {
				mLayoutBottom.SetBackgroundResource (Resource.Drawable.ButtonBottomUp);

				mShare.Mode = ImportToChannelMode.Initial;
				UpdateListShowingDialog ();
			}
		}

		void OnBtnImport (object sender, View.TouchEventArgs e)
		{
            // A touch handler sees Down, Move and Up; importing only on Up keeps one tap from
            // starting several imports. A null e comes from the menu item.
            if (e != null && e.Event.Action != MotionEventActions.Up) {
                return;
            }

            mLayoutBottom.SetBackgroundResource (Resource.Drawable.ButtonBottomUp);

            if (mShare.GetNumberOfSelected() > 0)
            {
                // The channel name is appended to the message; the worker's final UI post
                // dismisses this dialog.
                var progressDialog = ProgressDialog.Show(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), "Importerer brugere til kanalen: " + mChannel.Name);
                progressDialog.Show();

                ThreadPool.QueueUserWorkItem(a =>
                    {
                        // Counted once before any request, so the progress text reads like 3/5 as
                        // requests finish; the cap keeps current from passing the total.
                        int totalToImport = mShare.GetNumberOfSelected();
                        int current = 0;

						#region Selected classes
						// Only entries still flagged Selected are imported, matching what
						// GetNumberOfSelected counted. A failed add still advances the progress.
						foreach (var c in mShare.ClassesSelected) {
							if (c.Selected) {
								DataManager.Instance.RequestAddClass(mChannel.Id, c.Name, c.Institution.Id);
								
								if (current < totalToImport) {
									current++;
								}
								RunOnUiThread(() => { progressDialog.SetMessage(current.ToString() + "/" + totalToImport.ToString() + " importeret"); });
							}
						}
						#endregion

						#region Selected personnel

						// Requests go out in the order classes, personnel, pupils, then found
						// users, each entry by its own request.
						foreach(var p in mShare.PersonnelSelected) {
							if (p.Selected) {
								DataManager.Instance.RequestAddPersonnel(mChannel.Id, p.UserId);

								if (current < totalToImport) {
									current++;
								}
								RunOnUiThread(() => { progressDialog.SetMessage(current.ToString() + "/" + totalToImport.ToString() + " importeret"); });
							}
						}

						#endregion

						#region Selected pupils

						foreach (var p in mShare.PupilsSelected) {
							if (p.Selected) {
								DataManager.Instance.RequestAddPupil(mChannel.Id, p.UserId);

								if (current < totalToImport) {
									current++;
								}
								RunOnUiThread(() => { progressDialog.SetMessage(current.ToString() + "/" + totalToImport.ToString() + " importeret"); });
							}
						}

						#endregion

						#region Users found by using username search

						foreach (var p in mShare.FoundUsers) {
							if (p.Selected) {
								// Users from the name lookup are sent with RequestAddPupil, the
								// same request used for pupils picked from a class.
								DataManager.Instance.RequestAddPupil(mChannel.Id, p.UserId);

								if (current < totalToImport) {
									current++;
								}
								RunOnUiThread(() => { progressDialog.SetMessage(current.ToString() + "/" + totalToImport.ToString() + " importeret"); });
							}
						}

						#endregion

						// Cleanup
						mShare.ClassesSelected   = new List<Class>();
						// With these and ClassesSelected replaced by empty lists,
						// GetNumberOfSelected returns zero afterwards, so the OnUpdateMenu call
						// below hides the import item.
						mShare.PersonnelSelected = new List<Person>();
						mShare.PupilsSelected    = new List<Person>();
						mShare.FoundUsers        = new List<Person>();
						mShare.Mode              = ImportToChannelMode.Initial;

                        RunOnUiThread(() => {
                            try {
                                // Dismiss is wrapped so an exception from it cannot stop the menu
                                // update and the completion dialog.
                                progressDialog.Dismiss();
                            }
                            catch {}

							OnUpdateMenu ();

                            FinishedImport();
                        });
                    });
            }
            else
            {
				var dialog = Dialogs.ShowAlertDialog (this, string.Empty, "Du har ikke valgt nogen at importere til kanalen", "OK");
				dialog.Show ();
            }
		}

        /// <summary>
        /// Shown on the UI thread after an import. Mode is already Initial from the cleanup, so
        /// choosing to add more reloads the start menu.
        /// </summary>
        void FinishedImport ()
        {
            var builder = new AlertDialog.Builder(this);
            builder.SetTitle("Import færdig");
            builder.SetMessage("Brugere er tilføjet til din kanal.");

            // Declared before the button handlers so they can capture it; Create assigns it before
            // any button can be pressed.
            AlertDialog dialog = null;
            builder.SetPositiveButton("Gå til kanalen", (sender, e) =>
                {
					mShare.Mode = ImportToChannelMode.Initial;

                    var intent = new Intent(this, typeof(BelteLor.Activities.Media.MediaListActivity));
                    // The channel is passed on serialized, the same form OnCreate reads from its
                    // own intent.
                    intent.PutExtra("ChannelData", ChannelData.SerializeChannelData(mChannel));
                    intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    StartActivity(intent);
                });

            builder.SetNegativeButton("Tilføj flere brugere", (sender, e) =>
				{
					UpdateListShowingDialog();
					dialog.Cancel();
				});

            dialog = builder.Create();
            dialog.Show();
        }

		#endregion //  Buttons

		#region UI

		/// <summary>
		/// Asks for a username and looks it up; a hit is marked selected, appended to FoundUsers
		/// and shown in the import list.
		/// </summary>
		void OnRowImportByUserName ()
		{
			var builder = new AlertDialog.Builder(this);
			builder.SetTitle("Tilføj bruger til import listen");
			builder.SetMessage("Søg på kendt brugernavn (fx. elev1234)");

		    AlertDialog dialog = null;

			// Set up the input
			var input = new EditText(this);

			// Specify the type of input expected
			input.InputType = InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;

			var lp = new FrameLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
			// LayoutParams margins are given in pixels.
			lp.LeftMargin  = 10;
			lp.RightMargin = 10;

			input.LayoutParameters = lp;

			builder.SetView (input);

			// Set up the buttons
			builder.SetPositiveButton("Tilføj", (sender, e) =>
				{
					string userName = input.Text;

					// The lookup runs on a pool thread; its answer is shown on the UI thread.
					ThreadPool.QueueUserWorkItem(a =>
					{
						Person person = DataManager.Instance.RequestUserNameExists (userName);

						RunOnUiThread(() =>
						{
							// The lookup reports no match as a person whose UserId and Name are
							// both empty; either one being set counts as found.
							if (String.IsNullOrEmpty (person.UserId) && String.IsNullOrEmpty (person.Name)) {
								var alertDialog = Dialogs.ShowAlertDialog (this, "Tilføj bruger", "Kunne ikke finde nogen bruger med brugernavn: " + userName, "OK");
								alertDialog.Show ();
							}
							else {
								var alertDialog = Dialogs.ShowAlertDialog (this, "Tilføj bruger", "Bruger fundet og tilføjet til importlisten", "OK");
								alertDialog.Show ();

								person.Selected = true;
								mShare.FoundUsers.Add (person);
								mShare.Mode = ImportToChannelMode.Basket;
								// FoundUsers is not among the lists Basket mode sorts, so the new
								// user stays in lookup order at the end of its group.
								UpdateList ();
							}
						});
					});
				});
			builder.SetNegativeButton(MainApplication.TextManager.Get("BelteLor.App.General", "btnCancel"), (sender, e) =>
				{
					dialog.Cancel();
				});

			dialog = builder.Create();
			dialog.Show();
		}

		/// <summary>
		/// The bottom bar with Import and Add more is shown only in Basket mode.
		/// </summary>
		void SetBottomButtons ()
		{
			switch (mShare.Mode) {
			case ImportToChannelMode.Basket:
				mLayoutBottom.Visibility = ViewStates.Visible;
				break;
			default:
				mLayoutBottom.Visibility = ViewStates.Gone;
				break;
			}
		}

		#endregion

		#region Logic

		/// <summary>
		/// UpdateList makes blocking data requests, so it is meant to run on a worker thread, as
		/// UpdateListShowingDialog does. View changes are posted with RunOnUiThread. UI handlers
		/// call it directly only for the import list, which fetches nothing.
		/// </summary>
		void UpdateList ()
		{
			// Each reload clears IsDoingSearch, whatever mode is being loaded.
			mShare.IsDoingSearch = false;

			switch (mShare.Mode) {
			case ImportToChannelMode.Initial:
				RunOnUiThread( () =>
					{
						SetBottomButtons();
						Title = TextManager.Current.Get("BelteLor.App.ImportToChannel", "HeadTitle");
					});
	                    
	            // Get personell
	            if (mShare.Personnel == null || mShare.Personnel.Count == 0) {
	                // Personnel and institutions are fetched only while empty, so they load once
	                // and are reused on later visits to the start menu.
	                PeopleResult result = DataManager.Instance.RequestPersonnel (mChannel.Id);
	                mShare.Personnel = result.People;
	            }
	                    
	            // Get institutions and classes
	            if (mShare.Institutions == null || mShare.Institutions.Count == 0) {
	                // A null institution asks for classes across the channel; these Classes are
	                // used as they are when there is only one institution.
	                InstitutionClassResult result = DataManager.Instance.RequestInstitutionClasses(mChannel.Id, null);
	                mShare.Institutions = result.Institutions;
	                mShare.Classes      = result.Classes;
		    	}
					
	            // Set the intial menu
	            if (mShare.Initial == null || mShare.Initial.Count == 0) {
					// The start rows are built once. For the login function "elev" there is one
					// row, the name lookup; otherwise there are three rows whose positions 0, 1
					// and 2 match the cases in OnCellClicked, with row 1 leading to institutions
					// when there are two or more, else straight to classes.
					if (DataManager.Instance.CurrentLogin.Function.ToLower() == "elev") {
						mShare.Initial = new List<string>();
						mShare.Initial.Add (TextManager.Current.Get ("BelteLor.App.ImportToChannel", "InitialImportKnownName"));
					}
					else {
						mShare.Initial = new List<string> ();
						mShare.Initial.Add (TextManager.Current.Get ("BelteLor.App.ImportToChannel", "InitialPersonel"));
						if (mShare.Institutions.Count > 1) {
							mShare.Initial.Add (TextManager.Current.Get ("BelteLor.App.ImportToChannel", "InitialInstitutions"));
						} else {
							mShare.Initial.Add (TextManager.Current.Get ("BelteLor.App.ImportToChannel", "InitialClasses"));
						}
						mShare.Initial.Add (TextManager.Current.Get ("BelteLor.App.ImportToChannel", "InitialImportKnownName"));
					}
	            }
	            break;
	        case ImportToChannelMode.Personnel:
				RunOnUiThread( () =>
					{
						SetBottomButtons();
						Title = TextManager.Current.Get ("BelteLor.App.ImportToChannel", "HeadTitle");
					});
	            break;
	        case ImportToChannelMode.Institutions:
				RunOnUiThread( () =>
					{
						SetBottomButtons();
						Title = TextManager.Current.Get ("BelteLor.App.ImportToChannel", "HeadTitle");
					});
	            break;
	        case ImportToChannelMode.Classes:
                RunOnUiThread(() =>
                    {
                        SetBottomButtons();
                        Title = TextManager.Current.Get("BelteLor.App.ImportToChannel", "HeadTitle");
                    });
	                    
	            // With two or more institutions the classes are fetched again for the chosen one;
	            // with one or none the list loaded at the start menu stays.
	            if (mShare.Institutions.Count > 1) {
	                InstitutionClassResult result = DataManager.Instance.RequestInstitutionClasses(mChannel.Id, mShare.CurrentInstitution.Id);
	                mShare.Classes = result.Classes;
	            }
	            break;
	        case ImportToChannelMode.Pupils:
				RunOnUiThread( () =>
					{
						SetBottomButtons();
						Title = TextManager.Current.Get ("BelteLor.App.ImportToChannel", "HeadTitle");
					});
					
				// Get pupils of class
				PeopleResult pupilResult = DataManager.Instance.RequestPupils(mChannel.Id, mShare.CurrentClass.Name, mShare.CurrentInstitution.Id);
				// Pupils are fetched again on every visit, for the class and institution chosen in
				// OnCellClicked.
				mShare.Pupils = pupilResult.People;
	                    
	            break;
	        case ImportToChannelMode.Basket:
				RunOnUiThread( () =>
					{
						SetBottomButtons();
						Title = TextManager.Current.Get ("BelteLor.App.ImportToChannel", "HeadTitleImportList");
					});

				// Sort them
				mShare.ClassesSelected   = mShare.ClassesSelected.OrderBy   (a => a.Name).ToList ();
				mShare.PersonnelSelected = mShare.PersonnelSelected.OrderBy (a => a.Name).ToList ();
				mShare.PupilsSelected    = mShare.PupilsSelected.OrderBy    (a => a.Name).ToList ();
	            break;
			}

			RunOnUiThread(() =>
			{
				// Posted after the mode's fetches, so the adapter redraws against the lists just
				// stored.
				mAdapter.NotifyDataSetChanged ();
			});
		}

		void UpdateListShowingDialog ()
		{
			// Shown on the calling thread, so this must be called from the UI thread; the worker
			// then runs UpdateList and dismisses the dialog.
			mProgressDialog = ProgressDialog.Show(this, MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), MainApplication.TextManager.Get("BelteLor.App.Dialog", "MessageGettingList"));
			mProgressDialog.Show();

			ThreadPool.QueueUserWorkItem(a =>
			{
				UpdateList ();

				RunOnUiThread(() => {
					try {
						mProgressDialog.Dismiss();
					}
					catch {}
				});
			});
		}

		/// <summary>
		/// Row taps drill down: start menu rows pick a branch, an institution leads to its classes,
		/// a class to its pupils. Taps in Basket, Personnel and Pupils modes do nothing here.
		/// </summary>
		void OnCellClicked (object sender, AdapterView.ItemClickEventArgs e)
		{
			switch (mShare.Mode) {
			case ImportToChannelMode.Basket:
				break;
			case ImportToChannelMode.Classes:
				mShare.Mode = ImportToChannelMode.Pupils;
				// e.Position indexes Classes directly, so the rows shown must follow that list's
				// order.
				mShare.CurrentClass = mShare.Classes [e.Position];
				UpdateListShowingDialog ();
				break;
			case ImportToChannelMode.Initial:
                    // For the login function "elev" the only row is the name lookup, so any tapped
                    // row opens it.
                    if (DataManager.Instance.CurrentLogin.Function.ToLower() == "elev") {
						OnRowImportByUserName ();
						UpdateListShowingDialog ();
					}
					else {
						switch (e.Position) {
					case 0:
						mShare.Mode = ImportToChannelMode.Personnel;
						break;
					case 1:
						if (mShare.Institutions.Count > 1) {
							mShare.Mode = ImportToChannelMode.Institutions;
						} else {
							// With no institutions CurrentInstitution becomes null; with exactly
							// one it is chosen without showing the institution list.
							if (mShare.Institutions.Count == 0) {
								mShare.CurrentInstitution = null;
							}
							else {
								mShare.CurrentInstitution = mShare.Institutions [0];
							}
							mShare.Mode = ImportToChannelMode.Classes;
						}
						break;
					case 2:
						// The name lookup leaves Mode at Initial, so the reload below redraws the
						// start menu behind the dialog.
						OnRowImportByUserName ();
						break;
					default:
						break;
					}
					// The fetches of the next list run on a pool thread behind the progress dialog.
					UpdateListShowingDialog ();
					}
				break;
			case ImportToChannelMode.Institutions:
				mShare.Mode = ImportToChannelMode.Classes;
				// e.Position indexes Institutions, the list shown in this mode.
				mShare.CurrentInstitution = mShare.Institutions [e.Position];
				UpdateListShowingDialog ();
				break;
			case ImportToChannelMode.Personnel:
				break;
			case ImportToChannelMode.Pupils:
				break;
			default:
				break;
			}
		}

		#endregion  // Logic
	}
}
