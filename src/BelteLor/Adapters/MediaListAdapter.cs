/*
 * Binds the user's media files to rows of the channel_item layout, with title, description, a
 * thumbnail chosen by upload state, and a progress bar. On each bind it asks DataManager which
 * file is uploading and how far it has got. The row for that file shows a percentage, and other
 * rows show a converting notice or no bar. The row toggle appears only for files owned by the
 * logged-in user after HideDeleteButton(false). Tapping it flips the file's IsSelected flag
 * through DeleteButtonClickListener, which finds the item by the position stored in the toggle's
 * Tag.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using NorleRio.Views;
using BelteLor.Data;
using BelteLor.Data.Media;

namespace BelteLor.Adapters
{
    public class MediaListAdapter : BaseAdapter<MediaFileData>
    {
        class ViewHolder : Java.Lang.Object
        {
            public WebImageView ImgThumbnail;
            public TextView TxtTitle;
            public TextView TxtDescription;

            public ToggleButton BtnDelete;

            public RelativeLayout LayoutProgressBar;
            public ProgressBar Progress;
            public TextView ProgressStatus;

        }

        Android.Content.Context mContext;
        List<MediaFileData> mItems;
        Android.Views.LayoutInflater mInflater;
        /// <summary>
        /// Starts true, so toggles stay hidden until HideDeleteButton(false) is called.
        /// </summary>
        private bool mHideDeleteButton = true;
 
        public MediaListAdapter(Context context)
        {
            mContext = context;
            mItems = new List<MediaFileData>();
            mInflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);
        }

        public override MediaFileData this[int position]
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

            // The holder is built once per inflated row and stored under the layout id as tag key.
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.channel_item, parent, false);

                holder = new ViewHolder();

                holder.ImgThumbnail = convertView.FindViewById<WebImageView>(Resource.Id.imgThumbnail);
                holder.TxtTitle = convertView.FindViewById<TextView>(Resource.Id.txtTopicTitle);
                holder.TxtDescription = convertView.FindViewById<TextView>(Resource.Id.txtTopicDescription);
                holder.BtnDelete = convertView.FindViewById<ToggleButton>(Resource.Id.btnSelected);

                holder.BtnDelete.Focusable = false;

                holder.LayoutProgressBar = convertView.FindViewById<RelativeLayout>(Resource.Id.layoutProgressbar);
                holder.Progress = convertView.FindViewById<ProgressBar>(Resource.Id.progressUpload);
                holder.ProgressStatus = convertView.FindViewById<TextView>(Resource.Id.progressStatus);
                
                convertView.SetTag(Resource.Layout.channel_item, holder);
            }
            else
            {
                holder = (ViewHolder)convertView.GetTag(Resource.Layout.channel_item);
            }

            var mediaItem = mItems[position];

            holder.TxtTitle.Text = mediaItem.Title;
            holder.TxtDescription.Text = mediaItem.Description;

            holder.BtnDelete.TextOn = String.Empty;
            holder.BtnDelete.TextOff = String.Empty;
            holder.BtnDelete.Text = String.Empty;
            // Checked is restored from the model on every bind, so a recycled row shows its
            // current file's selection.
            holder.BtnDelete.Checked = mItems[position].IsSelected;

            if (!mHideDeleteButton && (mItems[position].OwnerUserId == DataManager.Instance.CurrentLogin.UserId))
            {
                holder.BtnDelete.Visibility = ViewStates.Visible;
            }
            else
            {
                holder.BtnDelete.Visibility = ViewStates.Gone;
            }

            mItems[position].IsSelected = holder.BtnDelete.Checked;
            // The listener reads this Tag to find the row's item. A new listener is attached on
            // every bind and holds the list current at that time.
            holder.BtnDelete.Tag = position;
            holder.BtnDelete.SetOnClickListener(new DeleteButtonClickListener(this.mItems, holder.BtnDelete.Checked, this));


            int uploadingId;
            float uploadingProgress;
            int uploadingBlockIndex;
            // Only one file is reported as uploading, and each row compares its MediaId with that
            // id.
            DataManager.Instance.GetMediaFileUploadProgress(out uploadingId, out uploadingProgress, out uploadingBlockIndex);

            if (mediaItem.MediaId != uploadingId)
            {
                if (mediaItem.MediaState == MediaState.UploadedPendingConvert)
                {
                    holder.LayoutProgressBar.Visibility = ViewStates.Visible;
                    holder.Progress.Progress = 0;
                    holder.ProgressStatus.Text = MainApplication.TextManager.Get("BelteLor.App.MediaListActivity", "WaitConverting");
                    holder.Progress.ProgressDrawable = mContext.Resources.GetDrawable(Resource.Drawable.channel_rating_update);
                }
                else
                {
                    // Invisible rather than Gone keeps the bar's space in the row's layout.
                    holder.LayoutProgressBar.Visibility = ViewStates.Invisible;
                }
            }
            else
            {
                holder.LayoutProgressBar.Visibility = ViewStates.Visible;
                
                // Progress is multiplied by 100 and truncated, so 0.427 shows as 42. The status
                // text is formatted with that same value.
                holder.Progress.Progress = (int) (uploadingProgress*100);
                holder.ProgressStatus.Text = string.Format(MainApplication.TextManager.Get(
                     "BelteLor.App.General", "txtProgressUploading"), holder.Progress.Progress);
                holder.Progress.ProgressDrawable = mContext.Resources.GetDrawable(Resource.Drawable.channel_rating_update_progress);
            }

            // Only fully uploaded files load their thumbnail URL. Audio gets the empty image and
            // other media get the placeholder.
            if (mediaItem.MediaState != MediaState.Uploaded)
            {
                if (mediaItem.MediaType == MediaType.Audio)
                {
                    holder.ImgThumbnail.SetImageFromResourceId(Resource.Drawable.channel_image_empty);
                }
                else
                {
                    holder.ImgThumbnail.SetImageFromResourceId(Resource.Drawable.channel_img_ph);
                }
            }
            else
            {
                holder.ImgThumbnail.LoadAsync(mediaItem.ThumbnailUrl, true);
            }
           
            return convertView;
        }

        /// <summary>
        /// Keeps the given list reference. A null list becomes an empty one.
        /// </summary>
        public void SetMediaFileDatas(List<MediaFileData> mediaFileDatas)
        {
            if (mediaFileDatas != null)
            {
                mItems = mediaFileDatas;
            }
            else
            {
                mItems = new List<MediaFileData>();
            }

            NotifyDataSetChanged();
        }

        public void HideDeleteButton(bool hideDeleteButton)
        {
            mHideDeleteButton = hideDeleteButton;
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Reads the position from the clicked view's Tag and flips that item's IsSelected in the
        /// list it was given at bind time.
        /// </summary>
        private class DeleteButtonClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private List<MediaFileData> mItems;

            public DeleteButtonClickListener(List<MediaFileData> items, bool selected, MediaListAdapter adapter)
            {
                
                mItems = items;
            }
            public void OnClick(View v)
            {
     
                var position = (int) v.Tag;

                mItems[position].IsSelected = !mItems[position].IsSelected;
            }
        }
    }
}
