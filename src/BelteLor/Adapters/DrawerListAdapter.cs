/*
 * Binds drawer menu entries, each a drawable resource id and a title, to rows of the drawer_item
 * layout. SetMenuItems replaces the list and notifies the list view, which then rebuilds the
 * visible rows through GetView.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using BelteLor.Classes;

namespace BelteLor.Adapters
{
    public class DrawerListAdapter : BaseAdapter<MenuItem>
    {
        class ViewHolder : Java.Lang.Object
        {
            public ImageView imgMenuItem;
            public TextView txtTitle;
        }

        Android.Content.Context mContext;
        List<MenuItem> mItems;
        Android.Views.LayoutInflater mInflater;


        public DrawerListAdapter(Context context)
        {
            mContext = context;
            mItems = new List<MenuItem>();
            mInflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);
        }

        public override MenuItem this[int position]
        {
            get { return mItems[position]; }
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;

            // Views are looked up only when a row is first inflated. Recycled rows get their
            // holder back from the tag stored under the layout id.
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.drawer_item, parent, false);

                holder = new ViewHolder();

                holder.imgMenuItem = convertView.FindViewById<ImageView>(Resource.Id.imgMenuItem);
                holder.txtTitle = convertView.FindViewById<TextView>(Resource.Id.txtMenuItem);

                convertView.SetTag(Resource.Layout.drawer_item, holder);
            }
            else
            {
                holder = (ViewHolder)convertView.GetTag(Resource.Layout.drawer_item);
            }

            MenuItem currentItem = mItems[position];

            // MenuIcon is a drawable resource id and is applied as the view's background, not as
            // its image.
            holder.imgMenuItem.SetBackgroundResource(currentItem.MenuIcon);
            holder.txtTitle.Text = currentItem.MenuTitle;

            

            return convertView;
        }

        /// <summary>
        /// Stores the list reference as given, with no null check. Count and GetView read it
        /// directly, so a null list would make Count throw on the next layout.
        /// </summary>
        public void SetMenuItems(List<MenuItem> menuItems)
        {
            mItems = menuItems;

            NotifyDataSetChanged();
        }
    }
}
