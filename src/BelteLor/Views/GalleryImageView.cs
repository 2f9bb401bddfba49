using Android.Content;
using Android.Util;
using Android.Widget;

namespace BelteLor.Views
{
	public class GalleryImageView : ImageView
	{
		public GalleryImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public void LoadAsync(int mediaStoreId, string thumbPath, int mediaType, ImageView.ScaleType scaleType)
		{
		}
	}
}
