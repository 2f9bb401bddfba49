/*
 * Shows the toolbox screen: a grid of tiles that each either start a recording or video screen
 * inside the app or open a web page. OnCreate inflates the layout and binds an empty OpenAdapter
 * to the grid. OnResume rebuilds the tile list every time and hooks the click handler, and OnPause
 * unhooks it, so the handler is attached once per visible period. A tap is mapped by position
 * through mButtons to its Subpage, and OnBtnSubpage picks the action from that value.
 */
using System.Collections.Generic;

using Android.App;

using BelteLor.Activities;
using BelteLor.Adapters;
using BelteLor.Data;
using BelteLor.Data.Media;
using BelteLor.Views;

using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using Java.Lang;
using Android.Provider;
using Android.Graphics;

namespace BelteLor
{
    [Activity (Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]			
    public class OpenActivity : BaseActivity
    {
        /// <summary>
        /// Identifies the tool behind a tile; OnBtnSubpage switches on it to choose what a tap
        /// does.
        /// </summary>
        public enum Subpage
        {
            Pinnacle,
            MediaBook,
            Wrapster,
            Tubestory,
            MoviecutUpload,
            RecordSounds,
            SlideMaker,
            TikiToki,
            Thinglink,
            Padlet,
            Slideshow,
            Prezi,
            Mindmeister,
            Skoleblogs,
            Laerit
        }
           
        private GridView mGridView;
        private OpenAdapter mOpenAdapter;
        /// <summary>
        /// The same list object the adapter holds, so a click position indexes the same entry the
        /// grid drew.
        /// </summary>
        private List<OpenAdapter.OpenPageButton> mButtons;
            
		protected override void OnCreate(Bundle bundle)
		{
            base.OnCreate (bundle);
					
			// Records the current screen in the field inherited from BaseActivity; OnResume sets
			// it again each time this screen returns to the front.
			mCurrentActivity = BaseActivity.CurrentActivity.OpenActivity;

			AddContentView (LayoutInflater.Inflate(Resource.Layout.open, null));				
			// The title text is looked up from the app's text table by section and key.
			Title = MainApplication.TextManager.Get("BelteLor.App.Menu", "ToolBox");
					
			mOpenAdapter = new OpenAdapter(this);
					
			#region býr til gridView til að halda á "hnöppum"
			mGridView = FindViewById<GridView> (Resource.Id.gridView_open);
            mGridView.Adapter = mOpenAdapter;			
			#endregion
		}
			
	    protected override void OnResume()
	    {
            base.OnResume();

            mCurrentActivity = BaseActivity.CurrentActivity.OpenActivity;

            // Subscribed here and removed in OnPause. Without that removal, each resume would add
            // another handler and one tap would run the action several times.
            mGridView.ItemClick += OnBtnSubpage;

            // Rebuilt on every resume, so the grid always holds the same eleven entries in the
            // same order.
            LoadOpenPages();
    	}

        protected override void OnPause()
        {
            base.OnPause();

            mGridView.ItemClick -= OnBtnSubpage;
        }
			
        /// <summary>
        /// Creates a new list on each call instead of clearing the old one, then hands it to the
        /// adapter, which redraws. The order of the Add calls sets each tile's position, and so
        /// sets what a tap at that position opens.
        /// </summary>
        private void LoadOpenPages()
        {
            // clear list and create
            mButtons = new List<OpenAdapter.OpenPageButton>();

            // add buttons to the list
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.MoviecutUpload, "MovieCut upload", Resource.Drawable.movie_cutter));
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.RecordSounds, "Optag/udgiv lyde", Resource.Drawable.audio));
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.SlideMaker, "Slidemaker", Resource.Drawable.slides));
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.TikiToki, "Tiki-Toki", Resource.Drawable.tiki_toki));
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.Thinglink, "Thinglink", Resource.Drawable.thinglink));
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.Padlet, "Padlet", Resource.Drawable.padlet));
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.Slideshow, "Slideshow", Resource.Drawable.slideshow_png));
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.Prezi, "Prezi", Resource.Drawable.prezi));
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.Mindmeister, "Mindmeister", Resource.Drawable.mindmeister_square));
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.Skoleblogs, "Skoleblogs", Resource.Drawable.skoleblogs));
            mButtons.Add(new OpenAdapter.OpenPageButton(Subpage.Laerit, "LærIT", Resource.Drawable.laerit_logo));

            // pass it to the adapter and load it
            mOpenAdapter.LoadButtons(mButtons);
        }
			
        /// <summary>
        /// e.Position indexes mButtons, which matches the adapter's list because LoadOpenPages gave
        /// the adapter the same instance. One Intent is made up front, and only the cases that
        /// start a screen inside the app use it.
        /// </summary>
        private void OnBtnSubpage(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent intent = new Intent();

			switch(mButtons[e.Position].Subpage)
            {
                case Subpage.Pinnacle:
                    break;

                case Subpage.MediaBook:
                    break;

                case Subpage.Wrapster:                    
                    break;

                case Subpage.Tubestory:
                    break;

                case Subpage.MoviecutUpload:
                    // get all offline medias (items not uploaded yet)
					List<MediaFileData> offlineMediaList = DataManager.Instance.GetOfflineMediaFileList (MediaSortOrder.ByAddTime, true, 0);
					// Video cutting is blocked while any media still waits to be uploaded: a
					// non-empty offline list shows an error dialog instead of opening the cutter.
					// A null list is treated the same as an empty one.
					if (offlineMediaList != null && offlineMediaList.Count > 0) {
						ShowAlertDialog (MainApplication.TextManager.Get ("BelteLor.App.MovieCut", "Title"), MainApplication.TextManager.Get ("BelteLor.App.MovieCut", "ErrUploadInProgress"));
					} else {
						intent.SetClass (this, typeof(Activities.Media.MovieCutActivity));
						this.StartActivity (intent);
					}
                    break;

                case Subpage.RecordSounds:
                    intent.SetClass(this, typeof(Activities.Record.RecordSoundActivity));
                    this.StartActivity(intent);
                    break;

                // These cases only open a fixed web address through OpenUrl from the base screen;
                // no app screen is started.
                case Subpage.SlideMaker:
                    OpenUrl("http://www.mediaportal.example/app/prezentit/");
                    break;

                case Subpage.TikiToki:
                    OpenUrl("http://www.mediaportal.example/app/tikitoki/");
                    break;

                case Subpage.Thinglink:
                    OpenUrl("http://www.mediaportal.example/app/thinglink/");
                    break;

                case Subpage.Padlet:
                    OpenUrl("http://www.mediaportal.example/app/padlet/");
                    break;

                case Subpage.Prezi:
                    OpenUrl("http://www.mediaportal.example/app/prezi/");
                    break;

                case Subpage.Mindmeister:
                    OpenUrl("http://www.mediaportal.example/app/mindmeister/");
                    break;

                case Subpage.Slideshow:
                    OpenUrl("http://www.mediaportal.example/app/slideshowmaker/");
                    break;

                case Subpage.Skoleblogs:
                    OpenUrl("http://blogportal.example/");
                    break;

                case Subpage.Laerit:
                    OpenUrl("http://www.laerit.dk/");
                    break;
            }
        }	
    }
}
