/*
 * Feeds a grid with one tile per OpenPageButton, each showing an icon resource and a title. The
 * owner hands over a whole list through LoadButtons, which replaces the current list and tells the
 * grid to redraw. Count and GetView then read from that list by position. GetView reuses recycled
 * tile views and keeps their child views in a ViewHolder stored as a tag, so FindViewById runs
 * only when a tile is first inflated.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using System.Collections.Generic;

namespace BelteLor.Adapters
{
	public class OpenAdapter : BaseAdapter
	{
        /// <summary>
        /// Starts empty, so Count is 0 before LoadButtons runs. LoadButtons replaces it with the
        /// caller's own list object rather than a copy.
        /// </summary>
        private List<OpenPageButton> mList;

        private readonly LayoutInflater mInflater;

        /// <summary>
        /// One grid entry: which Subpage a tap opens, the label text, and a drawable resource id
        /// for the icon.
        /// </summary>
        public class OpenPageButton
        {
            public OpenPageButton(OpenActivity.Subpage subpage, string title, int image)
            {
                Subpage = subpage;
                Title = title;
                Image = image;
            }

            // Enum for page
            public OpenActivity.Subpage Subpage { get; set; }

            // Title
            public string Title { get; set; }

            // Icon
            public int Image { get; set; }
        }

        public OpenAdapter (Activity activity)
		{
			mInflater = LayoutInflater.From(activity);

            mList = new List<OpenPageButton>();
		}
			
		public void LoadButtons(List<OpenPageButton> list)
		{
			mList = list;

		    // Without this notice the grid keeps drawing the old count and entries.
		    NotifyDataSetChanged();
		}
			
		public override Java.Lang.Object GetItem (int position)
		{
			// Could wrap the item in Java.Lang.Object, if needed
			return null;
		}
			
		/// <summary>
		/// Ids are plain positions, so they change whenever the list order changes.
		/// </summary>
		public override long GetItemId (int position)
		{
			return position;
		}

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Get the current view holder or create one if it's null
            ViewHolder holder;
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.open_item, null);
                holder = new ViewHolder();
                holder.ImageView = (ImageView) convertView.FindViewById(Resource.Id.open_item_image);
                holder.Title = (TextView)convertView.FindViewById(Resource.Id.open_item_title);
                // The holder is tagged under the layout id, and the reuse branch reads it back
                // with that same key.
                convertView.SetTag(Resource.Layout.open_item, holder);
            }
            else
            {
                holder = (ViewHolder)convertView.GetTag(Resource.Layout.open_item);
            }

            OpenPageButton openPageButton = mList[position];

            try
            {
                // Any failure while filling the tile is only written to the console, and the tile
                // is still returned.
                if (holder != null)
                {
                    holder.ImageView.SetImageResource(openPageButton.Image);
                    holder.Title.Text = openPageButton.Title;
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("{0} - {1}", e.Message, e.StackTrace);
            }

            return convertView;
        }
                                                                            
        public override int Count
        {
            get { return mList.Count; }
        }

        /// <summary>
        /// Derives from Java.Lang.Object because SetTag only stores Java objects.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public ImageView ImageView;
            public TextView Title;
        }
    }
}
