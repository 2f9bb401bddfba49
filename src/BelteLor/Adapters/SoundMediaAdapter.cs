/*
 * Lists local sound files as rows with a play icon, file name, modification date and an optional
 * selection toggle. Tapping a row's icon plays its file through one shared MediaPlayer field. A
 * tap on any icon during playback stops it through OnCompletion, which also runs when a clip ends.
 * mIsPlaying and mCurrentHolder track the single active clip, so its stop icon can be switched
 * back to play. Selection toggles write each SoundItem's IsSelected, and HideDeleteButton controls
 * whether the toggles show.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Media;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using BelteLor.Classes;

namespace BelteLor.Adapters
{
    public class SoundMediaAdapter : BaseAdapter<SoundItem>, MediaPlayer.IOnCompletionListener
    {

        Android.Content.Context mContext;
        List<SoundItem> mItems;
        Android.Views.LayoutInflater mInflater;

        /// <summary>
        /// True from a successful Start until the next OnCompletion. It decides whether a tap plays
        /// or stops.
        /// </summary>
        bool mIsPlaying;

        class ViewHolder : Java.Lang.Object
        {
            public ImageView Img;
            public TextView Title;
            public TextView TxtDate;
            public ToggleButton BtnDelete;
            public int Position;
        }

        /// <summary>
        /// The row whose icon shows the stop image while a clip plays. Cleared when playback ends.
        /// </summary>
        ViewHolder mCurrentHolder;

        /// <summary>
        /// A new player is created for each play and released in OnCompletion.
        /// </summary>
        MediaPlayer mMediaPlayer;
        private bool mHideDeleteButton = true;

        public SoundMediaAdapter(Context context)
        {
            mContext = context;
            mItems = new List<SoundItem>();
            mInflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);
        }

        public override SoundItem this[int position]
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

        public void SetFiles(List<SoundItem> files)
        {
            if (files != null)
            {
                mItems = files;
            }
            else
            {
                mItems = new List<SoundItem>();
            }

            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;

            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.sound_media_item, parent, false);

                holder = new ViewHolder();

                holder.Img = convertView.FindViewById<ImageView>(Resource.Id.soundMediaItemImg);
                holder.Img.Clickable = true;
                holder.Title = convertView.FindViewById<TextView>(Resource.Id.txtSoundFileTitle);
                holder.TxtDate = convertView.FindViewById<TextView>(Resource.Id.txtSoundFileDate);

                holder.BtnDelete = convertView.FindViewById<ToggleButton>(Resource.Id.btnSoundSelected);
                holder.BtnDelete.Focusable = false;

                // The handler reads holder.Position at tap time, so it acts on whatever item the
                // recycled row shows now.
                holder.Img.Click += (object sender, EventArgs e) =>
                    {
                        try
                        {
                            SoundItem soundItem = mItems[holder.Position];

                            // A missing file is ignored, and playback state does not change.
                            if (soundItem.File.Exists())
                            {
                                if (!mIsPlaying)
                                {
                                    mMediaPlayer = new MediaPlayer();
                                    mMediaPlayer.SetAudioStreamType(Android.Media.Stream.Music);
                                    mMediaPlayer.SetOnCompletionListener(this);

                                    // Prepare runs synchronously, so a file that can't be read
                                    // throws here and reaches the catch before mIsPlaying is set.
                                    mMediaPlayer.Reset();
                                    mMediaPlayer.SetDataSource(soundItem.File.Path);
                                    mMediaPlayer.Prepare();
                                    mMediaPlayer.Start();

                                    mIsPlaying = true;
                                    mCurrentHolder = holder;

                                    holder.Img.SetImageResource(Resource.Drawable.sound_icon_stop);
                                }
                                else
                                {
                                    // During playback, a tap on any row stops the current clip
                                    // instead of starting this one.
                                    this.OnCompletion(null);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Debug("SoundMediaAdapater", ex.Message + " - " + ex.StackTrace);
                            // A clip that could not be started leaves its new player unused.
                            if (!mIsPlaying)
                            {
                                mMediaPlayer?.Release();
                            }
                        }
                    };

                // Copies the toggle's new state into the item the row currently shows.
                holder.BtnDelete.Click += (object sender, EventArgs e) =>
                {
                    mItems[holder.Position].IsSelected = holder.BtnDelete.Checked;
                };

                // The tag key is the channel_item layout id, and the else branch must read with
                // the same key.
                convertView.SetTag(Resource.Layout.channel_item, holder);
            }
            else
            {
                holder = (ViewHolder)convertView.GetTag(Resource.Layout.channel_item);
            }

            holder.Position = position;

            SoundItem currentItem = mItems[position];

            // Every bind resets the icon to play, recycled rows included.
            holder.Img.SetImageResource(Resource.Drawable.sound_icon_play);

            // Removes only the trailing extension from the name, so "a.mp3.mp3" becomes "a.mp3".
            holder.Title.Text = System.IO.Path.GetFileNameWithoutExtension(currentItem.File.Name);
            // A label, then the date as two-digit day, two-digit month and four-digit year joined
            // by hyphens.
            holder.TxtDate.Text = MainApplication.TextManager.Get("BelteLor.App.SoundMediaLibraryActivity", "Date") + currentItem.DateModified.ToString("dd-MM-yyyy");

            holder.BtnDelete.TextOn = string.Empty;
            holder.BtnDelete.TextOff = string.Empty;
            holder.BtnDelete.Text = string.Empty;
            holder.BtnDelete.Checked = mItems[position].IsSelected;

            // Here visibility depends only on the hide flag, with no owner check.
            if (!mHideDeleteButton)
            {
                holder.BtnDelete.Visibility = ViewStates.Visible;
            }
            else
            {
                holder.BtnDelete.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        /// <summary>
        /// Also called on a tap while playing. An error in stopping is swallowed, and playback
        /// counts as ended either way, so the next tap can play a clip again.
        /// </summary>
        public void OnCompletion(MediaPlayer mp)
        {
            try
            {
                // The icon reset comes after Stop and Release, so an exception in either also
                // skips resetting the icon.
                mMediaPlayer.Stop();
                mMediaPlayer.Release();
                mCurrentHolder.Img.SetImageResource(Resource.Drawable.sound_icon_play);
            }
            catch (Exception)
            {
   
            }
            finally
            {
                mIsPlaying = false;

                mCurrentHolder = null;
            }
        }

        public void HideDeleteButton(bool hideDeleteButton)
        {
            mHideDeleteButton = hideDeleteButton;
            this.NotifyDataSetChanged();
        }
    }
}
