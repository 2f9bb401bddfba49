/*
 * Lets a user browse folders (their own media, then channels), pick media files, and then either
 * download the picked files one after another to local storage or add them all to a channel in a
 * single request. The mode comes from the "PickActivityKey" intent extra. All browsing and
 * selection state lives in a PickMediaAdapterShare that PickMediaAdapter reads on every render, so
 * each change here ends with NotifyDataSetChanged. Folder and file lists are fetched on
 * thread-pool workers, and the results are applied back on the UI thread. File lists arrive in
 * pages of 20, and scrolling to the bottom asks for the next page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Json;
using System.Net;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using NorleRio.Views;
using BelteLor.AdapterShares;
using BelteLor.Adapters;
using BelteLor.Data;
using BelteLor.Data.Channel;
using BelteLor.Data.Media;

namespace BelteLor.Activities.Pick
{
  [Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
  public class PickMediaActivity : PickActivity, AbsListView.IOnScrollListener,
    MediaScannerConnection.IOnScanCompletedListener
  {
    private PickMediaAdapter mAdapter;
    private PickMediaAdapterShare mShare;
    /// <summary>
    /// Sort-button header, added to the list only while files are shown so that folder rows keep
    /// their folder indexes.
    /// </summary>
    private View mHeader;
    private LinearLayout mBtnSortList;
    private Dialog mDialog;
    private ProgressDialog mProgressDialog;
    private bool mIsTeacher;
    private WebClient mWebClient;
    /// <summary>
    /// File being written by the current download; kept so a cancel or an error can delete it and
    /// the last one can be handed to the media scanner.
    /// </summary>
    private Java.IO.File mDownloadFile;
    /// <summary>
    /// Queue of files to download and the position of the one in progress; DownloadMedia and its
    /// completion handler advance them together.
    /// </summary>
    private List<MediaFileData> mSelected;
    private int mSelectedIndex;

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);

      this.mShare = new PickMediaAdapterShare();
      // A missing extra falls back to import mode.
      mPick = (Pick)Intent.GetIntExtra("PickActivityKey", (int)Pick.PickImportMedia);
      // Download mode caps the selection at five in the adapter and limits which channels appear
      // as folders.
      this.mShare.DownloadMode = mPick == Pick.PickDownloadMedia;
      // Target channel of an import: its Id, OwnerId and VideoUploadType are read when the files
      // are added.
      this.mShare.ChannelData = ChannelData.DeserializeChannelData(Intent.GetStringExtra("PickChannelData"));

      switch (mPick)
      {
        case Pick.PickDownloadMedia:
          Title = "Download media";
          break;
        case Pick.PickImportMedia:
          Title = "Importér media";
          break;
        default:
          Title = string.Empty;
          break;
      }

      this.mHeader = this.LayoutInflater.Inflate(Resource.Layout.channellist_sortlist, null);
      this.mBtnSortList = this.mHeader.FindViewById<LinearLayout>(Resource.Id.btnSortList);
      this.mHeader.FindViewById<TextView>(Resource.Id.txtSortAlpha).Text =
                  MainApplication.TextManager.Get("BelteLor.App.General", "btnAlpha");
      this.mHeader.FindViewById<TextView>(Resource.Id.txtSortNewest).Text =
        MainApplication.TextManager.Get("BelteLor.App.General", "btnNewest");
      this.mBtnSortList.Enabled = true;
      // Lists start newest-first; the sort button toggles between this order and ByName.
      mShare.SortOrder = MediaSortOrder.ByAddTime;

      this.mAdapter = new PickMediaAdapter(this, this.mShare);
      this.mListView.Adapter = this.mAdapter;
      this.mListView.SetOnScrollListener(this);

      // Only a login whose function is "elev" in lower case counts as non-teacher; such a user
      // gets no folder list and opens row 0, their own media, directly.
      if (DataManager.Instance.CurrentLogin.Function.ToLower() == "elev")
      {
        this.mIsTeacher = false;
      }
      else
      {
        this.mIsTeacher = true;
      }

      if (this.mIsTeacher)
      {
        SetTableWithFolders();
      }
      else
      {
        SetTableWithFilesFromFolder(0);
      }
    }

    protected override void OnResume()
    {
      base.OnResume();

      // Handlers are attached on resume and removed on pause, so after any number of pause and
      // resume cycles each event has exactly one subscription.
      this.mListView.ItemClick += OnListItemClicked;
      this.mBtnSortList.Click += OnBtnSortListClick;
    }

    protected override void OnPause()
    {
      base.OnPause();

      this.mListView.ItemClick -= OnListItemClicked;
      this.mBtnSortList.Click -= OnBtnSortListClick;
    }

    public override void OnBackPressed()
    {
      // Only a teacher who is viewing files steps back to the folder list; every other case leaves
      // the activity.
      if (this.mIsTeacher)
      {
        if (this.mShare.MediaMode == PickMediaMode.Files)
        {
          this.mShare.MediaMode = PickMediaMode.Folders;
          // The folder's pages are dropped as a sort drops them, so no scroll or page still on its
          // way loads them into the folder list.
          this.mShare.LoadedPages = 0;
          this.mShare.CurrentMediaFiles = null;
          SetTableWithFolders();
        }
        else
        {
          base.OnBackPressed();
        }
      }
      else
      {
        base.OnBackPressed();
      }
    }

    public override bool OnCreateOptionsMenu(IMenu menu)
    {
      MenuInflater.Inflate(Resource.Menu.pickmedia, menu);

      // Only the two pick modes rename the import item; any other mode keeps the title from the
      // menu resource.
      switch (mPick)
      {
        case Pick.PickDownloadMedia:
          menu.FindItem(Resource.Id.itemPickForImport).SetTitle("Download valgte");
          break;
        case Pick.PickImportMedia:
          menu.FindItem(Resource.Id.itemPickForImport).SetTitle("Importér valgte");
          break;
      }

      return base.OnCreateOptionsMenu(menu);
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      switch (item.ItemId)
      {
        case Resource.Id.itemPickForImport:
          OnPickFinish();
          return true;
      }

      return base.OnOptionsItemSelected(item);
    }

    private void OnPickFinish()
    {
      switch (mPick)
      {
        case Pick.PickDownloadMedia:
          OnBtnDownloadMedia();
          break;
        case Pick.PickImportMedia:
          OnBtnImportMedia();
          break;
      }
    }

    /// <summary>
    /// Takes a snapshot of the selection and restarts at index 0; DownloadMedia then walks the list
    /// one file at a time.
    /// </summary>
    private void OnBtnDownloadMedia()
    {
      mSelected = mShare.Selected;
      mSelectedIndex = 0;
      if (mSelected.Count > 0)
      {
        // The cancel handler reads mDialog when it is tapped, by which time Create below has
        // assigned it.
        mDialog = null;
        var alert = new AlertDialog.Builder(this);
        alert.SetTitle(string.Empty);
        alert.SetMessage("Er du sikker på at du vil downloade de valgte medie filer?");
        alert.SetPositiveButton(
          MainApplication.TextManager.Get("BelteLor.App.General", "btnOK"),
          (sender, e) =>
          {
            DownloadMedia();
          });
        alert.SetNegativeButton(
          MainApplication.TextManager.Get("BelteLor.App.General", "btnCancel"),
          (sender, e) =>
          {
            mDialog.Cancel();
          });
        mDialog = alert.Create();
        mDialog.Show();
      }
      else
      {
        ShowAlertDialog(string.Empty, "Ingen medier valgt til download");
      }
    }

    private void DownloadMedia()
    {
      // Show Progress Dialog
      if (mSelectedIndex == 0)
      {
        // Only the first file creates the client and the progress dialog; later files reuse both
        // and just update the counter, e.g. the second of three shows 2/3.
        mWebClient = new WebClient();
        mProgressDialog = new ProgressDialog(this);
        mProgressDialog.SetTitle(MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"));
        mProgressDialog.SetMessage(string.Format("Downloader medier - {0}/{1}", mSelectedIndex + 1, mSelected.Count));
        mProgressDialog.Indeterminate = false;
        mProgressDialog.Max = 100;
        mProgressDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
        mProgressDialog.Progress = 0;
        mProgressDialog.Show();
        // Cancelling the dialog runs the CancelEvent handler below, which stops the transfer and
        // removes the partial file.
        mProgressDialog.SetCancelable(true);
        mProgressDialog.CancelEvent +=
          delegate
          {
            // Download was cancelled by the user, abort it and delete the partial file from storage.
            mWebClient.CancelAsync();

            try
            {
              System.IO.File.Delete(mDownloadFile.Path);
            }
            catch (Exception e)
            {
              Log(e);
            }
          };
      }
      else
      {
        mProgressDialog.SetMessage(string.Format("Downloader medier - {0}/{1}", mSelectedIndex + 1, mSelected.Count));
      }

      // Removing before adding leaves one subscription per handler, because this method runs once
      // per file on the same client.
      mWebClient.DownloadFileCompleted -= OnWebClientDownloadFileCompleted;
      mWebClient.DownloadFileCompleted += OnWebClientDownloadFileCompleted;
      mWebClient.DownloadProgressChanged -= OnWebClientDownloadProgressChanged;
      mWebClient.DownloadProgressChanged += OnWebClientDownloadProgressChanged;

      var mediaFile = mSelected[mSelectedIndex];
      // Each file is stored under StoragePath with the file's Filename.
      mDownloadFile = new Java.IO.File(StoragePath, mediaFile.Filename);
      mWebClient.DownloadFileAsync(new System.Uri(mediaFile.DownloadUrl), mDownloadFile.AbsolutePath);
    }

    private void OnWebClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
      // Progress events are moved onto the UI thread before the dialog is touched.
      RunOnUiThread(() =>
      {
        mProgressDialog.Progress = e.ProgressPercentage;
      });
    }

    /// <summary>
    /// A cancelled or failed download stops the chain here; no later file is started. The client
    /// is disposed when the chain ends.
    /// </summary>
    private void OnWebClientDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
      if (e.Cancelled)
      {
        // The CancelEvent handler has already tried to delete the partial file, so only the client
        // is released here.
        mWebClient.Dispose();
        return;
      }

      if (e.Error != null)
      {
        mWebClient.Dispose();
        mProgressDialog.Dismiss();
        // The partly written file is removed before the error is shown.
        System.IO.File.Delete(mDownloadFile.Path);
        ShowAlertDialog(MainApplication.TextManager.Get("BelteLor.App.General", "AlertError"), "Kunne ikke downloade alle medier. Prøv igen senere.");
        return;
      }

      mSelectedIndex++;

      // True once the index passes the last file: with two files, the first completion gives 1 (2
      // > 2 is false, so the second starts) and the second gives 2 (3 > 2), which ends the chain.
      if (mSelectedIndex + 1 > mSelected.Count)
      {
        mWebClient.Dispose();
        mProgressDialog.Dismiss();
        // Hands mDownloadFile, the last file fetched, to the media scanner; the OnScanCompleted
        // callback does nothing with the result.
        MediaScannerConnection.ScanFile(this, new[] { mDownloadFile.Path }, null, this);
        ShowAlertDialog("Download færdig", "Alle filer er nu downloadet til BelteLor mappen");

        // A fresh list clears the selection that the adapter renders; mSelected still refers to
        // the old list.
        mShare.Selected = new List<MediaFileData>();
        // MediaMode is switched first so that the adapter counts folders while the folder list
        // reloads.
        mShare.MediaMode = PickMediaMode.Folders;
        SetTableWithFolders();
      }
      else
      {
        DownloadMedia();
      }
    }

    private void OnBtnImportMedia()
    {
      // The confirm lambda captures this list, which is the same object as mShare.Selected.
      var mediaFiles = mShare.Selected;
      if (mediaFiles.Count > 0)
      {
        mDialog = null;
        var alert = new AlertDialog.Builder(this);
        alert.SetTitle(string.Empty);
        alert.SetMessage("Er du sikker på at du vil importére de valgte medie filer til kanalen?");
        alert.SetPositiveButton(
          MainApplication.TextManager.Get("BelteLor.App.General", "btnOK"),
          (sender, e) =>
          {
            ImportMediaToChannel(mediaFiles);
          });
        alert.SetNegativeButton(
          MainApplication.TextManager.Get("BelteLor.App.General", "btnCancel"),
          (sender, e) =>
          {
            mDialog.Cancel();
          });
        mDialog = alert.Create();
        mDialog.Show();
      }
      else
      {
        ShowAlertDialog(string.Empty, "Ingen medier valgt til import");
      }
    }

    private void ImportMediaToChannel(List<MediaFileData> mediaFiles)
    {
      // Closes the confirmation before the progress dialog opens.
      mDialog.Dismiss();

      mProgressDialog = ProgressDialog.Show(this,
              MainApplication.TextManager.Get("BelteLor.App.Dialog", "TitlePleaseWait"), "Indsætter medier");
      mProgressDialog.Show();
      System.Threading.ThreadPool.QueueUserWorkItem(a =>
      {
        // Builds a comma-joined id list with a trailing comma, e.g. MediaIds 4 and 9 give "4,9,".
        string ids = string.Empty;
        foreach (var mediaFile in mediaFiles)
        {
          ids += mediaFile.MediaId + ",";
        }
        // Runs on the pool thread; the returned value is not used.
        DataManager.Instance.RequestAddMediaToChannel(mShare.ChannelData.Id, ids);

        RunOnUiThread(() =>
        {
          // Any exception from Dismiss is swallowed so that the finishing logic below still runs.
          try
          {
            mProgressDialog.Dismiss();
          }
          catch
          {
          }

          // A non-owner importing into a channel whose uploads need owner approval is told so, and
          // the activity finishes once OK is tapped; an owner, or any other upload type, finishes
          // at once.
          var isOwner = mShare.ChannelData.OwnerId == DataManager.Instance.CurrentLogin.UserId;
          if (mShare.ChannelData.VideoUploadType == VideoUploadType.OwnerApprove && !isOwner)
          {
            var alertDialog = Dialogs.ShowAlertDialog(this, string.Empty,
              MainApplication.TextManager.Get("BelteLor.App.MediaListActivity", "OwnerMustApprove"),
              "OK",
              (t, d) =>
              {
                Finish();
              });
            alertDialog.Show();
          }
          else
          {
            Finish();
          }
        });
      });
    }

    /// <summary>
    /// Media scanner callback required by the listener interface; the scanned path is ignored.
    /// </summary>
    public void OnScanCompleted(string path, Android.Net.Uri uri)
    {
    }

    private void OnBtnSortListClick(object sender, EventArgs e)
    {
      // Any order other than ByName switches to ByName. Both branches reset paging, so SetTable
      // asks for page 1 and builds a new list, and a page still loading for the old order fails
      // SetTable's check and is dropped.
      switch (mShare.SortOrder)
      {
        case MediaSortOrder.ByName:
          mShare.SortOrder = MediaSortOrder.ByAddTime;
          mBtnSortList.SetBackgroundResource(Resource.Drawable.btnSortList_Selected);
          mShare.LoadedPages = 0;
          mShare.CurrentMediaFiles = null;
          break;
        default:
          mShare.SortOrder = MediaSortOrder.ByName;
          mBtnSortList.SetBackgroundResource(Resource.Drawable.btnSortList_Unselected);
          mShare.LoadedPages = 0;
          mShare.CurrentMediaFiles = null;
          break;
      }

      Loading();
      SetTable();
    }

    private void OnListItemClicked(object sender, AdapterView.ItemClickEventArgs e)
    {
      // Folder rows open that folder; file rows do nothing here, because selection goes through
      // each row's toggle button.
      switch (mShare.MediaMode)
      {
        case PickMediaMode.Folders:
          // The header is absent in folder mode, so e.Position is the index into CurrentFolders.
          SetTableWithFilesFromFolder(e.Position);
          break;
        case PickMediaMode.Files:

          break;
      }
    }

    private void SetTableWithFolders()
    {
      // The sort header is removed so that list positions equal folder indexes.
      Loading();
      this.mListView.RemoveHeaderView(this.mHeader);
      System.Threading.ThreadPool.QueueUserWorkItem(a =>
      {
        // Builds the folder list on a pool thread: row 0 is "Mine medier", followed by one row per
        // channel.
        mShare.CurrentFolders = new List<string>();
        mShare.ChannelList = new List<ChannelData>();

        this.mShare.CurrentFolders.Add("Mine medier");
        // The channels are then read from CurrentLogin.ChannelList; if it is null, only the
        // own-media row is shown.
        DataManager.Instance.RequestChannelList(MediaSortOrder.ByName, false);
        if (DataManager.Instance.CurrentLogin.ChannelList != null)
        {
          foreach (var chData in DataManager.Instance.CurrentLogin.ChannelList)
          {
            // In download mode only channels the user owns or that have ShowSharing set are
            // listed, and each one also goes into ChannelList so that a row can be mapped back; in
            // import mode every channel is listed and ChannelList stays empty.
            if (mShare.DownloadMode)
            {
              if (DataManager.Instance.CurrentLogin.UserId == chData.OwnerId || chData.ShowSharing)
                // or if it's shared to the user
              {
                mShare.ChannelList.Add(chData);
                mShare.CurrentFolders.Add(chData.Name);
              }
            }
            else
            {
              mShare.CurrentFolders.Add(chData.Name);
            }
          }
        }

        RunOnUiThread(() =>
        {
          ShowList();
          mAdapter.NotifyDataSetChanged();
        });
      });
    }

    private void SetTableWithFilesFromFolder(int row)
    {
      // The sort header is shown only in file mode.
      this.mListView.AddHeaderView(this.mHeader);
      Loading();
      // Paging restarts, so the first SetTable call asks for page 1 and replaces the list.
      mShare.LoadedPages = 0;
      mShare.CurrentMediaFiles = null;
      // Row 0 is the user's own media; row n is channel n-1 from the list the folders were built
      // from, e.g. row 2 in download mode is ChannelList[1].
      if (row == 0)
      {
        mShare.CurrentChannel = null;
      }
      else
      {
        var chData = DataManager.Instance.CurrentLogin.ChannelList[row - 1];
        if (mShare.DownloadMode)
        {
          chData = mShare.ChannelList[row - 1];
        }

        mShare.CurrentChannel = chData;
      }

      SetTable();
    }

    /// <summary>
    /// Loads the next page of 20 items (page = LoadedPages + 1) and adds it to the current list on
    /// the UI thread; mTotalPages is filled from the out argument. A page whose list was reloaded
    /// in the meantime (sort, back to the folders) is dropped.
    /// </summary>
    private void SetTable()
    {
      // Page and order are captured now, so the UI-thread check can tell whether the list was
      // reset while the request ran.
      var page = 1 + mShare.LoadedPages;
      var sortOrder = mShare.SortOrder;
      System.Threading.ThreadPool.QueueUserWorkItem(a =>
      {
        List<MediaFileData> mediaFileList = null;
        int totalPages;
        var noOfRows = 20;
        var type = MediaListType.All;
        // Maps the picker's filter to the MediaListType the requests take; Images becomes Image.
        switch (mShare.MediaType)
        {
          case PickMediaType.All:
            type = MediaListType.All;
            break;
          case PickMediaType.Images:
            type = MediaListType.Image;
            break;
          case PickMediaType.ImagesAndVideo:
            type = MediaListType.ImageAndVideo;
            break;
        }

        if (mShare.CurrentChannel == null)
        {
          // Own media; a null reply becomes an empty list.
          mediaFileList = DataManager.Instance.RequestMediaFileListByUser(DataManager.Instance.CurrentLogin.UserId,
            string.Empty, page, noOfRows, sortOrder, type, out totalPages) ?? new List<MediaFileData>();
        }
        else
        {
          // Channel media, read from the MediaFiles of the wrapped result.
          var result = DataManager.Instance.RequestMediaFileListByChannel(mShare.CurrentChannel.Id, -1,
            page, noOfRows, sortOrder, type, out totalPages);
          mediaFileList = result.Result.MediaFiles;
        }

        RunOnUiThread(() =>
        {
          // E.g. page 2 is loading when the sort is toggled: LoadedPages is back to 0, 2 differs
          // from 1, so this page is discarded.
          if (page != 1 + mShare.LoadedPages || sortOrder != mShare.SortOrder)
          {
            return;
          }
          mShare.mTotalPages = totalPages;

          // LoadedPages now counts this page, so the next SetTable asks for the one after it.
          mShare.LoadedPages++;

          // The list is null after a reset, so the first page replaces it and later pages append
          // to it.
          if (mShare.CurrentMediaFiles != null)
          {
            mShare.CurrentMediaFiles.AddRange(mediaFileList);
          }
          else
          {
            mShare.CurrentMediaFiles = mediaFileList;
          }

          // With no files at all, the empty view is shown instead of the list.
          if (mShare.CurrentMediaFiles.Count == 0)
          {
            NoFiles();
          }
          else
          {
            ShowList();
          }

          // Files mode is set only now, so the adapter switches to file rows once their data is in
          // place.
          mShare.MediaMode = PickMediaMode.Files;
          mAdapter.NotifyDataSetChanged();
          // Clearing the flag lets OnScroll ask for the next page.
          mShare.GettingMoreFiles = false;
        });
      });
    }

    private void HandleMaxFilesSelected()
    {
      ShowAlertDialog(string.Empty,
        "Du kan max downloade 20 medier af gangen. Fjern en eller flere medier for at vælge andre.");
    }

    public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
    {
      // True when the last row is visible, e.g. first 10 plus 10 visible is at least 20 total.
      var loadMore = firstVisibleItem + visibleItemCount >= totalItemCount;

      if (loadMore && mShare.CurrentMediaFiles != null && !mShare.GettingMoreFiles)
      {
        // Set before the page check, so repeated scroll events during a request start no second
        // one; SetTable clears it when a page arrives.
        mShare.GettingMoreFiles = true;
        lock (mShare.CurrentMediaFiles)
        {
          // No request is made once every page reported by the last reply has been loaded.
          if (mShare.LoadedPages < mShare.mTotalPages)
          {
            SetTable();
          }
        }
      }
    }

    /// <summary>
    /// Required by the scroll listener interface; nothing is done on state changes.
    /// </summary>
    public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
    {
    }
  }
}
