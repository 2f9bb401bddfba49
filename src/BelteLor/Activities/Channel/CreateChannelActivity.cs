/*
 * Shows a form that either creates a new channel or edits an existing one, in edit mode when a
 * deserialized ChannelData extra is present. OnCreate binds the views, seeds a CreateChannel model
 * (mChannel) with presets chosen by the ChannelType extra, and builds the caption arrays used by
 * every option button. OnResume attaches the popup handlers, copies the edited channel into the
 * model once, and pushes the model into the views; OnPause detaches the handlers and saves the
 * typed text back into the model. Each popup writes one option into mChannel and refreshes its own
 * button caption. The options-menu action validates the form, sends the create or edit request on
 * a thread-pool thread, and returns to the UI thread to open the channel's media list or the
 * import screen.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Text.RegularExpressions;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Support.V4.App;
using NorleRio.Views;
using BelteLor.Data.Channel;
using Android.Views;
using Melrotia.Localization;

namespace BelteLor.Activities.Channel
{
	/// <summary>
	/// The screen is fixed to portrait orientation through the Activity attribute, so the layout is
	/// only ever built for that orientation.
	/// </summary>
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]			
	public class CreateChannelActivity : BaseActivity
	{
		/// <summary>
		/// Read once from the intent in OnCreate, where it only picks which preset block fills
		/// mChannel; nothing reads it after that.
		/// </summary>
		ChannelType mChannelType;
		/// <summary>
		/// Working model shared by every handler: popups write their choice here, the Update…Title
		/// methods read it to set captions, OnPause stores the typed text in it, and it is the
		/// payload of a create request.
		/// </summary>
		BelteLor.Data.Channel.CreateChannel mChannel;
		/// <summary>
		/// Null means create mode. When set, it changes the title, the menu item text and the
		/// progress text, fills mChannel on the first resume, and is the object sent by the edit
		/// request after the model's values are copied into it.
		/// </summary>
		BelteLor.Data.Channel.ChannelData mEditChannel;

		/// <summary>
		/// GroupName, Description and Password move between these fields and mChannel: into the
		/// fields in UpdateChannelAndPage, back into the model in OnPause and OnBtnCreateChannel.
		/// </summary>
		EditText mEditChannelName;
		EditText mEditChannelDescription;
		EditText mEditChannelPassword;

		ImageButton mBtnHintChannelPassword;

		TextView mTxtChannelName;
		TextView mTxtChannelDescription;
		TextView mTxtChannelPassword;

		/// <summary>
		/// Each setting has a TextView caption above it and a Button that shows the current choice
		/// and opens a popup; the ImageButton beside it opens a hint dialog.
		/// </summary>
		TextView mTxtGroupType;
		TextView mTxtIsolateMember;

		Button mBtnGroupType;
		Button mBtnIsolateMember;

		ImageButton mBtnHintGroupType;
		ImageButton mBtnHintIsolateMember;


		TextView mTxtVideoUploadType;
		TextView mTxtHideMembersList;

		Button mBtnVideoUploadType;
		Button mBtnHideMembersList;

		ImageButton mBtnHintVideoUploadType;
		ImageButton mBtnHintHideMembersList;

		TextView mTxtHideSharing;
		TextView mTxtForum;

		Button mBtnHideSharing;
		Button mBtnForum;

		ImageButton mBtnHintHideSharing;
		ImageButton mBtnHintForum;

		/// <summary>
		/// The index order in each array is a contract shared by the popup item ids and the
		/// Update…Title methods; for example mGroupTypeNames[1], popup item id 1 and
		/// GroupType.PrivateOwnerApproval all belong together, so reordering the labels means
		/// changing all three places.
		/// </summary>
		string[] mGroupTypeNames;
		string[] mVideoUploadTypeNames;
		string[] mForumUploadTypeNames;
		/// <summary>
		/// mIsolateMember index 0 stands for IsolateMember false and index 1 for true; mHideSharing
		/// index 0 stands for ShowSharing true; mHideMembersList indexes 0 to 2 stand for Yes, No
		/// and JustAdminsCanSee.
		/// </summary>
		string[] mIsolateMember;
		string[] mHideSharing;
		string[] mHideMembersList;

		/// <summary>
		/// Builds the whole form once per activity instance. Click handlers for the option buttons
		/// are not attached here but in OnResume, while the hint buttons get their handlers here
		/// for the activity's lifetime.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{			
			base.OnCreate(bundle);

			// The layout must be inflated before any FindViewById call below, since those look up
			// views inside it.
			SetContentView(Resource.Layout.CreateChannel);
			
			Title = TextManager.Current.Get("BelteLor.App.CreateChannel", "HeadTitle");
			ActionBar.SetDisplayShowHomeEnabled(false);		
			ActionBar.SetHomeButtonEnabled(false);
			ActionBar.SetDisplayHomeAsUpEnabled(false);

			// A non-null result switches the activity to edit mode; the localized head title set
			// just before is then replaced by a fixed title.
			mEditChannel = BelteLor.Data.Channel.ChannelData.DeserializeChannelData(Intent.GetStringExtra("ChannelData"));

			if (mEditChannel != null)
			{
                Title = "Rediger kanal";
			}
				
			// A missing extra means Private. No default case exists in the switch below, so an
			// unmatched value leaves mChannel's option fields at their defaults.
			mChannelType = (ChannelType)Intent.GetIntExtra("ChannelTypeKey", (int)ChannelType.Private);
            
			// The captions set in these pairs are literal strings, while the hints on the edit
			// fields come from TextManager.
			mTxtChannelName = FindViewById<TextView>(Resource.Id.txt_create_channel_name);
            mTxtChannelName.Text = "Indtast kanalens navn";
			mEditChannelName = FindViewById<EditText>(Resource.Id.edt_create_channel_name);
            mEditChannelName.Hint = TextManager.Current.Get("BelteLor.App.CreateChannel", "FieldChannelName");

			mTxtChannelDescription = FindViewById<TextView>(Resource.Id.txt_create_channel_description);
            mTxtChannelDescription.Text = "Indtast kanalens beskrivelse";
			mEditChannelDescription = FindViewById<EditText>(Resource.Id.edt_create_channel_description);
            mEditChannelDescription.Hint = TextManager.Current.Get("BelteLor.App.CreateChannel", "FieldChannelDescription");

			mTxtChannelPassword = FindViewById<TextView>(Resource.Id.txt_create_channel_password);
            mTxtChannelPassword.Text = "Forældre/familielogin - password (valgfrit)";
			mEditChannelPassword = FindViewById<EditText>(Resource.Id.edt_create_channel_password);
            mEditChannelPassword.Hint = "Forældre/familielogin – password";

			mBtnHintChannelPassword = FindViewById<ImageButton>(Resource.Id.btn_create_channel_hint_password);
            // Hint handlers are lambdas added once and never removed, which is harmless here
            // because OnCreate runs once per instance; every hint button routes to OnBtnHint with
            // its own Hint value.
            mBtnHintChannelPassword.Click += (sender, args) => OnBtnHint(Hint.Password);

			mTxtGroupType = FindViewById<TextView>(Resource.Id.txt_create_channel_group_type);

			mTxtIsolateMember = FindViewById<TextView>(Resource.Id.txt_create_channel_isolate_member);

			// On tablets the section captions get an extra suffix; the button captions set further
			// down are the same on both form factors.
			if (IsTablet)
			{				
				mTxtGroupType.Text = TextManager.Current.Get("BelteLor.App.CreateChannel", "Access") + " (tilpas evt her)";				
				mTxtIsolateMember.Text = "Medlemsudgivelser (tilpas evt her)";
			}
			else
			{				
				mTxtGroupType.Text = TextManager.Current.Get("BelteLor.App.CreateChannel", "Access");
				mTxtIsolateMember.Text = "Medlemsudgivelser";
			}

			mBtnGroupType = FindViewById<Button>(Resource.Id.btn_create_channel_group_type);
			// The button starts with the same text as the section caption. This placeholder stays
			// only if UpdateGroupTypeButtonTitle finds no matching GroupType, and
			// OnBtnCreateChannel treats a button still showing it as an unset choice.
			mBtnGroupType.Text = TextManager.Current.Get("BelteLor.App.CreateChannel", "Access");

			mBtnIsolateMember = FindViewById<Button>(Resource.Id.btn_create_channel_isolate_member);
            // This placeholder is never checked during validation, because IsolateMember is a bool
            // and UpdateIsolateMemberButtonTitle always replaces the caption.
            mBtnIsolateMember.Text = "Medlemsudgivelser";

			mBtnHintGroupType = FindViewById<ImageButton>(Resource.Id.btn_create_channel_hint_group_type);
            mBtnHintGroupType.Click += (sender, args) => OnBtnHint(Hint.Group);

			mBtnHintIsolateMember = FindViewById<ImageButton>(Resource.Id.btn_create_channel_hint_isolate_member);
            mBtnHintIsolateMember.Click += (sender, args) => OnBtnHint(Hint.IsolateMember);

			mTxtVideoUploadType = FindViewById<TextView>(Resource.Id.txt_create_channel_video_upload);
			mTxtHideMembersList = FindViewById<TextView>(Resource.Id.txt_create_channel_hide_members);

			if (IsTablet)
			{				
				mTxtVideoUploadType.Text = TextManager.Current.Get("BelteLor.App.CreateChannel", "VideoUploads") + " (tilpas evt her)";
				mTxtHideMembersList.Text = "Vis avatarer i kanalen (tilpas evt her)";
			}
			else
			{				
                mTxtVideoUploadType.Text = TextManager.Current.Get("BelteLor.App.CreateChannel", "VideoUploads");
                mTxtHideMembersList.Text = "Vis avatarer";
			}

			mBtnVideoUploadType = FindViewById<Button>(Resource.Id.btn_create_channel_video_upload);
			// Placeholder compared against in OnBtnCreateChannel; a VideoUploadType outside the
			// three handled cases leaves it in place and blocks submission.
			mBtnVideoUploadType.Text = TextManager.Current.Get("BelteLor.App.CreateChannel", "VideoUploads");
			mBtnHideMembersList = FindViewById<Button>(Resource.Id.btn_create_channel_hide_members);
            mBtnHideMembersList.Text = "Vis avatarer i kanalen";

			mBtnHintVideoUploadType = FindViewById<ImageButton>(Resource.Id.btn_create_channel_hint_videotype);
            mBtnHintVideoUploadType.Click += (sender, args) => OnBtnHint(Hint.VideoUpload);

			mBtnHintHideMembersList = FindViewById<ImageButton>(Resource.Id.btn_create_channel_hint_hide_members);
            mBtnHintHideMembersList.Click += (sender, args) => OnBtnHint(Hint.HideMembersList);

			mTxtHideSharing = FindViewById<TextView>(Resource.Id.txt_create_channel_hide_sharing);
			mTxtForum = FindViewById<TextView>(Resource.Id.txt_create_channel_forum);

			if (IsTablet)
			{				
                mTxtHideSharing.Text = "Vis deling (tilpas evt her)";
                mTxtForum.Text = TextManager.Current.Get("BelteLor.App.CreateChannel", "Shoutbox") + " (tilpas evt her)";
			}
			else
			{
                mTxtHideSharing.Text = "Vis deling";
                mTxtForum.Text = TextManager.Current.Get("BelteLor.App.CreateChannel", "Shoutbox");
			} 
			
			mBtnHideSharing = FindViewById<Button>(Resource.Id.btn_create_channel_hide_sharing);
            mBtnHideSharing.Text = "Vis deling";
			mBtnForum = FindViewById<Button>(Resource.Id.btn_create_channel_forum);
			// Placeholder compared against in OnBtnCreateChannel; it stays only when
			// ForumUploadType is neither Immediate nor OwnerOnly.
			mBtnForum.Text = TextManager.Current.Get("BelteLor.App.CreateChannel", "Shoutbox");

			mBtnHintHideSharing = FindViewById<ImageButton>(Resource.Id.btn_create_channel_hint_hide_sharing);
            mBtnHintHideSharing.Click += (sender, args) => OnBtnHint(Hint.ShowSharing);

			mBtnHintForum = FindViewById<ImageButton>(Resource.Id.btn_create_channel_hint_forum);
            mBtnHintForum.Click += (sender, args) => OnBtnHint(Hint.ForumUpload);


			// GroupName is not assigned here, and OnResume relies on it still being unset to
			// detect the first resume in edit mode; the description gets a starting text that the
			// user can overwrite.
			mChannel = new BelteLor.Data.Channel.CreateChannel();
            mChannel.Description = "Dette er vores kanal på Beltelor...";


			// The presets differ only in a few fields. Public uses open access, Class uses owner
			// approval, Private uses invite access with an owner-only forum, and Assignment adds
			// isolated members, no sharing and an admin-only member list. AllowPodcast is false in
			// every case, and in edit mode OnResume overwrites all of these values.
			switch (mChannelType)
			{
			case ChannelType.Public:

				mChannel.GroupType = BelteLor.Data.Channel.GroupType.Public;
				mChannel.VideoUploadType = BelteLor.Data.Channel.VideoUploadType.Immediate;
				mChannel.ForumUploadType = BelteLor.Data.Channel.ForumUploadType.Immediate;
				mChannel.IsolateMember = false;
				mChannel.AllowPodcast = false;
				mChannel.ShowSharing = true;
				mChannel.HideMembersList = HideMembersList.Yes;
				break;

			case ChannelType.Class:

				mChannel.GroupType = BelteLor.Data.Channel.GroupType.PrivateOwnerApproval;
				mChannel.VideoUploadType = BelteLor.Data.Channel.VideoUploadType.Immediate;
				mChannel.ForumUploadType = BelteLor.Data.Channel.ForumUploadType.Immediate;
				mChannel.IsolateMember = false;
				mChannel.AllowPodcast = false;
				mChannel.ShowSharing = true;
				mChannel.HideMembersList = HideMembersList.Yes;
				break;

			case ChannelType.Private:

				mChannel.GroupType = BelteLor.Data.Channel.GroupType.PrivateOwnerInvite;
				mChannel.VideoUploadType = BelteLor.Data.Channel.VideoUploadType.Immediate;
				mChannel.ForumUploadType = BelteLor.Data.Channel.ForumUploadType.OwnerOnly;
				mChannel.IsolateMember = false;
				mChannel.AllowPodcast = false;
				mChannel.ShowSharing = true;
				mChannel.HideMembersList = HideMembersList.Yes;
				break;


			case ChannelType.Assignment:

				mChannel.GroupType = BelteLor.Data.Channel.GroupType.PrivateOwnerApproval;
				mChannel.VideoUploadType = BelteLor.Data.Channel.VideoUploadType.Immediate;
				mChannel.ForumUploadType = BelteLor.Data.Channel.ForumUploadType.OwnerOnly;
				mChannel.IsolateMember = true;
				mChannel.AllowPodcast = false;
				mChannel.ShowSharing = false;
				mChannel.HideMembersList = HideMembersList.JustAdminsCanSee;
				break;
			}


			// One list is reused for all six arrays; ToArray gives each array its own copy, so the
			// Clear calls in between do not empty the arrays already built.
			List<string> labels = new List<string>();

			// These three keys, in this order, give indexes 0, 1 and 2, matching Public,
			// PrivateOwnerApproval and PrivateOwnerInvite in UpdateGroupTypeButtonTitle and
			// OnBtnGroupType.
			labels.Add(TextManager.Current.Get("BelteLor.App.CreateChannel", "GroupTypeName1"));
      		labels.Add(TextManager.Current.Get("BelteLor.App.CreateChannel", "GroupTypeName2"));
      		labels.Add(TextManager.Current.Get("BelteLor.App.CreateChannel", "GroupTypeName3"));	
			mGroupTypeNames = labels.ToArray();

			labels.Clear();
			labels.Add(TextManager.Current.Get("BelteLor.App.CreateChannel", "VideoUploadTypeName1"));
			labels.Add(TextManager.Current.Get("BelteLor.App.CreateChannel", "VideoUploadTypeName2"));
			labels.Add(TextManager.Current.Get("BelteLor.App.CreateChannel", "VideoUploadTypeName3"));
			mVideoUploadTypeNames = labels.ToArray();

			labels.Clear();
			// Only two forum labels exist, matching the two ForumUploadType values that the forum
			// popup and its title updater handle.
			labels.Add(TextManager.Current.Get("BelteLor.App.CreateChannel", "ForumUploadTypeName1"));
			labels.Add(TextManager.Current.Get("BelteLor.App.CreateChannel", "ForumUploadTypeName2"));
			mForumUploadTypeNames = labels.ToArray();

			labels.Clear();
			// These three arrays use literal captions instead of TextManager lookups; mHideSharing
			// and mHideMembersList begin with the same two words but are bound to different model
			// fields.
			labels.Add("Synlige for alle");
            labels.Add("Ikke synlige");
			mIsolateMember = labels.ToArray();

			labels.Clear();
			labels.Add("Ja");
            labels.Add("Nej");
			mHideSharing = labels.ToArray();

			labels.Clear();
			labels.Add("Ja");
            labels.Add("Nej");
			// The third entry is the caption for HideMembersList.JustAdminsCanSee.
			labels.Add("Kun admin kan se");
			mHideMembersList = labels.ToArray();
		}

		/// <summary>
		/// Runs after OnCreate and after every return to the screen. It attaches the click
		/// handlers, loads the edited channel once, and then redraws the form from mChannel.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();

			// Each += here is paired with a -= in OnPause. Without that pairing, every resume
			// would add another subscription, and one click would then open several popups.
			mBtnGroupType.Click += OnBtnGroupType;
			mBtnIsolateMember.Click += OnBtnIsolateMember;

			mBtnVideoUploadType.Click += OnBtnVideoUploadType;
			mBtnHideMembersList.Click += OnBtnHideMembersList;

			mBtnForum.Click += OnBtnForum;
			mBtnHideSharing.Click += OnBtnHideSharing;

			// The stored channel's values fill mChannel on the first resume only, while GroupName is
			// still unset; later resumes keep what the user changed, which OnPause saved into
			// mChannel. The type presets from OnCreate therefore apply only when creating a new
			// channel.
			if (mEditChannel != null && mChannel.GroupName == null)
			{
				mChannel.AllowPodcast = mEditChannel.AllowPodcast;
				mChannel.Description = mEditChannel.Description;
				mChannel.ForumUploadType = mEditChannel.ForumUploadType;
				mChannel.GroupName = mEditChannel.Name;
				mChannel.GroupType = mEditChannel.GroupType;
				mChannel.HideMembersList = mEditChannel.HideMembersList;
				mChannel.IsolateMember = mEditChannel.IsolateMember;
				mChannel.Password = mEditChannel.Password;
				mChannel.ShowSharing = mEditChannel.ShowSharing;				
				mChannel.VideoUploadType = mEditChannel.VideoUploadType;
			}

			// Overwrites the edit fields with the model, so on the first resume in create mode the
			// name and password fields are filled from mChannel's unset values and the description
			// gets its starting text.
			UpdateChannelAndPage();
		}

		/// <summary>
		/// Leaving the screen detaches the option handlers, so no popup can open while the activity
		/// is not in the foreground.
		/// </summary>
		protected override void OnPause()
		{
			base.OnPause();

			mBtnGroupType.Click -= OnBtnGroupType;
			mBtnIsolateMember.Click -= OnBtnIsolateMember;

			mBtnVideoUploadType.Click -= OnBtnVideoUploadType;
			mBtnHideMembersList.Click -= OnBtnHideMembersList;

			mBtnForum.Click -= OnBtnForum;
			mBtnHideSharing.Click -= OnBtnHideSharing;

			// The typed texts are kept in mChannel, so that OnResume puts them back into the form.
			mChannel.GroupName = mEditChannelName.Text;
			mChannel.Description = mEditChannelDescription.Text;
			mChannel.Password = mEditChannelPassword.Text;
		}

		/// <summary>
		/// The menu item title depends on the mode, following mEditChannel just as the window title
		/// and the progress text do.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.CreateChannelMenu, menu);

			if (mEditChannel != null)
			{
				menu.FindItem(Resource.Id.menu_create_channel_create).SetTitle("Rediger kanal");
			}
			else
			{
				menu.FindItem(Resource.Id.menu_create_channel_create).SetTitle("Opret kanal");
			}

			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// Only the create/save item is handled here; returning true marks it consumed, and every
		/// other item goes to the base class.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
			case Resource.Id.menu_create_channel_create:

				OnBtnCreateChannel();
				return true;
			}

			return base.OnOptionsItemSelected(item);

		}

		/// <summary>
		/// Copies the whole model into the view: three text fields and six option buttons. Each
		/// updater touches a different button, so the order of the calls does not matter. It is
		/// only called from OnResume.
		/// </summary>
		void UpdateChannelAndPage()
		{
			mEditChannelName.Text = mChannel.GroupName;
			mEditChannelDescription.Text = mChannel.Description;
			mEditChannelPassword.Text = mChannel.Password;
			UpdateHideMembersListButtonTitle();
			UpdateHideSharingButtonTitle();
			UpdateIsolateMemberButtonTitle();
			UpdateForumUploadTypeButtonTitle();
			UpdateGroupTypeButtonTitle();
			UpdateVideoUploadTypeButtonTitle();
		}

		/// <summary>
		/// There is no default case, so a GroupType outside these three leaves the button's earlier
		/// text, which may be the placeholder that validation rejects.
		/// </summary>
		void UpdateGroupTypeButtonTitle()
		{
			switch (mChannel.GroupType)
			{
			case BelteLor.Data.Channel.GroupType.Public:
				mBtnGroupType.Text = mGroupTypeNames[0];
				break;
			case BelteLor.Data.Channel.GroupType.PrivateOwnerApproval:
				mBtnGroupType.Text = mGroupTypeNames[1];
				break;
			case BelteLor.Data.Channel.GroupType.PrivateOwnerInvite:
				mBtnGroupType.Text = mGroupTypeNames[2];
				break;
			}
		}

		void UpdateVideoUploadTypeButtonTitle()
		{
			switch (mChannel.VideoUploadType)
			{
			case BelteLor.Data.Channel.VideoUploadType.Immediate:
				mBtnVideoUploadType.Text = mVideoUploadTypeNames[0];
				break;
			case BelteLor.Data.Channel.VideoUploadType.OwnerApprove:
				mBtnVideoUploadType.Text = mVideoUploadTypeNames[1];
				break;
			case BelteLor.Data.Channel.VideoUploadType.OwnerOnly:
				mBtnVideoUploadType.Text = mVideoUploadTypeNames[2];
				break;
			}
		}

		/// <summary>
		/// Only two forum values are mapped. Any other ForumUploadType leaves the placeholder
		/// caption, and submitting then stops with the shoutbox error message.
		/// </summary>
		void UpdateForumUploadTypeButtonTitle()
		{
			switch (mChannel.ForumUploadType)
			{
			case BelteLor.Data.Channel.ForumUploadType.Immediate:
				mBtnForum.Text = mForumUploadTypeNames[0];
				break;
			case BelteLor.Data.Channel.ForumUploadType.OwnerOnly:
				mBtnForum.Text = mForumUploadTypeNames[1];
				break;
			}
		}

		/// <summary>
		/// IsolateMember true selects index 1 and false selects index 0, the same mapping the
		/// isolate-member popup uses for its item ids.
		/// </summary>
		void UpdateIsolateMemberButtonTitle()
		{
			if (mChannel.IsolateMember)
			{
				mBtnIsolateMember.Text = mIsolateMember[1];
			}
			else
			{
				mBtnIsolateMember.Text = mIsolateMember[0];
			}
		}

		/// <summary>
		/// mHideSharing[0] is shown when ShowSharing is true and [1] when it is false, matching
		/// popup item ids 0 and 1.
		/// </summary>
		void UpdateHideSharingButtonTitle()
		{
			if (mChannel.ShowSharing)
			{
				mBtnHideSharing.Text = mHideSharing[0];
			}
			else
			{
				mBtnHideSharing.Text = mHideSharing[1];
			}
		}

		/// <summary>
		/// Each of the three HideMembersList values picks the label at the same index the popup
		/// uses for that value.
		/// </summary>
		void UpdateHideMembersListButtonTitle()
		{
			switch (mChannel.HideMembersList)
			{
			case HideMembersList.Yes:
				mBtnHideMembersList.Text = mHideMembersList[0];
				break;
			case HideMembersList.No:
				mBtnHideMembersList.Text = mHideMembersList[1];
				break;
			case HideMembersList.JustAdminsCanSee:
				mBtnHideMembersList.Text = mHideMembersList[2];
				break;
			}
		}

		/// <summary>
		/// The title starts as the localized generic hint title and is replaced only for the
		/// settings hints; Public, Class, Private and AllowPodcast keep the generic title. A Hint
		/// with no matching case shows the generic title with an empty message.
		/// </summary>
		void OnBtnHint(Hint hint)
		{
			string title =  TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertTitle");
			string message = string.Empty;

			switch (hint)
			{
				case Hint.Public:					
					message = TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertPublic");
					break;

				case Hint.Class:
					message = TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertClass");
					break;

				case Hint.Private:					
					message = TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertPrivate");
					break;

				case Hint.Group:
					title = "Tilgængelighed";
					message = TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertGroup");
					break;

				case Hint.VideoUpload:
					title = "Video uploads";
                    message = TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertVideoUpload");
					break;
					
				case Hint.ForumUpload:
					title = "Shoutbox";
					message = TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertForumUpload");
					break;

				case Hint.AllowPodcast:					
                    message = TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertAllowPodcast");
					break;

				case Hint.Password:					
                    title = "Forældre/familielogin - password";
                    message = "Her kan du give kanalen et password som fx forældre kan åbne kanalen med (dette er valgfrit).\n\nDu finder kanalens webadresselink via indstillingsknappen i højre hjørne på kanalsiden. Den kopierer du og sender til forældrene – sammen med kanalens password.";
					break;

				case Hint.IsolateMember:					
					title = "Medlemsudgivelser";
                    message = "Det er her du vælger om medlemmerne i kanalen skal kunne se hinandens udgivelser/uploads. \n\t\t\t\t\t\nIndstillingen er automatisk \"Ikke synlige\" i afleveringskanaltypen.";
					break;

				case Hint.ShowSharing:					
					title = "Vis deling";
                    message = "\"Ja\" betyder at kanalens medlemmer kan downloade video og billeder til kamerarullen (iOS). Både egne og andres medier. \nPå web vil man også se en delingsknap der indeholder link, embed, download og QRtag.\n\nDog kan deling ikke ses på andres medier, hvis man har valgt at medlemsudgivelser ikke er synlige.";
					break;

				case Hint.HideMembersList:					
					title = "Vix avatarer";
                    message = "Denne indstilling vedrører om man kan se andre medlemmers avatar/profilbillede/navn i kanalen. \n\t\t\t\t\t\nHar man valgt at medlemsudgivelser \"ikke er synlige\" (standard ved afleveingskanalen) anbefaler vi indstillingen \"Kun admin kan se\". \n\nEllers anbefaler vi \"Ja\", f.eks. ved offentlige og klassekanaler.";
					break;

			}

			ShowAlertDialog(title, message);
		}

		/// <summary>
		/// A new popup is built on every click. The item id given to Menu.Add, not the row
		/// position, is what the click handler switches on to pick the GroupType.
		/// </summary>
		void OnBtnGroupType(object sender, System.EventArgs e)
		{
			PopupMenu popup = new PopupMenu(this, mBtnGroupType);
			popup.Menu.Add(0, 0, 0, new Java.Lang.String(mGroupTypeNames[0]));
			popup.Menu.Add(0, 1, 0, new Java.Lang.String(mGroupTypeNames[1]));
			popup.Menu.Add(0, 2, 0, new Java.Lang.String(mGroupTypeNames[2]));

			// The choice goes straight into mChannel, so it survives a pause and resume: OnResume
			// redraws from the model and does not reapply the presets.
			popup.MenuItemClick += (sender, e) => 
			{
				switch (e.Item.ItemId)
				{
				case 0:
					mChannel.GroupType = BelteLor.Data.Channel.GroupType.Public;
					break;
				case 1:
					mChannel.GroupType = BelteLor.Data.Channel.GroupType.PrivateOwnerApproval;
					break;
				case 2:
					mChannel.GroupType = BelteLor.Data.Channel.GroupType.PrivateOwnerInvite;
					break;
				}

				UpdateGroupTypeButtonTitle();
			};

			popup.Show();
		}

		/// <summary>
		/// Two-item popup: item id 0 clears IsolateMember and id 1 sets it, using the same index
		/// mapping as UpdateIsolateMemberButtonTitle.
		/// </summary>
		void OnBtnIsolateMember(object sender, System.EventArgs e)
		{
			PopupMenu popup = new PopupMenu(this, mBtnIsolateMember);
			popup.Menu.Add(0, 0, 0, new Java.Lang.String(mIsolateMember[0]));
			popup.Menu.Add(0, 1, 0, new Java.Lang.String(mIsolateMember[1]));			

			popup.MenuItemClick += (sender, e) => 
			{
				switch (e.Item.ItemId)
				{
				case 0:
					mChannel.IsolateMember = false;
					break;
				case 1:
					mChannel.IsolateMember = true;
					break;
				}

				UpdateIsolateMemberButtonTitle();
			};

			popup.Show();
		}

		/// <summary>
		/// Three-item popup mapping ids 0, 1 and 2 to Immediate, OwnerApprove and OwnerOnly.
		/// Choosing any item replaces the placeholder caption, so the video upload check in
		/// OnBtnCreateChannel then passes.
		/// </summary>
		void OnBtnVideoUploadType(object sender, System.EventArgs e)
		{
			PopupMenu popup = new PopupMenu(this, mBtnVideoUploadType);
			popup.Menu.Add(0, 0, 0, new Java.Lang.String(mVideoUploadTypeNames[0]));
			popup.Menu.Add(0, 1, 0, new Java.Lang.String(mVideoUploadTypeNames[1]));
			popup.Menu.Add(0, 2, 0, new Java.Lang.String(mVideoUploadTypeNames[2]));

			popup.MenuItemClick += (sender, e) => 
			{
				switch (e.Item.ItemId)
				{
				case 0:
					mChannel.VideoUploadType = BelteLor.Data.Channel.VideoUploadType.Immediate;
					break;
				case 1:
					mChannel.VideoUploadType = BelteLor.Data.Channel.VideoUploadType.OwnerApprove;
					break;
				case 2:
					mChannel.VideoUploadType = BelteLor.Data.Channel.VideoUploadType.OwnerOnly;
					break;
				}

				UpdateVideoUploadTypeButtonTitle();
			};

			popup.Show();
		}

		/// <summary>
		/// Three-item popup mapping ids 0, 1 and 2 to Yes, No and JustAdminsCanSee, in the order of
		/// mHideMembersList.
		/// </summary>
		void OnBtnHideMembersList(object sender, System.EventArgs e)
		{
			PopupMenu popup = new PopupMenu(this, mBtnHideMembersList);
			popup.Menu.Add(0, 0, 0, new Java.Lang.String(mHideMembersList[0]));
			popup.Menu.Add(0, 1, 0, new Java.Lang.String(mHideMembersList[1]));
			popup.Menu.Add(0, 2, 0, new Java.Lang.String(mHideMembersList[2]));
			
			popup.MenuItemClick += (sender, e) => 
			{
				switch (e.Item.ItemId)
				{
				case 0:
					mChannel.HideMembersList = HideMembersList.Yes;
					break;
				case 1:
					mChannel.HideMembersList = HideMembersList.No;
					break;
				case 2:
					mChannel.HideMembersList = HideMembersList.JustAdminsCanSee;
					break;
				}

				UpdateHideMembersListButtonTitle();
			};

			popup.Show();
		}

		/// <summary>
		/// Item id 0 sets ShowSharing to true and id 1 sets it to false, so the first label means
		/// that sharing is shown.
		/// </summary>
		void OnBtnHideSharing(object sender, System.EventArgs e)
		{
			PopupMenu popup = new PopupMenu(this, mBtnHideSharing);
			popup.Menu.Add(0, 0, 0, new Java.Lang.String(mHideSharing[0]));
			popup.Menu.Add(0, 1, 0, new Java.Lang.String(mHideSharing[1]));
		
			popup.MenuItemClick += (sender, e) => 
			{
				switch (e.Item.ItemId)
				{
				case 0:
					mChannel.ShowSharing = true;
					break;
				case 1:
					mChannel.ShowSharing = false;
					break;
				}

				UpdateHideSharingButtonTitle();
			};

			popup.Show();
		}

		/// <summary>
		/// Two-item popup for the forum setting; choosing either item replaces the placeholder
		/// caption that validation looks for.
		/// </summary>
		void OnBtnForum(object sender, System.EventArgs e)
		{
			PopupMenu popup = new PopupMenu(this, mBtnForum);
			popup.Menu.Add(0, 0, 0, new Java.Lang.String(mForumUploadTypeNames[0]));
			popup.Menu.Add(0, 1, 0, new Java.Lang.String(mForumUploadTypeNames[1]));

			popup.MenuItemClick += (sender, e) => 
			{
				switch (e.Item.ItemId)
				{
				case 0:
					mChannel.ForumUploadType = BelteLor.Data.Channel.ForumUploadType.Immediate;
					break;
				case 1:
					mChannel.ForumUploadType = BelteLor.Data.Channel.ForumUploadType.OwnerOnly;
					break;
				}

				UpdateForumUploadTypeButtonTitle();
			};

			popup.Show();
		}

		/// <summary>
		/// Reads the form into the model, validates it, and then runs either the edit or the create
		/// request off the UI thread. The three texts are copied first, so the request uses what is
		/// currently typed even though OnPause has not run.
		/// </summary>
		void OnBtnCreateChannel()
		{			
			mChannel.GroupName = mEditChannelName.Text;
			mChannel.Description = mEditChannelDescription.Text;
			mChannel.Password = mEditChannelPassword.Text;

            string alertErrorTitle = TextManager.Current.Get("BelteLor.App.CreateChannel", "CreateChannelErrorTitle");
			string alertErrorMessage = string.Empty;

			// Only the first failing check sets a message. The regex allows ASCII letters, Æ Ø Å
			// in both cases, digits, space, underscore and hyphen; because of the * it also
			// matches an empty name, which the next check catches. For example "Klasse 7B" passes,
			// while "7B!" fails on the exclamation mark.
			Regex regex = new Regex(@"^[a-zA-ZÆØÅæøå0-9 _-]*$");

			if (!regex.IsMatch(mChannel.GroupName))
			{
				alertErrorMessage = TextManager.Current.Get("BelteLor.App.CreateChannel", "CreateChannelErrorIllegalChars");
			}
			else if (string.IsNullOrEmpty(mChannel.GroupName) || mChannel.GroupName.Length < 1)
			{
				alertErrorMessage = TextManager.Current.Get("BelteLor.App.CreateChannel", "CreateChannelErrorShortName");
			}
			else if (string.IsNullOrEmpty(mChannel.Description) || mChannel.Description.Length < 1)
			{
				alertErrorMessage = TextManager.Current.Get("BelteLor.App.CreateChannel", "CreateChannelErrorShortDescription");
			}
            else if (mBtnForum.Text.ToLower() == TextManager.Current.Get("BelteLor.App.CreateChannel", "Shoutbox").ToLower())
			{
                alertErrorMessage = TextManager.Current.Get("BelteLor.App.CreateChannel", "CreateChannelErrorShoutbox");
			}
            else if (mBtnGroupType.Text.ToLower() == TextManager.Current.Get("BelteLor.App.CreateChannel", "Access").ToLower())
			{
                alertErrorMessage = TextManager.Current.Get("BelteLor.App.CreateChannel", "CreateChannelErrorAccess");
			}
			else if (mBtnVideoUploadType.Text.ToLower() == TextManager.Current.Get("BelteLor.App.CreateChannel", "VideoUploads").ToLower())
			{
                alertErrorMessage = TextManager.Current.Get("BelteLor.App.CreateChannel", "CreateChannelErrorVideoUpload");
			}
			
			// Any message aborts before the progress dialog or the request, so the user stays on
			// the form with the entered values.
			if (!string.IsNullOrEmpty(alertErrorMessage))
			{
				ShowAlertDialog(alertErrorTitle, alertErrorMessage);									
				return;
			}

			string progressDialogMessage = "Opretter kanal...";

			if (mEditChannel != null)
			{
				progressDialogMessage = "Gemmer kanal...";
			}

			// The progress dialog stays up until the matching finish callback dismisses it on the
			// UI thread.
			ProgressDialog dialog = ProgressDialog.Show (this, MainApplication.TextManager.Get ("BelteLor.App.Dialog", "TitlePleaseWait"), progressDialogMessage);
			dialog.Show();

			// The request runs on a thread-pool thread and reads mChannel there. Dismissing the
			// dialog and starting activities are posted back through RunOnUiThread, because views
			// may only be touched on the UI thread.
			ThreadPool.QueueUserWorkItem(state =>
			{
				// In edit mode the model's values are copied onto the deserialized ChannelData, so
				// the edit request sends the original object, including its Id and Url, with the
				// new settings.
				if (mEditChannel != null)
				{
					mEditChannel.AllowPodcast = mChannel.AllowPodcast;
					mEditChannel.Description = mChannel.Description;
					mEditChannel.ForumUploadType = mChannel.ForumUploadType;
					mEditChannel.Name = mChannel.GroupName;
					mEditChannel.GroupType = mChannel.GroupType;
					mEditChannel.HideMembersList = mChannel.HideMembersList;
					mEditChannel.IsolateMember = mChannel.IsolateMember;
					mEditChannel.Password = mChannel.Password;
					mEditChannel.ShowSharing = mChannel.ShowSharing;				
					mEditChannel.VideoUploadType = mChannel.VideoUploadType;

					bool result = BelteLor.Data.DataManager.Instance.RequestEditChannel(mEditChannel);

					RunOnUiThread(() =>
					{
						// Any exception from Dismiss is swallowed, so the finish handler after it
						// always runs.
						try
						{
							dialog.Dismiss();
						}
						catch
						{						
						}

						EditChannelFinished(result);
					});

				}
				else
				{
                    // In create mode the result carries an Error text; CreateChannelFinished reads
                    // the channel id and url from it only when Error is null or empty.
                    BelteLor.Data.Channel.CreateChannelResult result = BelteLor.Data.DataManager.Instance.RequestCreateChannel(mChannel);

					RunOnUiThread(() =>
					{
						try
						{
							dialog.Dismiss();
						}
						catch
						{						
						}

						CreateChannelFinished(result);
					});
				}
			});			
		}

		/// <summary>
		/// On success, builds a ChannelData for the media list from the edited channel's Id and
		/// Url, the current login's user id, the texts read again from the edit fields, and the
		/// option values in mChannel.
		/// </summary>
		void EditChannelFinished(bool result)
		{
			if (result)
			{
				int channelId = mEditChannel.Id;
				string channelName = mEditChannelName.Text;
				string channelDescription = mEditChannelDescription.Text;
				string channelPassword = mEditChannelPassword.Text;

				// Only the name is normalized, from null to an empty string; the description and
				// password are passed on as read.
				if (string.IsNullOrEmpty(channelName))
				{
					channelName = string.Empty;
				}

				ChannelData channelData = new ChannelData();
				channelData.Id = channelId;
				channelData.Url = mEditChannel.Url;
				channelData.OwnerId = BelteLor.Data.DataManager.Instance.CurrentLogin.UserId;
				channelData.Name = channelName;
				channelData.Description = channelDescription;
				channelData.Password = channelPassword;
				channelData.GroupType = mChannel.GroupType;
				channelData.VideoUploadType = mChannel.VideoUploadType;
				channelData.ForumUploadType = mChannel.ForumUploadType;
				channelData.IsolateMember = mChannel.IsolateMember;
				channelData.ShowSharing = mChannel.ShowSharing;				
				channelData.HideMembersList = mChannel.HideMembersList;


				var intent = new Intent(this, typeof(BelteLor.Activities.Media.MediaListActivity));
				intent.PutExtra("ChannelData", ChannelData.SerializeChannelData(channelData));
				// With ClearTop, an existing MediaListActivity in the task has the activities
				// above it, including this form, removed, so Back does not return to the form.
				intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
				this.StartActivity(intent);
			}
			else
			{				
				// On failure the form stays open with its values, so the user can try saving
				// again.
				ShowErrorAlertDialog("Kunne ikke opdatere kanalen, prøv igen senere.");
			}
		}

        /// <summary>
        /// Success is decided only by an empty Error; the channel id and url then come from the
        /// result, and the other fields come from the form and mChannel, as in EditChannelFinished.
        /// </summary>
        void CreateChannelFinished(BelteLor.Data.Channel.CreateChannelResult result)
		{
			if (string.IsNullOrEmpty(result.Error))
			{				
				int channelId = result.ChannelId;

				var channelName = mEditChannelName.Text;
				var channelDescription = mEditChannelDescription.Text;
				var channelPassword = mEditChannelPassword.Text;

				if (string.IsNullOrEmpty(channelName))
				{
					channelName = string.Empty;
				} 

				ChannelData channelData = new ChannelData();
				channelData.Id = channelId;
				channelData.Url = result.ChannelUrl;
				channelData.OwnerId = BelteLor.Data.DataManager.Instance.CurrentLogin.UserId;
				channelData.Name = channelName;
				channelData.Description = channelDescription;
				channelData.Password = channelPassword;
				channelData.GroupType = mChannel.GroupType;
				channelData.VideoUploadType = mChannel.VideoUploadType;
				channelData.ForumUploadType = mChannel.ForumUploadType;
				channelData.IsolateMember = mChannel.IsolateMember;
				channelData.ShowSharing = mChannel.ShowSharing;				
				channelData.HideMembersList = mChannel.HideMembersList;

                // Both callbacks capture channelData. The first opens the new channel's media
                // list; the second opens ImportToChannelActivity, passing ClearStackToMediaListKey
                // as true along with the same ChannelData.
                var dialog = NorleRio.Views.Dialogs.ShowAlertDialog(this, string.Empty, TextManager.Current.Get("BelteLor.App.CreateChannel", "FinishedMessage"), TextManager.Current.Get("BelteLor.App.CreateChannel", "FinishedCancelBtn"), TextManager.Current.Get("BelteLor.App.CreateChannel", "FinishedOkBtn"), 
				                                                            (sender, args) =>
				{	
					var intent = new Intent(this, typeof(BelteLor.Activities.Media.MediaListActivity));
					intent.PutExtra("ChannelData", ChannelData.SerializeChannelData(channelData));
					intent.SetFlags(ActivityFlags.ClearTop |ActivityFlags.NewTask);
					this.StartActivity(intent);
					
				}, 
				(sender, args) =>
				{
					var intent = new Intent(this, typeof(ImportToChannelActivity));
					intent.PutExtra("ChannelData", ChannelData.SerializeChannelData(channelData));
					intent.PutExtra("ClearStackToMediaListKey", true);
					intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
					this.StartActivity(intent);
				});

				dialog.Show();
			}
			else
			{				
				// The server's Error text is not shown; the user sees the localized generic
				// failure message and stays on the form.
				ShowErrorAlertDialog(TextManager.Current.Get("BelteLor.App.CreateChannel", "FinishedErrorMessage"));
			}
		}
	}
}
