using Android.App;
using Android.Content.PM;

namespace BelteLor.Activities.Media
{
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MediaPublishActivity : BaseActivity
	{
	}
}
