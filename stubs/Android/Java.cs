// Stand-in for the Android platform: the Java.* types the app calls (no JVM; plain .NET behind them).
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace Java.Lang
{
    public interface ICharSequence { }

    public class Object : IDisposable
    {
        public Object() { }
        public Class Class => new Class();
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
        public static implicit operator Object(int value) => new Boxed(value);
        public static explicit operator int(Object value) => (int)((Boxed)value).Value;
    }

    internal class Boxed : Object
    {
        internal readonly object Value;
        internal Boxed(object value) { Value = value; }
        public override string ToString() => Value.ToString();
    }

    public class String : Object, ICharSequence
    {
        readonly string s;
        public String(string s) { this.s = s; }
        public override string ToString() => s;
    }

    public class Class : Object
    {
        public Reflect.Field GetDeclaredField(string name) => new Reflect.Field();
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public sealed class JavaSystem
    {
        public static void Exit(int status) => Android.Runtime.Host.Exit();
    }
}

namespace Java.Lang.Reflect
{
    public class Field : Java.Lang.Object
    {
        public bool Accessible { get; set; }
        public void SetBoolean(Java.Lang.Object obj, bool value) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;
        public File(string pathname) { path = pathname.Length > 1 ? pathname.TrimEnd('/') : pathname; }
        public File(string parent, string child) : this(child == "" ? parent : parent.TrimEnd('/') + "/" + child) { }
        public File(File parent, string child) : this(parent.Path, child) { }
        public static string Separator => "/";
        public string Path => path;
        public string AbsolutePath => System.IO.Path.IsPathRooted(path) ? path : System.IO.Path.Combine(Directory.GetCurrentDirectory(), path);
        public string CanonicalPath => System.IO.Path.GetFullPath(AbsolutePath);
        public string Name => System.IO.Path.GetFileName(path);
        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
        public bool Mkdirs() { if (Exists()) return false; Directory.CreateDirectory(path); return true; }
        public long Length() => System.IO.File.Exists(path) ? new FileInfo(path).Length : 0;
        public long LastModified() => Exists() ? (long)(System.IO.File.GetLastWriteTimeUtc(path) - new DateTime(1970, 1, 1)).TotalMilliseconds : 0;
        public bool Delete()
        {
            if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
            else if (Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any()) Directory.Delete(path);
            else return false;
            return true;
        }
        public File[] ListFiles() => Directory.Exists(path) ? Directory.GetFileSystemEntries(path).OrderBy(p => p, StringComparer.Ordinal).Select(p => new File(p)).ToArray() : null;
        public override string ToString() => path;
    }
}

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        readonly string url;
        public URL(string spec) { url = spec; }
        public Stream OpenStream() => WebRequest.Create(url).GetResponse().GetResponseStream();
    }
}

namespace Java.Util
{
    public enum CalendarField { Year = 1, Month = 2, DayOfMonth = 5 }

    public class Calendar : Java.Lang.Object
    {
        DateTime time = DateTime.Now;
        public static Calendar Instance => new Calendar();
        public long TimeInMillis
        {
            get => (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
            set => time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(value).ToLocalTime();
        }
        public int Get(CalendarField field) => field == CalendarField.Year ? time.Year : field == CalendarField.Month ? time.Month - 1 : time.Day;
    }
}
