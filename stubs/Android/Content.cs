// Stand-in for the Android platform: Android.Content, .PM and .Res (contexts, intents, preferences, packages).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTask = 0x8000, NewTask = 0x10000000, ClearTop = 0x4000000 }
    public enum FileCreationMode { Private = 0 }

    public abstract class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard", LayoutInflaterService = "layout_inflater", TelephonyService = "phone";
        public ContentResolver ContentResolver => new ContentResolver();
        public PackageManager PackageManager => new PackageManager();
        public Resources Resources => new Resources();
        public AssetManager Assets => new AssetManager();
        public string PackageName => Host.Package;
        public Java.IO.File FilesDir => new Java.IO.File(Path.Combine(Host.Dir, "files"));
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Prefs.Get(name);
        public Java.Lang.Object GetSystemService(string name) =>
            name == ClipboardService ? Host.Clipboard : name == LayoutInflaterService ? new LayoutInflater(this) : name == TelephonyService ? new Telephony.TelephonyManager() : (Java.Lang.Object)null;
        public void StartActivity(Intent intent) => Host.Start(this, intent, -1);
    }

    public class ContextWrapper : Context
    {
        public Context BaseContext => this;
    }

    public class ContentResolver : Java.Lang.Object
    {
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
            => MediaDb.Query(uri.ToString(), projection, sortOrder);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class ClipData : Java.Lang.Object
    {
        internal string text;
        public static ClipData NewPlainText(string label, string text) => new ClipData { text = text };
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public string Text { get; set; }
        public ClipData PrimaryClip { get => Text == null ? null : ClipData.NewPlainText("", Text); set => Text = value?.text; }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW", ActionPick = "android.intent.action.PICK",
            ActionGetContent = "android.intent.action.GET_CONTENT", ActionChooser = "android.intent.action.CHOOSER";
        internal readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        internal Type Component; internal ActivityFlags Flags; internal Intent Target; internal string Mime;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();

        public static Intent CreateChooser(Intent target, string title) { var i = new Intent(ActionChooser) { Target = target }; i.extras["android.intent.extra.TITLE"] = title; return i; }
        public Intent SetClass(Context packageContext, Type type) { Component = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Mime = null; return this; }
        public Intent SetType(string type) { Mime = type; Data = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Mime = type; return this; }

        Intent Put(string name, object value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        public string[] GetStringArrayExtra(string name) => extras.TryGetValue(name, out var v) ? v as string[] : null;
        public bool GetBooleanExtra(string name, bool defaultValue) =>
            !extras.TryGetValue(name, out var v) ? defaultValue : v is bool b ? b : v is string s && bool.TryParse(s, out b) ? b : defaultValue;
        public int GetIntExtra(string name, int defaultValue) =>
            !extras.TryGetValue(name, out var v) ? defaultValue : v is int i ? i : v is string s && int.TryParse(s, out i) ? i : defaultValue;
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
    [Flags] public enum PackageInfoFlags { }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureTelephony = "android.hardware.telephony";
        public bool HasSystemFeature(string name) => true;
        public Intent GetLaunchIntentForPackage(string packageName) =>
            packageName == Host.Package && Host.Launcher != null ? new Intent(Intent.ActionMain).SetClass(null, Host.Launcher) : null;
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            packageName == Host.Package ? new PackageInfo { PackageName = Host.Package, VersionName = Host.VersionName }
            : throw new Exception("NameNotFoundException: " + packageName);
    }
}

namespace Android.Content.Res
{
    public enum ScreenLayout { SizeMask = 15, SizeNormal = 2, SizeLarge = 3 }

    public class Configuration : Java.Lang.Object
    {
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
    }

    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration => new Configuration();
        public Graphics.Drawables.Drawable GetDrawable(int id) => new Graphics.Drawables.Drawable { id = id };
    }

    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Host.AppDir, "Assets", fileName));
    }
}
