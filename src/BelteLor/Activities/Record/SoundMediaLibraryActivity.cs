using Android.App;
using Android.Content.PM;

namespace BelteLor.Activities.Record
{
	[Activity(Label = "BelteLor", ScreenOrientation = ScreenOrientation.Portrait)]
	public class SoundMediaLibraryActivity : BaseActivity
	{
	}
}
