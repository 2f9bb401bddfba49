/*
 * Queries the device's external media store for images and videos, newest first, and shows them as
 * a grid of toggleable thumbnails. LoadMedias builds the list, raises ImagesAndVideosLoadedEvent
 * with both counts, reorders so all videos come before all images, and carries earlier selections
 * over by file path. Selection lives in a SparseBooleanArray keyed by list position. GetView
 * copies each position's flag onto the row's toggle, OnCheckedChanged writes toggles back, and
 * GetCheckedItems reads the array to return the chosen MediaDetails. UncheckAllItems clears the
 * array and rebinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Media;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Java.IO;

using NorleRio.Views;

using BelteLor.Views;


namespace BelteLor.Adapters
{
    using Android.App;

    public partial class GalleryAdapter : BaseAdapter, CompoundButton.IOnCheckedChangeListener
    {
        /// <summary>
        /// Row views cached on the inflated layout, so recycling skips the lookups.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public ToggleButton Toggle;
            public GalleryImageView ImageView;
            public ImageView ImageIcon;
            public ImageView VideoIcon;
            public TextView Duration;
        }

        private List<MediaDetails> mList;

        private readonly LayoutInflater mInflater;
        private readonly Activity mActivity;
        /// <summary>
        /// Maps position to checked flag. A missing key reads as false, so only true entries
        /// matter.
        /// </summary>
        private readonly SparseBooleanArray mSparseBooleanArray;

        /// <summary>
        /// Starts as an empty delegate, so raising it works with no subscribers. The arguments are
        /// the image count, then the video count.
        /// </summary>
        public event BookmarkEventHandler ImagesAndVideosLoadedEvent = delegate { };

        public GalleryAdapter(Activity activity)
        {
            mActivity = activity;
            mInflater = LayoutInflater.From(activity);
            mSparseBooleanArray = new SparseBooleanArray();
            mList = new List<MediaDetails>();
        }

        /// <summary>
        /// Index of the first image after LoadMedias puts videos first. It equals the video count:
        /// 3 videos and 5 images put the first image at position 3.
        /// </summary>
        public int PictureIndex { get; private set; }

        public delegate void BookmarkEventHandler(int images, int movies);

        public enum GalleryMedia
        {
            All,
            Movies,
            Pictures
        }

        /// <summary>
        /// Queries run synchronously on the calling thread and the whole list is replaced on each
        /// call, so a Pictures-only load drops previously loaded videos.
        /// </summary>
        public void LoadMedias(GalleryMedia mediaToLoad)
        {
            var data = new List<MediaDetails>();
            var imagesCount = 0;
            var moviesCount = 0;


            if (mediaToLoad == GalleryMedia.All || mediaToLoad == GalleryMedia.Pictures)
            {
                // Column order matters, because the loop looks up each value by its index in this
                // array.
                var imageColumns = new[]
                    {
                        MediaStore.Images.ImageColumns.Id, 
                        MediaStore.Images.ImageColumns.Data, 
                        MediaStore.Images.ImageColumns.DateTaken,
                        MediaStore.Images.Thumbnails.Data
                    };
                const string imageOrderBy = MediaStore.Images.ImageColumns.DateTaken;

                // Sorted by date taken, descending. With no selection, every image on external
                // storage is returned.
                var imageCursor = mActivity.ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, 
                                                                  imageColumns, 
                                                                  null, 
                                                                  null, 
                                                                  imageOrderBy + " DESC");

                // Each cursor is closed once read. A null cursor would throw at Count.
                for (var i = 0; i < imageCursor.Count; i++)
                {
                    imageCursor.MoveToPosition(i);
                    
                    var idIdx = imageCursor.GetColumnIndex(imageColumns[0]);
                    var pathIdx = imageCursor.GetColumnIndex(imageColumns[1]);
                    var dateIdx = imageCursor.GetColumnIndex(imageColumns[2]);
                    var thumbPathIdx = imageCursor.GetColumnIndex(imageColumns[3]);
                    
                    var idVal = imageCursor.GetInt(idIdx);
                    var pathVal = imageCursor.GetString(pathIdx);
                    var dateVal = imageCursor.GetLong(dateIdx);
                    var thumbPathVal = imageCursor.GetString(thumbPathIdx);

                    data.Add(new MediaDetails
                    {
                        Id = idVal,
                        Path = pathVal,
                        ThumbPath = thumbPathVal,
                        DateTaken = dateVal,
                        Type = MediaDetails.MediaType.Images
                    });
                }

                // The cursor's row count becomes the image count reported by the event.
                imagesCount = imageCursor.Count;
                imageCursor.Close();
            }

            if (mediaToLoad == GalleryMedia.All || mediaToLoad == GalleryMedia.Movies)
            {
                // Index 3 repeats the Data column, so a video's ThumbPath holds the same value as
                // its Path.
                var videoColumns = new[]
                    {
                        MediaStore.Video.VideoColumns.Id, 
                        MediaStore.Video.VideoColumns.Data, 
                        MediaStore.Video.VideoColumns.DateTaken,
                        MediaStore.Video.VideoColumns.Data, 
                        MediaStore.Video.VideoColumns.Duration
                    };
                const string videoOrderBy = MediaStore.Video.VideoColumns.DateTaken;

                var videoCursor = mActivity.ContentResolver.Query(MediaStore.Video.Media.ExternalContentUri, 
                                                                  videoColumns, 
                                                                  null, 
                                                                  null, 
                                                                  videoOrderBy + " DESC");
                
                for (var i = 0; i < videoCursor.Count; i++)
                {
                    videoCursor.MoveToPosition(i);
                    
                    var idIdx = videoCursor.GetColumnIndex(videoColumns[0]);
                    var pathIdx = videoCursor.GetColumnIndex(videoColumns[1]);
                    var dateIdx = videoCursor.GetColumnIndex(videoColumns[2]);
                    var thumbPathIdx = videoCursor.GetColumnIndex(videoColumns[3]);
                    var durationIdx = videoCursor.GetColumnIndex(videoColumns[4]);

                    var idVal = videoCursor.GetInt(idIdx);
                    var pathVal = videoCursor.GetString(pathIdx);
                    var dateVal = videoCursor.GetLong(dateIdx);
                    var thumbPathVal = videoCursor.GetString(thumbPathIdx);
                    var durationVal = videoCursor.GetInt(durationIdx);
                    
                    // Duration is read as milliseconds and shown as hours, minutes and seconds:
                    // 125000 ms gives 00:02:05. The hh specifier shows only the hours part, so a
                    // 25-hour video shows as 01:00:00.
                    var ts = new TimeSpan(0, 0, 0, 0, durationVal);
                    var duration = ts.ToString(@"hh\:mm\:ss");

                    data.Add(new MediaDetails
                    {
                        Id = idVal,
                        Path = pathVal,
                        ThumbPath = thumbPathVal,
                        DateTaken = dateVal,
                        Duration = duration,
                        Type = MediaDetails.MediaType.Video
                    });
                }

                moviesCount = videoCursor.Count;
                videoCursor.Close();
            }


            PictureIndex = moviesCount;


            if (ImagesAndVideosLoadedEvent != null)
            {
                ImagesAndVideosLoadedEvent(imagesCount, moviesCount);
            }

            // Sorts descending by Type (Video=2, Images=1), so videos come before images.
            // Selections in the sparse array are stored by position, so they are moved to the
            // positions their files have in the new list.
            var checkedPaths = GetCheckedItems().Select(m => m.Path).ToList();
            // OrderByDescending is a stable sort, so each kind keeps the newest-first order from
            // its query. The checked paths must be read before this line replaces mList.
            mList = data.OrderByDescending(t => t.Type).ToList();
            mSparseBooleanArray.Clear();
            // Every new entry whose path was checked before is checked again, duplicates included.
            // A checked file that is no longer present is dropped.
            for (var i = 0; i < mList.Count; i++)
            {
                if (checkedPaths.Contains(mList[i].Path))
                {
                    mSparseBooleanArray.Put(i, true);
                }
            }

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns no object. Callers get MediaDetails through GetCheckedItems.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder viewHolder;

            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.gallery_item, null);

                viewHolder = new ViewHolder
                    {
                        Toggle = convertView.FindViewById<ToggleButton>(Resource.Id.toggleImg),
                        ImageView = (GalleryImageView)convertView.FindViewById(Resource.Id.imgPhoto),
                        ImageIcon = (ImageView)convertView.FindViewById(Resource.Id.imgPhotoIcon),
                        VideoIcon = (ImageView)convertView.FindViewById(Resource.Id.imgVideoIcon),
                        Duration = (TextView)convertView.FindViewById(Resource.Id.videoDuration)
                    };

                convertView.SetTag(Resource.Layout.gallery_item, viewHolder);
            }
            else
            {
                viewHolder = (ViewHolder)convertView.GetTag(Resource.Layout.gallery_item);
            }

            var data = mList[position];

            // The position tag must be set before Checked. A recycled toggle still has the
            // listener from its earlier bind, so assigning Checked can call OnCheckedChanged, and
            // that call reads this tag to find which key to write.
            viewHolder.Toggle.SetTag(Resource.Id.toggleImg, position);
            viewHolder.Toggle.Checked = mSparseBooleanArray.Get(position);
            viewHolder.Toggle.SetOnCheckedChangeListener(this);

            // The media type is passed as its numeric value: 1 for images, 2 for videos.
            viewHolder.ImageView.LoadAsync(data.Id, data.ThumbPath, (int)data.Type, ImageView.ScaleType.CenterCrop);

            // Both branches set every overlay's visibility, because a recycled row may last have
            // shown the other kind.
            if (data.Type == MediaDetails.MediaType.Video)
            {
                viewHolder.VideoIcon.Visibility = ViewStates.Visible;
                viewHolder.ImageIcon.Visibility = ViewStates.Gone;
                viewHolder.Duration.Visibility = ViewStates.Visible;
                viewHolder.Duration.Text = data.Duration;
            }
            else
            {
                viewHolder.VideoIcon.Visibility = ViewStates.Gone;
                viewHolder.ImageIcon.Visibility = ViewStates.Visible;
                viewHolder.Duration.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        public override int Count
        {
            get { return mList.Count; }
        }

        /// <summary>
        /// Walks positions 0 to Count-1 and returns the entries whose flag is true, in list order.
        /// Returns an empty list when nothing is checked.
        /// </summary>
        public List<MediaDetails> GetCheckedItems()
        {
            var data = new List<MediaDetails>();

            for (var i = 0; i < mList.Count; i++)
            {
                if (mSparseBooleanArray.Get(i))
                {
                    data.Add(mList[i]);
                }
            }

            return data;
        }

        public void UncheckAllItems()
        {
            mSparseBooleanArray.Clear();
            NotifyDataSetChanged();
        }

        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            // Reads back the position stored in GetView and writes the flag for it. This runs both
            // on user taps and when GetView assigns Checked.
            mSparseBooleanArray.Put((int)buttonView.GetTag(Resource.Id.toggleImg), isChecked);
        }
    }
}
