/*
 * Bundles the state of a media detail view: the loaded file list and current index, the current
 * file and channel, the sort order and search string, paging counters and a community flag. The
 * static methods turn it into an XML string and back with XmlSerializer, which writes these public
 * fields. Both methods log failures to the console instead of throwing. Serializing null gives an
 * empty string, which deserializes back to null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BelteLor.Data;
using BelteLor.Data.Channel;
using BelteLor.Data.Media;

namespace BelteLor.Containers
{
	public class MediaDetailContainer
	{
		public List<MediaFileData> mMediaFiles;
		public int mMediaFilesIndex;
		public MediaFileData mData;
		public ChannelData mChannelData;
		public MediaSortOrder mSortOrder;
		public string mSearchString;
		public int mTotalPages;
        public int mLoadedPages;
		public bool mBeltelorCommunity;

		/// <summary>
		/// Returns an empty string for null input or when serialization throws.
		/// </summary>
		public static string SerializeMediaDetailContainer(MediaDetailContainer mediaDetailContainer)
		{
			string serializedString = string.Empty;

			try 
			{			
				if(mediaDetailContainer != null) {
					using (var sw = new StringWriter()) {					
						XmlSerializer serializer = new XmlSerializer(typeof(MediaDetailContainer));
						serializer.Serialize(sw, mediaDetailContainer);
						serializedString = sw.ToString();
					}
				}
			} 
			catch (Exception e) 
			{
				Console.WriteLine ("Error in serializing a MediaDetailContainer " + e.Message + " - " + e.StackTrace);
			}

			return serializedString;
		}

		/// <summary>
		/// Returns null for null or empty input, or when the XML cannot be read.
		/// </summary>
		public static MediaDetailContainer DeserializeMediaDetailContainer(string serializedString)
		{
			MediaDetailContainer detailContainer = null;

			try 
			{			
				if(!string.IsNullOrEmpty(serializedString)) {
					using (StringReader reader = new StringReader(serializedString)) {
						XmlSerializer serializer = new XmlSerializer(typeof(MediaDetailContainer));
						detailContainer = (MediaDetailContainer)serializer.Deserialize(reader);
					}
				}
			} 
			catch (Exception e) 
			{
				Console.WriteLine ("Error in deserializing to a MediaDetailContainer " + e.Message + " - " + e.StackTrace);
			}

			return detailContainer;
		}
	}
}
