/*
 * A portrait screen for picking which of four channel types to create. Each type button starts
 * CreateChannelActivity with that type as an int extra, and each hint button opens an info alert
 * for one type. OnCreate must inflate the layout before any FindViewById call, and it wires every
 * click handler once. The four labels and the assignment hint are fixed Danish strings in code.
 * The other three hints are looked up through TextManager.Current in the
 * "BelteLor.App.CreateChannel" section.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Melrotia.Localization;
using NorleRio.Views;

namespace BelteLor.Activities.Channel
{
    /// <summary>
    /// Portrait-only, so the four button rows are laid out for one orientation.
    /// </summary>
    [Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PickChannelTypeActivity : BaseActivity
    {
        /// <summary>
        /// Type buttons: each click passes one fixed ChannelType to OnBtnChannelType.
        /// </summary>
        ImageButton mBtnPublicGroup;

        ImageButton mBtnClassGroup;

        ImageButton mBtnPrivateGroup;

        ImageButton mBtnAssignmentGroup;

        /// <summary>
        /// Labels whose text is set in OnCreate, replacing whatever the layout holds.
        /// </summary>
        TextView mTxtPublic;

        TextView mTxtClass;

        TextView mTxtPrivate;

        TextView mTxtAssignment;

        /// <summary>
        /// Hint buttons: each click passes one fixed Hint value to OnBtnHint.
        /// </summary>
        ImageButton mBtnHintPublic;

        ImageButton mBtnHintClass;

        ImageButton mBtnHintPrivate;

        ImageButton mBtnHintAssignment;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Inflate content
            SetContentView(Resource.Layout.PickChannelTypeLayout);
            // Set title
            Title = "Vælg hvilken kanaltype du vil oprette";
            // Fix back button in action bar
            ActionBar.SetDisplayShowHomeEnabled(false);
            // Together with the line above, this leaves the action bar with no home or up control.
            ActionBar.SetHomeButtonEnabled(false);
            ActionBar.SetDisplayHomeAsUpEnabled(false);
            // Find controls
            mBtnPublicGroup = FindViewById<ImageButton>(Resource.Id.img_btn_public);
            // The anonymous handlers are never detached, so they stay attached for the activity's
            // lifetime.
            mBtnPublicGroup.Click += delegate
            {
                OnBtnChannelType(ChannelType.Public);
            };
            mBtnClassGroup = FindViewById<ImageButton>(Resource.Id.img_btn_class);
            mBtnClassGroup.Click += delegate
            {
                OnBtnChannelType(ChannelType.Class);
            };
            mBtnPrivateGroup = FindViewById<ImageButton>(Resource.Id.img_btn_private);
            mBtnPrivateGroup.Click += delegate
            {
                OnBtnChannelType(ChannelType.Private);
            };
            mBtnAssignmentGroup = FindViewById<ImageButton>(Resource.Id.img_btn_assignment);
            mBtnAssignmentGroup.Click += delegate
            {
                OnBtnChannelType(ChannelType.Assignment);
            };

            // Assigning Text here means edits to these labels in the layout have no visible
            // effect.
            mTxtPublic = FindViewById<TextView>(Resource.Id.txt_public);
            mTxtPublic.Text = "Opret offentlig kanal";
            mTxtClass = FindViewById<TextView>(Resource.Id.txt_class);
            mTxtClass.Text = "Opret klassekanal";
            mTxtPrivate = FindViewById<TextView>(Resource.Id.txt_private);
            mTxtPrivate.Text = "Opret privat kanal";
            mTxtAssignment = FindViewById<TextView>(Resource.Id.txt_assignment);
            mTxtAssignment.Text = "Opret afleveringskanal";

            mBtnHintPublic = FindViewById<ImageButton>(Resource.Id.img_btn_hint_public);
            mBtnHintPublic.Click += delegate
            {
                OnBtnHint(Hint.Public);
            };
            mBtnHintClass = FindViewById<ImageButton>(Resource.Id.img_btn_hint_class);
            mBtnHintClass.Click += delegate
            {
                OnBtnHint(Hint.Class);
            };
            mBtnHintPrivate = FindViewById<ImageButton>(Resource.Id.img_btn_hint_private);
            mBtnHintPrivate.Click += delegate
            {
                OnBtnHint(Hint.Private);
            };
            mBtnHintAssignment = FindViewById<ImageButton>(Resource.Id.img_btn_hint_assignment);
            mBtnHintAssignment.Click += delegate
            {
                OnBtnHint(Hint.Assignment);
            };
        }

        /// <summary>
        /// The type crosses to CreateChannelActivity as its integer value under "ChannelTypeKey",
        /// so the receiver must read an int under that same key, and renumbering the enum changes
        /// what is sent.
        /// </summary>
        private void OnBtnChannelType(ChannelType type)
        {
            // Start activity
            Intent intent = new Intent(this, typeof(CreateChannelActivity));
            intent.PutExtra("ChannelTypeKey", (int)type);
            // ClearTop means that if CreateChannelActivity already runs in the task, the
            // activities above it are closed and the intent goes to that instance instead of a new
            // one.
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            StartActivity(intent);
        }

        private void OnBtnHint(Hint hint)
        {
            // Starting from empty means a Hint value that no case matches still opens the dialog,
            // just with a blank message.
            string alertText = string.Empty;
            switch (hint)
            {
                case Hint.Public:
                    alertText = TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertPublic");
                    break;
                case Hint.Class:
                    alertText = TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertClass");
                    break;
                case Hint.Private:
                    alertText = TextManager.Current.Get("BelteLor.App.CreateChannel", "HintAlertPrivate");
                    break;
                case Hint.Assignment:
                    // Unlike the other three cases, this text is fixed in code, so it does not
                    // follow TextManager lookups.
                    alertText = "En afleveringskanal er lukket og beskyttet. Afleveringskanalen er stort set identisk med en klassekanal, dog med den markante forskel at medlemmerne/eleverne ikke kan se hinandens udgivelser/uploads. Det er kun kanalejeren, der kan se alt. Notifikationer og kommentarfunktionalitet gør workflowet omkring elevernes digitale afleveringer komplet.";
                    break;
                default:
                    break;
            }
            // The helper's result must still be shown explicitly; the title and button label are
            // fixed strings.
            var alertDialog = Dialogs.ShowAlertDialog(this, "Info tekst", alertText, "OK");
            alertDialog.Show();
        }
    }
}
