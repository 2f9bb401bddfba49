/*
 * Holds the state that PickMediaActivity and PickMediaAdapter share: the mode, the folder names,
 * the channels behind them, the loaded files and paging counters, the sort order and the user's
 * selection. The activity writes it and the adapter reads it on each render, and the adapter's
 * toggle listener edits Selected.
 */
using System.Collections.Generic;
using System.Linq;
using BelteLor.Activities.Pick;
using BelteLor.Data.Channel;
using BelteLor.Data.Media;

namespace BelteLor.AdapterShares
{
  public class PickMediaAdapterShare
  {
    /// <summary>
    /// The number of pages of the open folder, as the last page request reported it.
    /// </summary>
    public int mTotalPages;

    /// <summary>
    /// The lists start empty rather than null; ChannelList stays null until the folder list is
    /// built.
    /// </summary>
    public PickMediaAdapterShare()
    {
      this.CurrentFolders = new List<string>();
      this.CurrentMediaFiles = new List<MediaFileData>();
      this.Selected = new List<MediaFileData>();
      this.GettingMoreFiles = false;
    }

    /// <summary>
    /// Download-mode channels in folder order, so that folder row n maps to entry n-1.
    /// </summary>
    public List<ChannelData> ChannelList { get; set; }
    public bool DownloadMode { get; set; }
    public MediaSortOrder SortOrder { get; set; }
    public PickMediaMode MediaMode { get; set; }
    public PickMediaType MediaType { get; set; }
    public List<string> CurrentFolders { get; set; }
    public List<MediaFileData> CurrentMediaFiles { get; set; }
    public ChannelData CurrentChannel { get; set; }
    public int LoadedPages { get; set; }
    public List<MediaFileData> Selected { get; set; }
    public ChannelData ChannelData { get; set; }
    public bool GettingMoreFiles { get; set; }

    /// <summary>
    /// Clears the lists and paging, but keeps Selected, the sort order, the modes and ChannelData.
    /// </summary>
    public void Reset()
    {
      this.CurrentFolders = new List<string>();
      this.CurrentMediaFiles = new List<MediaFileData>();
      this.LoadedPages = 0;
      this.mTotalPages = 0;
      this.CurrentChannel = null;
      GettingMoreFiles = false;
    }

    /// <summary>
    /// Linear search by MediaId that returns the index in Selected or -1, so a file object from a
    /// reloaded page still counts as selected.
    /// </summary>
    public int ContainsMediaFile(MediaFileData mediaFile)
    {
      var index = -1;

      for (int i = 0; i < Selected.Count; i++)
      {
        if (mediaFile.MediaId == Selected[i].MediaId)
        {
          index = i;
          break;
        }
      }

      return index;
    }

    /// <summary>
    /// SingleOrDefault throws if two selected entries share the id; the adapter only adds a file
    /// when it is not found already.
    /// </summary>
    public void RemoveMediaFile(MediaFileData mediaFile)
    {
      var item = Selected.SingleOrDefault(r => r.MediaId == mediaFile.MediaId);

      if (item != null)
      {
        Selected.Remove(item);
      }
    }
  }
}
