using Android.App;
using Android.Content.PM;

namespace BelteLor.Activities.MultiUpload
{
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MultiUploadPickerActivity : BaseActivity
	{
	}
}
