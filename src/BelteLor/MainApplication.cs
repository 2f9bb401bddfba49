using System;
using System.IO;
using Android.App;
using Android.Runtime;
using Melrotia.Localization;
using NorleRio.Views;
using BelteLor.Data;

namespace BelteLor
{
	[Application]
	public class MainApplication : Application
	{
		public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public static ITextManager TextManager
		{
			get { return Melrotia.Localization.TextManager.Current; }
		}

		public override void OnCreate()
		{
			base.OnCreate();
			Melrotia.Localization.TextManager.Current = new Melrotia.Localization.TextManager(Assets.Open("Texts.xml"));
			string personal = FilesDir.AbsolutePath;
			DataManager.Instance.InitializeAndroid(Path.Combine(personal, "BelteLor.db"));
			WebImageView.InitializeDiskCache(Path.Combine(personal, "photo.cache"));
		}
	}
}
