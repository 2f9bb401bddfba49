using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Provider;
using Android.Util;
using Android.Widget;
using BelteLor.Adapters;

namespace BelteLor.Views
{
	/// <summary>
	/// Loads the thumbnail of a media store row off the UI thread; a row rebound to another item drops the
	/// late result.
	/// </summary>
	public class GalleryImageView : ImageView
	{
		int mMediaStoreId;

		public GalleryImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public void LoadAsync(int mediaStoreId, string thumbPath, int mediaType, ImageView.ScaleType scaleType)
		{
			SetScaleType(scaleType);
			if (mMediaStoreId == mediaStoreId)
			{
				return;
			}
			mMediaStoreId = mediaStoreId;
			SetImageBitmap(null);

			ThreadPool.QueueUserWorkItem(delegate
			{
				// For a video the path is the video file itself.
				Bitmap bitmap = mediaType == (int)GalleryAdapter.MediaDetails.MediaType.Video
					? ThumbnailUtils.CreateVideoThumbnail(thumbPath, ThumbnailKind.MiniKind)
					: BitmapFactory.DecodeFile(thumbPath);
				((Activity)Context).RunOnUiThread(delegate
				{
					if (mMediaStoreId == mediaStoreId)
					{
						SetImageBitmap(bitmap);
					}
				});
			});
		}
	}
}
