// Stand-in for the Android platform: the smaller namespaces (framework resources, cursor, graphics, media,
// OS, media store, telephony, text, util). Media keeps state and files but makes no sound or picture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Id { public const int Home = 16908332; }
        public sealed class Layout { public const int SimpleListItem1 = 17367043; }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToPosition(int position);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Graphics
{
    public enum Format { Rgb565 = 4 }

    public struct Color
    {
        public static Color Transparent => new Color();
        public static Color White => new Color();
    }

    public class Point : Java.Lang.Object
    {
        public Point() { }
        public int X { get; set; }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal readonly byte[] data;
        internal Bitmap(byte[] data) { this.data = data; }
        public void Recycle() { }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts) => length > 0 ? new Bitmap(data) : null;
        public static Bitmap DecodeStream(Stream stream)
        {
            var m = new MemoryStream();
            stream.CopyTo(m);
            return m.Length > 0 ? new Bitmap(m.ToArray()) : null;
        }
        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? new Bitmap(File.ReadAllBytes(pathName)) : null;

        public class Options : Java.Lang.Object
        {
            public bool InDither { get; set; }
            public bool InPurgeable { get; set; }
            public bool InInputShareable { get; set; }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal int id;
        public int IntrinsicWidth => 48;
        public int IntrinsicHeight => 48;
    }
}

namespace Android.Media
{
    public enum Stream { Music = 3 }
    public enum AudioSource { Mic = 1 }
    public enum OutputFormat { ThreeGpp = 1 }
    public enum AudioEncoder { AmrNb = 1 }

    public class MediaPlayer : Java.Lang.Object
    {
        internal string source; IOnCompletionListener completion;
        public MediaPlayer() { }
        public event EventHandler Prepared;
        public event EventHandler<BufferingUpdateEventArgs> BufferingUpdate;
        public event EventHandler<ErrorEventArgs> Error;
        public bool IsPlaying { get; private set; }
        public int AudioSessionId => 1;
        public int CurrentPosition { get; private set; }
        public int Duration => 0;
        public int VideoWidth => 640;
        public int VideoHeight => 360;
        public void SetDataSource(string path) => source = path;
        public void SetAudioStreamType(Stream streamtype) { }
        public void SetDisplay(ISurfaceHolder sh) { if (sh is SurfaceView.SurfaceHolder h) h.view.player = this; }
        public void SetOnCompletionListener(IOnCompletionListener listener) => completion = listener;
        public void Prepare() { }
        public void PrepareAsync() => Host.Post(() => Prepared?.Invoke(this, EventArgs.Empty));
        public void Start() => IsPlaying = true;
        public void Pause() => IsPlaying = false;
        public void Stop() => IsPlaying = false;
        public void SeekTo(int msec) => CurrentPosition = msec;
        public void Reset() { IsPlaying = false; source = null; CurrentPosition = 0; }
        public void Release() => Reset();

        public interface IOnCompletionListener { void OnCompletion(MediaPlayer mp); }
        public class BufferingUpdateEventArgs : EventArgs { }
        public class ErrorEventArgs : EventArgs { }
    }

    public class MediaRecorder : Java.Lang.Object
    {
        string file; DateTime started;
        public void SetAudioSource(AudioSource audioSource) { }
        public void SetOutputFormat(OutputFormat outputFormat) { }
        public void SetAudioEncoder(AudioEncoder audioEncoder) { }
        public void SetOutputFile(string path) => file = path;
        public void Prepare() { }
        public void Start() { started = DateTime.Now; File.WriteAllBytes(file, new byte[0]); }
        public void Stop()
        {
            var ms = (int)(DateTime.Now - started).TotalMilliseconds;
            File.WriteAllText(file, "stand-in recording, " + ms + " ms");
        }
        public void Release() { file = null; }
    }

    public class MediaScannerConnection : Java.Lang.Object
    {
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            if (callback != null) foreach (var p in paths) Host.Post(() => callback.OnScanCompleted(p, Android.Net.Uri.Parse(MediaDb.UriOf(p))));
        }

        public interface IOnScanCompletedListener { void OnScanCompleted(string path, Android.Net.Uri uri); }
    }

    public class ThumbnailUtils : Java.Lang.Object
    {
        // A frame of an existing video: nothing is drawn, so the bitmap holds no picture.
        public static Graphics.Bitmap CreateVideoThumbnail(string filePath, Provider.ThumbnailKind kind) => File.Exists(filePath) ? new Graphics.Bitmap(new byte[0]) : null;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string s;
        Uri(string s) { this.s = s; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => s;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public class Build : Java.Lang.Object
    {
        public static string Manufacturer => "Generic";
        public static string Model => "Stand-in phone";
        public class VERSION : Java.Lang.Object { public static string Release => "4.4"; }
    }

    public class Environment : Java.Lang.Object
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Host.Sdcard);
    }
}

namespace Android.Provider
{
    public enum ThumbnailKind { MiniKind = 1 }

    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE", ActionImageCapture = "android.media.action.IMAGE_CAPTURE";

        public sealed class Images : Java.Lang.Object
        {
            public class ImageColumns { public const string Id = "_id", Data = "_data", DateTaken = "datetaken"; }
            public sealed class Thumbnails { public const string Data = "_data"; }
            public sealed class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse(MediaDb.Images);
                public static class InterfaceConsts { public const string Data = "_data"; }
            }
        }

        public sealed class Video : Java.Lang.Object
        {
            public class VideoColumns { public const string Id = "_id", Data = "_data", DateTaken = "datetaken", Duration = "duration"; }
            public sealed class Media { public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse(MediaDb.Video); }
        }
    }
}

namespace Android.Telephony
{
    public enum PhoneType { None = 0, Gsm = 1 }
    public class TelephonyManager : Java.Lang.Object { public PhoneType PhoneType => PhoneType.Gsm; }
}

namespace Android.Text
{
    [Flags] public enum InputTypes { ClassText = 1, TextFlagNoSuggestions = 0x80000 }
    public interface ISpanned : Java.Lang.ICharSequence { }

    public class Html : Java.Lang.Object
    {
        class Spanned : Java.Lang.Object, ISpanned { internal string s; public override string ToString() => s; }
        public static ISpanned FromHtml(string source) =>
            new Spanned { s = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(source ?? "", @"<br\s*/?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "")) };
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    public sealed class Log
    {
        public static int Debug(string tag, string msg) { Host.Log(tag, msg); return 0; }
    }

    public class SparseBooleanArray : Java.Lang.Object
    {
        readonly Dictionary<int, bool> map = new Dictionary<int, bool>();
        public SparseBooleanArray() { }
        public bool Get(int key) => map.TryGetValue(key, out var v) && v;
        public void Put(int key, bool value) => map[key] = value;
        public void Clear() => map.Clear();
    }
}

