/*
 * Renders the shared picker state as list rows: folder names alone in folder mode, or thumbnail,
 * title and a selection toggle in file mode, switching on MediaMode for both Count and GetView.
 * Each toggle carries its row position in Tag, and its SelectButtonClickListener adds or removes
 * that file in the shared Selected list by MediaId. In download mode the listener caps the
 * selection at five and shows an alert instead of adding a sixth.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.Provider;
using Android.Text;
using Android.Views;
using Android.Widget;
using NorleRio.Views;
using BelteLor.Activities.Channel;
using BelteLor.Activities.Pick;
using BelteLor.AdapterShares;
using BelteLor.Data.Channel;
using BelteLor.Data.Media;

namespace BelteLor.Adapters
{
  public class PickMediaAdapter : BaseAdapter
  {
    Context mContext;
    LayoutInflater mInflater;
    PickMediaAdapterShare mShare;

    public PickMediaAdapter(Context context, PickMediaAdapterShare share)
    {
      this.mContext = context;
      this.mShare = share;
      this.mInflater = (LayoutInflater)this.mContext.GetSystemService(Context.LayoutInflaterService);
    }

    /// <summary>
    /// Counts folders or files depending on the mode; a null list counts as 0.
    /// </summary>
    public override int Count
    {
      get
      {
        var retVal = 0;

        switch (mShare.MediaMode)
        {
          case PickMediaMode.Folders:
            retVal = mShare.CurrentFolders != null ? mShare.CurrentFolders.Count : 0;
            break;
          case PickMediaMode.Files:
            retVal = mShare.CurrentMediaFiles != null ? mShare.CurrentMediaFiles.Count : 0;
            break;
        }

        return retVal;
      }
    }

    /// <summary>
    /// Rows are read from the share by position, so no item object is returned.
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
      ViewHolder holder;
      // Row views are recycled, and the ViewHolder is stored in a tag keyed by the layout id.
      if (convertView == null)
      {
        convertView = this.mInflater.Inflate(Resource.Layout.pickmedia_file, parent, false);
        holder = new ViewHolder();
        holder.thumbnail = convertView.FindViewById<WebImageView>(Resource.Id.thumbnail);
        holder.txtTitle = convertView.FindViewById<TextView>(Resource.Id.txtTitle);
        holder.btnSelected = convertView.FindViewById<ToggleButton>(Resource.Id.btnSelected);
        // A focusable child would stop the ListView row itself from getting item clicks, which
        // folder navigation relies on.
        holder.btnSelected.Focusable = false;


        convertView.SetTag(Resource.Layout.pickmedia_file, holder);
      }
      else
      {
        holder = (ViewHolder)convertView.GetTag(Resource.Layout.pickmedia_file);
      }

      switch (mShare.MediaMode)
      {
        case PickMediaMode.Folders:
          // Folder rows hide the thumbnail and the toggle and show only the name.
          holder.thumbnail.Visibility = ViewStates.Gone;
          holder.btnSelected.Visibility = ViewStates.Gone;

          holder.txtTitle.Text = mShare.CurrentFolders[position];
          break;
        case PickMediaMode.Files:
          var mediaFile = mShare.CurrentMediaFiles[position];

          holder.thumbnail.Visibility = ViewStates.Visible;
          holder.btnSelected.Visibility = ViewStates.Visible;

          // The checked state is set on every bind, because a recycled view still carries the
          // previous row's state.
          if (mShare.ContainsMediaFile(mediaFile) > -1)
          {
            holder.btnSelected.Checked = true;
          }
          else
          {
            holder.btnSelected.Checked = false;
          }

          holder.thumbnail.LoadAsync(mediaFile.ThumbnailUrl, true);

          holder.txtTitle.Text = mediaFile.Title;
          break;
      }

      // The listener reads this position to find the file in CurrentMediaFiles.
      holder.btnSelected.Tag = position;

      holder.btnSelected.SetOnClickListener(new SelectButtonClickListener(mShare, this));

      return convertView;
    }

    /// <summary>
    /// Alert shown when a sixth file is picked in download mode, matching the cap of five in
    /// OnClick.
    /// </summary>
    public void MaxFilesSelected()
    {
      AlertDialog.Builder alert = new AlertDialog.Builder(mContext);
      alert.SetNeutralButton(MainApplication.TextManager.Get("BelteLor.App.General", "btnOK"), (a, d) =>
      {
        alert.Dispose();
      });
      alert.SetMessage("Du kan max downloade 5 medier af gangen. Fjern en eller flere medier for at vælge andre.");
      alert.Show();

    }

    class ViewHolder : Java.Lang.Object
    {
      public WebImageView thumbnail;
      public TextView txtTitle;
      public ToggleButton btnSelected;
    }

    private class SelectButtonClickListener : Java.Lang.Object, View.IOnClickListener
    {
      private PickMediaAdapterShare mShare;
      private PickMediaAdapter mAdapter;

      public SelectButtonClickListener(PickMediaAdapterShare share, PickMediaAdapter adapter)
      {
        mShare = share;
        mAdapter = adapter;
      }

      public void OnClick(View v)
      {
        var position = (int)v.Tag;

        if (mShare.DownloadMode) // Limit download to 5 files at a time
        {
          // With five already selected, a tap on a selected file still removes it, while a tap on
          // an unselected one shows the alert.
          if (mShare.Selected.Count + 1 > 5)
          {
            var mediaFile = mShare.CurrentMediaFiles[position];
            if (mShare.ContainsMediaFile(mediaFile) > -1)
            {
              mShare.RemoveMediaFile(mediaFile);
            }
            else
            {
              mAdapter.MaxFilesSelected();

              // The ToggleButton has already flipped itself on this click, so it is switched back
              // off.
              var btn = (v as ToggleButton);
              btn.Checked = false;
              btn.Selected = false;
            }
          }
          else
          {
            OnBtnSelectedClickedAction(position);
          }
        }
        else
        {
          OnBtnSelectedClickedAction(position);
        }
      }

      /// <summary>
      /// Toggles membership: a file found by MediaId is removed, otherwise it is added.
      /// </summary>
      private void OnBtnSelectedClickedAction(int position)
      {
        var mediaFile = mShare.CurrentMediaFiles[position];

        if (mShare.ContainsMediaFile(mediaFile) > -1)
        {
          mShare.RemoveMediaFile(mediaFile);
        }
        else
        {
          mShare.Selected.Add(mediaFile);
        }
      }
    }
  }
}
