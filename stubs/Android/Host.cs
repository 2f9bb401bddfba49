// Stand-in for the Android platform: the runtime part (UI queue, activity stack, app resources, inflater,
// media store, preferences). Host is internal; the device drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
    public static class ResourceIdManager { public static void UpdateIdValues() { } }

    public enum JniHandleOwnership { DoNotTransfer = 0 }

    internal class ExitException : Exception { }

    internal class Pending { internal Activity From; internal int Code; internal Intent Intent; }

    internal static class Host
    {
        internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        internal static string Dir = Path.GetFullPath("device"), AppDir = ".", Package = "", VersionName = "1.0", AppLabel;
        internal static int Window = 10;
        internal static Type Launcher, Res;
        internal static Application Application;
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<string> Toasts = new List<string>(), Opened = new List<string>();
        internal static readonly List<Exception> Errors = new List<Exception>();
        internal static ClipboardManager Clipboard = new ClipboardManager();
        internal static Pending Pick;
        internal static bool Exited, Verbose = Environment.GetEnvironmentVariable("DEVICE_LOG") == "1";
        internal static Thread UiThread;
        internal static int Launching;
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly Dictionary<string, Dictionary<string, int>> ids = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
        static readonly Dictionary<string, XElement> xml = new Dictionary<string, XElement>();
        static Dictionary<string, string> strings = new Dictionary<string, string>();
        internal static readonly Dictionary<string, Prefs> Prefs = new Dictionary<string, Prefs>();
        static int nextId = 0x7f7f0000;

        internal static string Sdcard => Path.Combine(Dir, "sdcard");
        internal static Activity Top => Stack.LastOrDefault();

        internal static void Reset(string dir, string appDir, Assembly app)
        {
            Dir = Path.GetFullPath(dir); AppDir = appDir;
            foreach (var d in new[] { "sdcard", "files", "shared_prefs" }) Directory.CreateDirectory(Path.Combine(Dir, d));
            lock (queue) queue.Clear();
            Stack.Clear(); Toasts.Clear(); Opened.Clear(); Errors.Clear(); Prefs.Clear(); xml.Clear(); ids.Clear(); names.Clear();
            Clipboard = new ClipboardManager(); Pick = null; Exited = false; Application = null; Launching = 0;
            Res = FindResource(app);
            foreach (var cls in new[] { "Id", "Layout", "Menu", "Drawable", "String" })
            {
                var byName = ids[cls] = new Dictionary<string, int>(); var byId = names[cls] = new Dictionary<int, string>();
                foreach (var f in Res?.GetNestedType(cls)?.GetFields(BindingFlags.Public | BindingFlags.Static) ?? new FieldInfo[0])
                    if (f.FieldType == typeof(int)) { int v = (int)f.GetValue(null); byName[f.Name] = v; if (!byId.ContainsKey(v)) byId[v] = f.Name; }
            }
            var sx = Load(Path.Combine(AppDir, "Resources", "values", "strings.xml"));
            strings = sx?.Elements("string").GroupBy(e => (string)e.Attribute("name")).ToDictionary(g => g.Key, g => Unescape(g.First().Value)) ?? new Dictionary<string, string>();
            var m = Load(Path.Combine(AppDir, "Properties", "AndroidManifest.xml"));
            Package = (string)m?.Attribute("package") ?? app.GetName().Name.ToLowerInvariant();
            VersionName = (string)m?.Attribute(A + "versionName") ?? "1.0";
            AppLabel = Str((string)m?.Element("application")?.Attribute(A + "label"));
        }

        static XElement Load(string path) => File.Exists(path) ? XDocument.Load(path).Root : null;
        static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Trim('"');

        internal static Type[] Types(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        static Type FindResource(Assembly app)
        {
            var all = Types(app).Where(t => t.Name == "Resource" && t.GetNestedType("Id") != null).ToList();
            return all.FirstOrDefault(t => t.Namespace == app.GetName().Name) ?? all.FirstOrDefault();
        }

        // resources
        internal static string Name(string cls, int id) => names.TryGetValue(cls, out var d) && d.TryGetValue(id, out var n) ? n : null;
        internal static int IdOf(string name)
        {
            var d = ids["Id"];
            if (!d.TryGetValue(name, out var v)) { d[name] = v = nextId++; names["Id"][v] = name; }
            return v;
        }
        internal static int LayoutId(string name) => ids["Layout"].TryGetValue(name, out var v) ? v : throw new ArgumentException("no layout " + name);
        internal static string RefName(string v) => v?.Substring(v.IndexOf('/') + 1);
        internal static string Str(string v) => v != null && v.StartsWith("@string/") ? (strings.TryGetValue(RefName(v), out var s) ? s : v) : v;

        internal static XElement Xml(string kind, int id)
        {
            var name = Name(kind == "layout" ? "Layout" : "Menu", id) ?? throw new ArgumentException($"no {kind} resource 0x{id:x}");
            var key = kind + "/" + name;
            lock (xml)
            {
                if (xml.TryGetValue(key, out var e)) return e;
                var path = new[] { ".axml", ".xml" }.Select(x => Path.Combine(AppDir, "Resources", kind, name + x)).FirstOrDefault(File.Exists)
                    ?? throw new FileNotFoundException($"{kind} file for {name} not found under {AppDir}/Resources/{kind}");
                return xml[key] = XDocument.Load(path).Root;
            }
        }

        // UI queue
        internal static void Post(Action a) { lock (queue) queue.Enqueue(a); }
        internal static void RunOnUi(Action a) { if (Thread.CurrentThread == UiThread) a(); else Post(a); }
        internal static bool Pump()
        {
            bool any = false;
            for (; ; )
            {
                Action a;
                lock (queue) { if (queue.Count == 0 || Exited) return any; a = queue.Dequeue(); }
                any = true; Run(a);
            }
        }
        internal static void Run(Action a)
        {
            if (Exited) return;
            try { a(); }
            catch (Exception e) when (!(e is ExitException)) { if (!Exited) lock (Errors) Errors.Add(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
            catch (ExitException) { }
        }
        internal static void Exit() { Exited = true; lock (queue) queue.Clear(); throw new ExitException(); }
        internal static void Log(string tag, string msg) { if (Verbose) Console.Error.WriteLine($"D/{tag}: {msg}"); }

        // app background work: pool threads running work that flowed from the UI thread. A work item older than
        // LoopMs that is sleeping or waiting counts as a background loop (e.g. an upload thread) and is not waited for.
        internal static int LoopMs = 2000;
        static readonly object token = new object();
        static readonly Dictionary<int, (Thread thread, DateTime since)> busy = new Dictionary<int, (Thread, DateTime)>();
        static readonly AsyncLocal<object> track = new AsyncLocal<object>(e =>
        {
            if (!e.ThreadContextChanged || !Thread.CurrentThread.IsThreadPoolThread) return;
            int id = Thread.CurrentThread.ManagedThreadId;
            lock (busy) { if (e.CurrentValue != null) busy[id] = (Thread.CurrentThread, DateTime.UtcNow); else busy.Remove(id); }
        });
        internal static void Track() => track.Value = token;
        internal static int Busy
        {
            get
            {
                int ui = UiThread?.ManagedThreadId ?? -1;
                var old = DateTime.UtcNow.AddMilliseconds(-LoopMs);
                lock (busy) return busy.Count(b => b.Key != ui && (b.Value.since > old || (b.Value.thread.ThreadState & ThreadState.WaitSleepJoin) == 0));
            }
        }

        // activities
        internal static Activity ActivityOf(Context c) => c as Activity ?? Top;

        internal static void Start(Context from, Intent intent, int code)
        {
            var act = from as Activity ?? Top;
            if (intent.Component == null) { Outside(act, intent, code); return; }
            Interlocked.Increment(ref Launching);
            Post(() => { Interlocked.Decrement(ref Launching); Launch(act, intent, code); });
        }

        static void Launch(Activity from, Intent intent, int code)
        {
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask))
                foreach (var a in Stack.AsEnumerable().Reverse().ToArray()) a.Destroy();
            else if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
            {
                int i = Stack.FindIndex(a => a.GetType() == intent.Component);
                if (i >= 0) foreach (var a in Stack.Skip(i).Reverse().ToArray()) a.Destroy();
            }
            var prev = Top;
            prev?.Pause();
            var attr = intent.Component.GetCustomAttribute<ActivityAttribute>();
            var act = (Activity)Activator.CreateInstance(intent.Component);
            act.Intent = intent; act.caller = code >= 0 ? from : null; act.requestCode = code;
            act.Title = Str(attr?.Label) ?? AppLabel ?? intent.Component.Name;
            Stack.Add(act);
            act.Create();
            if (prev != null && Stack.Contains(prev))
            {
                if (prev.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) prev.Destroy(); else prev.Stop();
            }
        }

        internal static void Finished(Activity a)
        {
            if (!Stack.Contains(a)) return;
            bool top = a == Top;
            a.Pause();
            Stack.Remove(a);
            if (a.caller != null && Stack.Contains(a.caller)) a.caller.DeliverResult(a.requestCode, a.resultCode, a.resultData);
            if (top && Top != null && Launching == 0 && Pick?.From != Top) Top.Resume();
            a.Destroy();
        }

        static readonly string[] pickActions = { Intent.ActionPick, Intent.ActionGetContent, Provider.MediaStore.ActionVideoCapture, Provider.MediaStore.ActionImageCapture, "android.provider.MediaStore.RECORD_SOUND" };

        static void Outside(Activity from, Intent intent, int code)
        {
            var t = intent.Action == Intent.ActionChooser && intent.Target != null ? intent.Target : intent;
            if (code >= 0 && from != null && pickActions.Contains(t.Action))
            {
                Pick = new Pending { From = from, Code = code, Intent = t };
                Post(from.Pause);
                return;
            }
            lock (Opened) Opened.Add(Describe(t));
            if (code >= 0 && from != null) Post(() => from.DeliverResult(code, Android.App.Result.Canceled, null));
        }

        internal static void Deliver(Android.App.Result result, Intent data)
        {
            var p = Pick; Pick = null;
            if (p == null || !Stack.Contains(p.From)) return;
            p.From.DeliverResult(p.Code, result, data);
            if (p.From == Top) p.From.Resume();
        }

        internal static string Describe(Intent i)
        {
            var parts = new List<string> { (i.Action ?? "").Replace("android.intent.action.", "") };
            if (i.Data != null) parts.Add(i.Data.ToString());
            if (i.Mime != null) parts.Add(i.Mime);
            parts.AddRange(i.extras.Select(kv => kv.Key + "=" + (kv.Value is Array arr ? string.Join(",", arr.Cast<object>()) : kv.Value)));
            return string.Join(" ", parts.Where(p => p != ""));
        }
    }

    internal class XmlAttrs : Java.Lang.Object, IAttributeSet
    {
        readonly XElement e;
        internal XmlAttrs(XElement e) { this.e = e; }
        internal string this[string name] => (string)(e.Attribute(Host.A + name) ?? e.Attribute(name));
        internal string Str(string name) => Host.Str(this[name]);
    }

    internal static class Inflater
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static View Inflate(Context ctx, int layout, ViewGroup root, bool attach)
        {
            var e = Host.Xml("layout", layout);
            if (e.Name.LocalName == "merge")
            {
                foreach (var c in e.Elements()) Add(root, Build(ctx, c));
                return root;
            }
            var v = Build(ctx, e);
            if (root != null && attach) { root.AddView(v); return root; }
            return v;
        }

        static void Add(ViewGroup g, View v) { if (v != null && !(g is AbsListView)) g.AddView(v); }

        static View Build(Context ctx, XElement e)
        {
            var name = e.Name.LocalName;
            if (name == "include")
            {
                var v = Inflate(ctx, Host.LayoutId(Host.RefName((string)e.Attribute("layout"))), null, false);
                var id = Host.RefName((string)e.Attribute(Host.A + "id"));
                if (id != null) { v.Id = Host.IdOf(id); v.idName = id; }
                return v;
            }
            if (name == "requestFocus") return null;
            var type = TypeOf(name, e.HasElements);
            View view;
            try { view = (View)Activator.CreateInstance(type, ctx, new XmlAttrs(e)); }
            catch (TargetInvocationException x) { ExceptionDispatchInfo.Capture(x.InnerException).Throw(); throw; }
            if (view is ViewGroup g) foreach (var c in e.Elements()) Add(g, Build(ctx, c));
            return view;
        }

        static Type TypeOf(string name, bool container)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var t)) return t ?? (container ? typeof(LinearLayout) : typeof(View));
                var own = typeof(View).Assembly;
                if (name == "android.support.v4.widget.DrawerLayout") t = typeof(Support.V4.Widget.DrawerLayout);
                else if (!name.Contains('.')) t = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => own.GetType(ns + name)).FirstOrDefault(x => x != null);
                else t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null)
                    ?? throw new TypeLoadException("layout names unknown view class " + name);
                types[name] = t;
                return t ?? (container ? typeof(LinearLayout) : typeof(View));
            }
        }

        internal static void InflateMenu(int menuRes, IMenu menu)
        {
            var m = (MenuImpl)menu;
            foreach (var it in Host.Xml("menu", menuRes).Descendants().Where(x => x.Name.LocalName == "item"))
            {
                var a = new XmlAttrs(it);
                var name = Host.RefName(a["id"]);
                var item = m.AddItem(name == null ? 0 : Host.IdOf(name), a.Str("title"), name);
                item.Visible = a["visible"] != "false";
            }
        }
    }

    internal static class MediaDb
    {
        internal const string Images = "content://media/external/images/media", Video = "content://media/external/video/media";
        static readonly string[] img = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" }, vid = { ".mp4", ".3gp", ".mov", ".mkv", ".webm", ".avi", ".m4v" };

        internal static bool IsVideo(string path) => vid.Contains(Path.GetExtension(path).ToLowerInvariant());
        internal static bool IsImage(string path) => img.Contains(Path.GetExtension(path).ToLowerInvariant());

        internal static int IdOf(string path)
        {
            uint h = 2166136261;
            foreach (char c in Path.GetFullPath(path)) h = (h ^ c) * 16777619;
            return (int)(h & 0x7fffffff);
        }

        internal static string UriOf(string path) => IsImage(path) ? Images + "/" + IdOf(path) : IsVideo(path) ? Video + "/" + IdOf(path) : "file://" + Path.GetFullPath(path);

        internal static ICursor Query(string uri, string[] projection, string sortOrder)
        {
            IEnumerable<string> files;
            if (uri.StartsWith("file://")) files = new[] { Uri.UnescapeDataString(uri.Substring(7)) }.Where(File.Exists);
            else
            {
                var kind = uri.StartsWith(Video) ? vid : uri.StartsWith(Images) ? img : new string[0];
                files = Directory.Exists(Host.Sdcard) ? Directory.EnumerateFiles(Host.Sdcard, "*", SearchOption.AllDirectories).Where(f => kind.Contains(Path.GetExtension(f).ToLowerInvariant())) : new string[0];
                var last = uri.Substring(uri.LastIndexOf('/') + 1);
                if (int.TryParse(last, out var id)) files = files.Where(f => IdOf(f) == id);
            }
            var rows = files.OrderBy(f => f, StringComparer.Ordinal).Select(f =>
            {
                var fi = new FileInfo(f);
                long ms = (long)(fi.LastWriteTimeUtc - new DateTime(1970, 1, 1)).TotalMilliseconds;
                return new Dictionary<string, object>
                {
                    ["_id"] = IdOf(f), ["_data"] = Path.GetFullPath(f), ["datetaken"] = ms, ["date_added"] = ms / 1000, ["date_modified"] = ms / 1000,
                    ["_display_name"] = fi.Name, ["title"] = Path.GetFileNameWithoutExtension(f), ["_size"] = fi.Length, ["duration"] = 0,
                    ["mime_type"] = (IsVideo(f) ? "video/" : "image/") + fi.Extension.TrimStart('.').ToLowerInvariant(),
                };
            }).ToList();
            if (!string.IsNullOrEmpty(sortOrder))
            {
                var p = sortOrder.Trim().Split(' ');
                if (rows.Count > 0 && rows[0].ContainsKey(p[0]))
                    rows = (p.Length > 1 && p[1].ToUpperInvariant() == "DESC" ? rows.OrderByDescending(r => (IComparable)r[p[0]]) : rows.OrderBy(r => (IComparable)r[p[0]])).ToList();
            }
            var cols = projection ?? (rows.Count > 0 ? rows[0].Keys.ToArray() : new[] { "_id", "_data" });
            return new Cursor(cols, rows);
        }
    }

    internal class Cursor : Java.Lang.Object, ICursor
    {
        readonly string[] cols; readonly List<Dictionary<string, object>> rows; int pos = -1;
        internal Cursor(string[] cols, List<Dictionary<string, object>> rows) { this.cols = cols; this.rows = rows; }
        public int Count => rows.Count;
        public bool MoveToFirst() => MoveToPosition(0);
        public bool MoveToPosition(int position) { pos = Math.Max(-1, Math.Min(position, rows.Count)); return pos >= 0 && pos < rows.Count; }
        public int GetColumnIndex(string name) => Array.IndexOf(cols, name);
        public int GetColumnIndexOrThrow(string name) { int i = GetColumnIndex(name); if (i < 0) throw new ArgumentException("column '" + name + "' does not exist"); return i; }
        object Get(int col) => rows[pos].TryGetValue(cols[col], out var v) ? v : null;
        public int GetInt(int col) => Convert.ToInt32(Get(col));
        public long GetLong(int col) => Convert.ToInt64(Get(col));
        public string GetString(int col) => Get(col)?.ToString();
        public void Close() { }
    }

    internal class Prefs : Java.Lang.Object, ISharedPreferences
    {
        readonly string file;
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

        internal static Prefs Get(string name)
        {
            lock (Host.Prefs)
                return Host.Prefs.TryGetValue(name, out var p) ? p : Host.Prefs[name] = new Prefs(Path.Combine(Host.Dir, "shared_prefs", name + ".xml"));
        }

        Prefs(string file)
        {
            this.file = file;
            if (!File.Exists(file)) return;
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                string k = (string)e.Attribute("name"), v = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string": Map[k] = e.Value; break;
                    case "boolean": Map[k] = v == "true"; break;
                    case "int": Map[k] = int.Parse(v); break;
                    case "long": Map[k] = long.Parse(v); break;
                    case "float": Map[k] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); break;
                }
            }
        }

        T Read<T>(string key, T def) { lock (Map) return Map.TryGetValue(key, out var v) ? (T)v : def; }
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public float GetFloat(string key, float defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public string GetString(string key, string defValue) => Read(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        internal void Commit(Dictionary<string, object> edits)
        {
            lock (Map)
            {
                foreach (var kv in edits) if (kv.Value == null) Map.Remove(kv.Key); else Map[kv.Key] = kv.Value;
                var root = new XElement("map", Map.Select(kv => kv.Value is string s ? new XElement("string", new XAttribute("name", kv.Key), s)
                    : new XElement(kv.Value is bool ? "boolean" : kv.Value is int ? "int" : kv.Value is long ? "long" : "float", new XAttribute("name", kv.Key),
                        new XAttribute("value", kv.Value is bool b ? (b ? "true" : "false") : Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture)))));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "<?xml version='1.0' encoding='utf-8' standalone='yes' ?>\n" + root);
            }
        }

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly Prefs p; readonly Dictionary<string, object> edits = new Dictionary<string, object>();
            internal Editor(Prefs p) { this.p = p; }
            ISharedPreferencesEditor Put(string k, object v) { edits[k] = v; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public bool Commit() { p.Commit(edits); return true; }
        }
    }
}
