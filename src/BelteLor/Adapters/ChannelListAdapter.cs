/*
 * Binds a list of ChannelData to rows of the channel_item layout, in one of two modes chosen by
 * SetChannelDatas. In normal mode a row shows a check mark when its channel id is in the given
 * set. In delete mode the row's toggle reflects and edits each channel's IsSelected flag, and it
 * appears only for channels owned by the logged-in user and only after HideDeleteButton(false).
 * Both setters replace state and call NotifyDataSetChanged, so the list view rebinds every visible
 * row through GetView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using NorleRio.Views;
using BelteLor.Data;
using BelteLor.Data.Channel;

namespace BelteLor.Adapters
{
    public class ChannelListAdapter : BaseAdapter<ChannelData>
    {
        /// <summary>
        /// Caches a row's child views on the inflated view, so recycled rows skip the FindViewById
        /// lookups.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public WebImageView imgThumbnail;
            public TextView txtTitle;
            public TextView txtDescription;
            public ToggleButton btnSelected;
            public ToggleButton BtnDelete;
            /// <summary>
            /// Updated on every bind, so the delete handler set up once at inflate time acts on the
            /// row's current channel.
            /// </summary>
            public int Position;
        }

        Android.Content.Context mContext;
        List<ChannelData> mItems;
        Android.Views.LayoutInflater mInflater;
        /// <summary>
        /// Channel ids to mark in normal mode. Every non-delete bind reads it, so SetChannelDatas
        /// must supply a non-null set before such rows are drawn.
        /// </summary>
        HashSet<int> mCheckedIds;
        /// <summary>
        /// Set on each SetChannelDatas call. False shows check marks and true shows the delete
        /// toggle.
        /// </summary>
        bool mCanDelete;
        /// <summary>
        /// Starts true, so delete toggles stay hidden until HideDeleteButton(false) is called.
        /// </summary>
        private bool mHideDeleteButton = true;

        public ChannelListAdapter(Context context)
        {
            mContext = context;
            mItems = new List<ChannelData>();
            mInflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);
        }

        public override ChannelData this[int position]
        {
            get { return mItems[position]; }
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        /// <summary>
        /// The id is the position, so it is stable only while the list is not replaced or
        /// reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;

            // A null convertView means there is no row to recycle. The views are looked up once,
            // and the holder is stored under the layout id as tag key, which the else branch reads
            // back with the same key.
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.channel_item, parent, false);

                holder = new ViewHolder();

                holder.imgThumbnail = convertView.FindViewById<WebImageView>(Resource.Id.imgThumbnail);
                holder.txtTitle = convertView.FindViewById<TextView>(Resource.Id.txtTopicTitle);
                holder.txtDescription = convertView.FindViewById<TextView>(Resource.Id.txtTopicDescription);
                holder.btnSelected = convertView.FindViewById<ToggleButton>(Resource.Id.btnSelected);

                holder.BtnDelete = convertView.FindViewById<ToggleButton>(Resource.Id.btnSelected);
                holder.BtnDelete.Focusable = false;

                // The toggle marks a channel for deletion only in delete mode.
                holder.BtnDelete.Click += (object sender, EventArgs e) =>
                {
                    if (mCanDelete)
                    {
                        mItems[holder.Position].IsSelected = holder.BtnDelete.Checked;
                    }
                };

                convertView.SetTag(Resource.Layout.channel_item, holder);
            }
            else
            {
                holder = (ViewHolder)convertView.GetTag(Resource.Layout.channel_item);
            }

            holder.Position = position;

            ChannelData channelItem = mItems[position];
            
            // Only the two listed image types load from the URL. An empty URL or any other type
            // sets the placeholder drawable explicitly, so a recycled row does not keep the
            // previous channel's image in these cases.
            if (!string.IsNullOrEmpty(channelItem.ImageUrl))
            {
                if (channelItem.ImageType == "uploaded" || channelItem.ImageType == "defsel")
                {
                    holder.imgThumbnail.LoadAsync(channelItem.ImageUrl, true);
                }
                else
                {
                    holder.imgThumbnail.SetImageFromResourceId(Resource.Drawable.channel_img_ph);
                }
            }
            else
            {
                holder.imgThumbnail.SetImageFromResourceId(Resource.Drawable.channel_img_ph);
            }

 

            holder.txtTitle.Text = channelItem.Name;
            holder.txtDescription.Text = channelItem.Description;

            

            if (!mCanDelete)
            {

                holder.BtnDelete.Visibility = ViewStates.Gone;
                holder.btnSelected.SetBackgroundResource(Resource.Drawable.channel_correct);

                // These values are in pixels: a 26 by 26 box pinned to the parent's top right,
                // with a 10 pixel margin on the top and right.
                RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(26, 26);
                layoutParams.AddRule(LayoutRules.AlignParentRight);
                layoutParams.AddRule(LayoutRules.AlignParentTop);
                layoutParams.SetMargins(0, 10, 10, 0);
                holder.btnSelected.LayoutParameters = layoutParams;

                // Visibility is set in both branches because the row may be recycled from a
                // checked channel.
                if (mCheckedIds.Contains(channelItem.Id))
                {
                    holder.btnSelected.Visibility = ViewStates.Visible;
                }
                else
                {
                    holder.btnSelected.Visibility = ViewStates.Gone;
                }
            }
            else
            {

                holder.btnSelected.Visibility = ViewStates.Gone;

                holder.BtnDelete.TextOn = string.Empty;
                holder.BtnDelete.TextOff = string.Empty;
                holder.BtnDelete.Text = string.Empty;
                // The toggle state comes from the model on every bind, so a recycled row shows the
                // current channel's choice and not the one it showed before.
                holder.BtnDelete.Checked = mItems[position].IsSelected;

                if (!mHideDeleteButton && (mItems[position].OwnerId == DataManager.Instance.CurrentLogin.UserId))
                {
                    holder.BtnDelete.Visibility = ViewStates.Visible;
                }
                else
                {
                    holder.BtnDelete.Visibility = ViewStates.Gone;
                }
            }

            return convertView;
        }

        /// <summary>
        /// Keeps the given list reference itself, so later changes to it show after the next
        /// notify. A null list becomes empty. The mode flag and checked ids are replaced together.
        /// </summary>
        public void SetChannelDatas(List<ChannelData> channelDatas, HashSet<int> checkedIds, bool canDelete = false)
        {
            mCanDelete = canDelete;

            if (channelDatas != null)
            {
                mItems = channelDatas;
            }
            else
            {
                mItems = new List<ChannelData>();
            }

            mCheckedIds = checkedIds;

            NotifyDataSetChanged();
        }

        public void HideDeleteButton(bool hideDeleteButton)
        {
            mHideDeleteButton = hideDeleteButton;
            this.NotifyDataSetChanged();
        }
    }
}
