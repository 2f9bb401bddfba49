// Stand-in for the Android platform: the device, the host's part of it. Phone launches an app assembly
// on the stand-in, acts like a finger for typed commands, runs the UI queue until the app is idle and
// prints the screen as text. Used by the CLI (Program) and in-process by tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device
{
    public class Phone
    {
        readonly string appPath, dir;
        Assembly app;
        int toastsSeen, openedSeen, errorsSeen;

        public Phone(string appDllPath, string deviceDir = null)
        {
            appPath = Path.GetFullPath(appDllPath);
            dir = Path.GetFullPath(deviceDir ?? Environment.GetEnvironmentVariable("DEVICE_DIR") ?? "device");
        }

        public int TimeoutMs { get; set; } = 15000;
        public int ListRows { get => Host.Window; set => Host.Window = value; }
        public int LoopMs { get => Host.LoopMs; set => Host.LoopMs = value; }
        public string Dir => dir;
        public string LastError { get; private set; }
        public Activity Current => Host.Top;
        public IList<string> Opened { get { lock (Host.Opened) return Host.Opened.ToList(); } }
        public IList<Exception> Errors { get { lock (Host.Errors) return Host.Errors.ToList(); } }
        public string Clipboard => Host.Clipboard.Text;
        public bool Exited => Host.Exited;
        public Dialog Dialog => Host.Top?.dialogs.LastOrDefault();

        public string Start()
        {
            var an = AssemblyName.GetAssemblyName(appPath);
            var name = an.Name;
            app = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (app == null) try { app = Assembly.Load(an); } catch (IOException) { app = Assembly.LoadFrom(appPath); }
            foreach (var r in app.GetReferencedAssemblies()) try { Assembly.Load(r); } catch { }
            Host.UiThread = Thread.CurrentThread;
            Host.Track();
            Host.Reset(dir, Path.GetDirectoryName(appPath), app);
            toastsSeen = openedSeen = errorsSeen = 0;
            var types = Host.Types(app);
            Host.Launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var appType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null)
                ?? types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
            var label = appType?.GetCustomAttribute<ApplicationAttribute>()?.Label;
            if (label != null) Host.AppLabel = Host.Str(label);
            Host.Run(() =>
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                Host.Application = appType == null ? new Application()
                    : appType.GetConstructor(flags, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null) is ConstructorInfo c
                        ? (Application)c.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
                        : (Application)Activator.CreateInstance(appType, true);
                Host.Application.OnCreate();
            });
            if (Host.Launcher == null) LastError = "no [Activity(MainLauncher = true)] in " + name;
            else Host.Run(() => Host.Start(Host.Application, new Intent(Intent.ActionMain).SetClass(Host.Application, Host.Launcher), -1));
            Idle();
            return Screen(LastError);
        }

        /// <summary>Runs one command, lets the app settle and returns the screen.</summary>
        public string Do(string command)
        {
            Host.UiThread = Thread.CurrentThread;
            Host.Track();
            LastError = null;
            Host.Pump();
            try { Execute(command.Trim()); }
            catch (CommandException e) { LastError = e.Message; }
            catch (Exception e) { Host.Run(() => ExceptionDispatchInfo.Capture(e).Throw()); }
            Idle();
            return Screen(LastError);
        }

        /// <summary>Runs what the UI queue holds (the phone between commands).</summary>
        public void Pump() => Host.Pump();

        /// <summary>Runs the UI queue until it is empty and no app work runs on the thread pool (bounded by TimeoutMs).</summary>
        public void Idle()
        {
            Host.UiThread = Thread.CurrentThread;
            var sw = Stopwatch.StartNew();
            int quiet = 0;
            while (!Host.Exited && sw.ElapsedMilliseconds < TimeoutMs)
            {
                if (Host.Pump() || Host.Busy > 0) { quiet = 0; Thread.Sleep(2); continue; }
                if (++quiet >= 4) break;
                Thread.Sleep(15);
            }
            Host.Pump();
        }

        public T Find<T>(string id) where T : View => (T)Lookup(id, false);

        class CommandException : Exception { public CommandException(string m) : base(m) { } }
        static CommandException Err(string m) => new CommandException(m);

        void Execute(string line)
        {
            var w = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string cmd = w.Length > 0 ? w[0].ToLowerInvariant() : "", a1 = w.Length > 1 ? w[1] : null, rest = w.Length > 2 ? w[2] : "";
            var act = Host.Top;
            if (Host.Exited) throw Err("app exited");
            switch (cmd)
            {
                case "": case "screen": return;
                case "wait": for (var end = DateTime.UtcNow.AddMilliseconds(int.TryParse(a1, out var ms) ? ms : 1000); DateTime.UtcNow < end; Thread.Sleep(10)) Host.Pump(); return;
                case "start": StartActivity(a1, line.Split(' ').Skip(2)); return;
                case "pick": Pick(line.Substring(4).Trim().Trim('"')); return;
                case "dialog": PressDialog(line.Substring(6).Trim().Trim('"')); return;
                case "back": if (Host.Pick != null) Host.Deliver(Result.Canceled, null); else Back(); return;
            }
            if (Host.Pick != null) throw Err("waiting for a pick: use 'pick PATH' or 'back'");
            if (act == null) throw Err("no activity on screen");
            if (act.dialogs.Count > 0 && cmd != "type" && cmd != "tap") throw Err("a dialog is open: use 'dialog' or 'back'");
            if (act.popup != null && cmd != "menu") throw Err("a popup menu is open: use 'menu ID' or 'back'");
            switch (cmd)
            {
                case "type":
                    {
                        var v = Need(a1, act.dialogs.Count > 0);
                        var text = rest.Length > 1 && rest.StartsWith("\"") && rest.EndsWith("\"") ? rest.Substring(1, rest.Length - 2) : rest;
                        if (v is SearchView sv) sv.Type(text);
                        else if (v is TextView tv) { if (!tv.Enabled) throw Err(a1 + " is disabled"); tv.Text = text; }
                        else throw Err(a1 + " is not a text field");
                        return;
                    }
                case "tap": Tap(Need(a1, act.dialogs.Count > 0)); return;
                case "item": Item(a1, rest); return;
                case "tapin":
                    {
                        var p = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        var row = Row(a1, p.Length > 0 ? p[0] : null);
                        Tap((p.Length > 1 ? Search(row, p[1]) : null) ?? throw Err($"no visible {(p.Length > 1 ? p[1] : "view")} in row {p[0]} of {a1}"));
                        return;
                    }
                case "menu": Menu(act, line.Substring(4).Trim().Trim('"')); return;
                case "swipe":
                    {
                        bool right = a1 == "right";
                        act.OnTouchEvent(new MotionEvent(MotionEventActions.Down, right ? 100 : 600));
                        act.OnTouchEvent(new MotionEvent(MotionEventActions.Up, right ? 600 : 100));
                        return;
                    }
                case "key":
                    if (!Enum.TryParse<Keycode>(a1, true, out var key)) throw Err("unknown key " + a1);
                    act.OnKeyDown(key, new KeyEvent(key));
                    return;
                case "scroll":
                    if (!(Need(a1, false) is AbsListView l)) throw Err(a1 + " is not a list");
                    l.ScrollTo(int.TryParse(rest, out var pos) ? pos : l.children.Count - 1, true);
                    return;
            }
            throw Err("unknown command: " + cmd);
        }

        void StartActivity(string name, IEnumerable<string> extras)
        {
            var t = Host.Types(app).FirstOrDefault(x => typeof(Activity).IsAssignableFrom(x) && x.GetCustomAttribute<ActivityAttribute>() != null && (x.Name == name || x.FullName == name)) ?? throw Err("no activity " + name);
            var i = new Intent(Host.Top ?? (Context)Host.Application, t);
            foreach (var e in extras) { int eq = e.IndexOf('='); if (eq > 0) i.PutExtra(e.Substring(0, eq), e.Substring(eq + 1)); }
            Host.Start(Host.Top ?? (Context)Host.Application, i, -1);
        }

        void Tap(View v)
        {
            if (!v.Enabled) throw Err((v.idName ?? v.GetType().Name) + " is disabled");
            if (v.HasTouch)
            {
                v.RaiseTouch(MotionEventActions.Down);
                v.RaiseTouch(MotionEventActions.Up);
                return;
            }
            if (!v.PerformClick() && !(v is CompoundButton)) LastError = "tapped " + (v.idName ?? v.GetType().Name) + " (nothing handles the tap)";
        }

        View Row(string listId, string n)
        {
            if (!(Need(listId, false) is AbsListView l)) throw Err(listId + " is not a list or grid");
            if (l.dirty) l.Layout();
            if (!int.TryParse(n, out var pos) || pos < 0 || pos >= l.children.Count) throw Err($"{listId} has no row {n} ({l.children.Count} rows)");
            l.ScrollTo(pos, false);
            return l.children[pos];
        }

        void Item(string listId, string n)
        {
            var row = Row(listId, n);
            var l = (AbsListView)row.parent;
            if (!l.RaiseItemClick(l.children.IndexOf(row))) LastError = $"nothing handles a tap on {listId} rows";
        }

        void Menu(Activity act, string arg)
        {
            var popup = act.popup;
            var menu = popup != null ? (MenuImpl)popup.Menu : act.mode?.menu ?? act.menu;
            if (arg == "") { if (popup == null && act.mode == null && act.menu != null) act.OnPrepareOptionsMenu(act.menu); return; }
            if (popup == null && act.mode == null && arg.ToLowerInvariant() == "home") { act.OnOptionsItemSelected(new ItemImpl { ItemId = Android.Resource.Id.Home, Name = "home" }); return; }
            var items = menu?.Items.Where(i => i.Visible).ToList() ?? new List<ItemImpl>();
            var item = items.FirstOrDefault(i => i.Name == arg) ?? items.FirstOrDefault(i => string.Equals(i.Name, arg, StringComparison.OrdinalIgnoreCase))
                ?? items.FirstOrDefault(i => "#" + i.ItemId == arg) ?? items.FirstOrDefault(i => string.Equals(i.Title, arg, StringComparison.OrdinalIgnoreCase))
                ?? (int.TryParse(arg, out var n) && n >= 0 && n < items.Count ? items[n] : null) ?? throw Err("no menu item " + arg);
            if (popup != null) popup.Choose(item);
            else if (act.mode != null) act.mode.callback.OnActionItemClicked(act.mode, item);
            else act.OnOptionsItemSelected(item);
        }

        void PressDialog(string arg)
        {
            var d = Dialog as AlertDialog ?? throw Err("no dialog is open");
            var items = d.adapter?.Count ?? 0;
            var b = d.buttons.FirstOrDefault(x => string.Equals(x.Value.text, arg, StringComparison.OrdinalIgnoreCase)
                || string.Equals(arg, x.Key == AlertDialog.Positive ? "positive" : x.Key == AlertDialog.Negative ? "negative" : "neutral", StringComparison.OrdinalIgnoreCase));
            if (b.Value.text != null) { d.Press(b.Key); return; }
            for (int i = 0; i < items; i++) if (string.Equals(ItemText(d, i), arg, StringComparison.OrdinalIgnoreCase)) { d.Press(i); return; }
            if (int.TryParse(arg, out var n))
            {
                if (items > 0 && n >= 0 && n < items) { d.Press(n); return; }
                if (items == 0 && n >= 0 && n < d.buttons.Count) { d.Press(d.buttons.Keys.ElementAt(n)); return; }
            }
            throw Err("the dialog has no button or item " + arg);
        }

        void Back()
        {
            var act = Host.Top ?? throw Err("no activity on screen");
            var d = act.dialogs.LastOrDefault();
            if (d != null) { if (d.cancelable) d.Cancel(); else LastError = "the dialog cannot be cancelled"; return; }
            if (act.popup != null) { act.popup.Dismiss(); return; }
            if (act.mode != null) { act.mode.Finish(); return; }
            var drawer = All(act.content).OfType<DrawerLayout>().FirstOrDefault(x => x.open.Count > 0);
            if (drawer != null) { drawer.CloseDrawer(drawer.open.First()); return; }
            act.backTracked = false;
            act.OnKeyDown(Keycode.Back, new KeyEvent(Keycode.Back));
            if (act.backTracked) act.OnBackPressed();
        }

        void Pick(string arg)
        {
            var p = Host.Pick ?? throw Err("nothing is waiting for a pick");
            if (arg == "") { Host.Deliver(Result.Canceled, null); return; }
            var sd = Host.Sdcard;
            var path = Path.IsPathRooted(arg) ? arg : File.Exists(Path.Combine(sd, arg)) ? Path.Combine(sd, arg) : Path.GetFullPath(arg);
            if (!File.Exists(path)) throw Err("no file " + path);
            if (p.Intent.extras.TryGetValue("output", out var o) && o != null)
            {
                var dest = o.ToString().StartsWith("file://") ? Uri.UnescapeDataString(o.ToString().Substring(7)) : o.ToString();
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(path, dest, true);
                Host.Deliver(Result.Ok, new Intent());
                return;
            }
            if (!Path.GetFullPath(path).StartsWith(sd + "/"))
            {
                bool capture = p.Intent.Action != Intent.ActionPick && p.Intent.Action != Intent.ActionGetContent;
                var dest = Path.Combine(sd, capture ? "DCIM/Camera" : MediaDb.IsVideo(path) ? "Movies" : "Pictures", Path.GetFileName(path));
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(path, dest, true);
                path = dest;
            }
            Host.Deliver(Result.Ok, new Intent().SetData(Android.Net.Uri.Parse(MediaDb.UriOf(path))));
        }

        // view lookup: only what a finger can reach (not gone, not invisible)
        static IEnumerable<View> Shown(View v)
        {
            if (v is AbsListView l) return l.children;
            if (v is ViewAnimator va) return va.children.Skip(va.DisplayedChild).Take(1);
            if (v is DrawerLayout dl) return dl.children.Take(1).Concat(dl.children.Skip(1).Where(dl.open.Contains));
            return v is ViewGroup g ? g.children : Enumerable.Empty<View>();
        }

        static IEnumerable<View> All(View v)
        {
            if (v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            foreach (var c in Shown(v).ToList()) foreach (var x in All(c)) yield return x;
        }

        static View Search(View root, string id) =>
            All(root).FirstOrDefault(v => v.idName == id) ?? All(root).FirstOrDefault(v => string.Equals(v.idName, id, StringComparison.OrdinalIgnoreCase))
            ?? All(root).FirstOrDefault(v => string.Equals(v.GetType().Name, id, StringComparison.OrdinalIgnoreCase));

        View Lookup(string id, bool dialogOnly)
        {
            var act = Host.Top;
            if (act == null || id == null) return null;
            foreach (var d in act.dialogs.AsEnumerable().Reverse().OfType<AlertDialog>()) if (d.view != null && Search(d.view, id) is View dv) return dv;
            if (dialogOnly) return null;
            foreach (var l in All(act.content).OfType<AbsListView>().Where(x => x.dirty).ToList()) l.Layout();
            return Search(act.content, id) ?? (act.mode?.menu ?? act.menu)?.Items.FirstOrDefault(i => i.Visible && i.ActionView != null && (i.Name == id || i.ActionView.idName == id))?.ActionView;
        }

        View Need(string id, bool dialogOnly) => Lookup(id, dialogOnly) ?? throw Err(dialogOnly ? $"no {id} in the open dialog" : $"no visible view {id}");

        // screen
        public string Screen() => Screen(null);

        string Screen(string error)
        {
            var sb = new StringBuilder();
            if (error != null) sb.AppendLine("error: " + error);
            lock (Host.Errors) { foreach (var e in Host.Errors.Skip(errorsSeen)) sb.AppendLine("crash: " + Crash(e)); errorsSeen = Host.Errors.Count; }
            var act = Host.Top;
            if (Host.Exited) sb.AppendLine("app exited");
            else if (act == null) sb.AppendLine("no activity (app closed)");
            else
            {
                foreach (var l in All(act.content).OfType<AbsListView>().Where(x => x.dirty).ToList()) Host.Run(l.Layout);
                sb.AppendLine($"=== {act.GetType().Name}: {act.Title} ===");
                foreach (var v in act.content.children) Print(sb, v, 1);
                if (act.mode != null) sb.AppendLine("action mode: " + Items(act.mode.menu));
                else if (act.menuShown && act.menu.Items.Any(i => i.Visible)) sb.AppendLine("menu: " + Items(act.menu));
                if (act.popup != null) sb.AppendLine("popup: " + Items((MenuImpl)act.popup.Menu));
                foreach (var d in act.dialogs) PrintDialog(sb, d);
            }
            if (Host.Pick != null) sb.AppendLine("waiting for pick: " + Host.Describe(Host.Pick.Intent));
            lock (Host.Toasts) { foreach (var t in Host.Toasts.Skip(toastsSeen)) sb.AppendLine("toast: " + Q(t)); toastsSeen = Host.Toasts.Count; }
            lock (Host.Opened) { foreach (var o in Host.Opened.Skip(openedSeen)) sb.AppendLine("opened: " + o); openedSeen = Host.Opened.Count; }
            if (Host.Clipboard.Text != null) sb.AppendLine("clipboard: " + Q(Host.Clipboard.Text));
            return sb.ToString();
        }

        static string Crash(Exception e)
        {
            var frame = e.StackTrace?.Split('\n').Select(s => s.Trim()).FirstOrDefault(s => !s.StartsWith("at System.") && !s.StartsWith("at Android.") && !s.StartsWith("at (wrapper"));
            return e.GetType().Name + ": " + e.Message + (frame != null ? " " + frame : "");
        }

        static string Q(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";

        static string Items(MenuImpl m) => string.Join(" | ", m.Items.Where(i => i.Visible).Select(i =>
            (i.Name ?? "#" + i.ItemId) + " " + Q(i.Title) + (i.ActionView is SearchView sv ? " [search " + Q(sv.query) + "]" : "")));

        void PrintDialog(StringBuilder sb, Dialog d)
        {
            var a = d as AlertDialog;
            var pd = d as ProgressDialog;
            sb.Append(pd != null ? "progress dialog" : "dialog").Append(d.title != null ? " " + Q(d.title) : "");
            if (a?.message != null) sb.Append(": ").Append(Q(a.message));
            if (pd != null && pd.style == ProgressDialogStyle.Horizontal) sb.Append($" {pd.Progress}/{pd.Max}");
            if (!d.cancelable) sb.Append(" (not cancelable)");
            sb.AppendLine();
            if (a == null) return;
            if (a.view != null) Print(sb, a.view, 1);
            for (int i = 0; i < (a.adapter?.Count ?? 0); i++) sb.AppendLine($"  [{i}] {Q(ItemText(a, i))}");
            if (a.buttons.Count > 0) sb.AppendLine("  buttons: " + string.Join(" | ", a.buttons.Values.Select(b => Q(b.text))));
        }

        static string ItemText(AlertDialog d, int i)
        {
            try { return string.Join(" ", All(d.adapter.GetView(i, null, null)).OfType<TextView>().Select(t => t.Text).Where(t => t != "")); }
            catch (Exception e) { return "(row fails: " + e.Message + ")"; }
        }

        void Print(StringBuilder sb, View v, int depth)
        {
            if (v.Visibility == ViewStates.Gone) return;
            var line = Describe(v);
            if (line != null) { sb.Append(' ', depth * 2).AppendLine(line); depth++; }
            if (v is AbsListView l)
            {
                for (int i = 0; i < l.children.Count; i++)
                    sb.Append(' ', depth * 2).Append('[').Append(i).Append("] ").AppendLine(string.Join(" | ", Printed(l.children[i]).Select(Describe).Where(s => s != null).DefaultIfEmpty("(empty)")));
                return;
            }
            if (v is ViewAnimator va && !(va.GetChildAt(va.DisplayedChild) is ViewGroup)) return;
            foreach (var c in Shown(v)) Print(sb, c, depth);
        }

        static IEnumerable<View> Printed(View v)
        {
            if (v.Visibility == ViewStates.Gone) yield break;
            yield return v;
            if (v is ViewAnimator va && !(va.GetChildAt(va.DisplayedChild) is ViewGroup)) yield break;
            foreach (var c in Shown(v)) foreach (var x in Printed(c)) yield return x;
        }

        static string Describe(View v)
        {
            var s = new List<string>();
            if (v.idName != null) s.Add(v.idName);
            s.Add(v.GetType().Name);
            int n = s.Count;
            State(v, s);
            if (v is ViewAnimator va && va.GetChildAt(va.DisplayedChild) is View shown && !(shown is ViewGroup))
            {
                if (shown is ProgressBar p && p.Indeterminate) s.Add("loading"); else State(shown, s);
            }
            if (v is AbsListView l)
            {
                s.Add($"{l.children.Count} rows");
                if (l.children.Count > Host.Window) s.Add($"(showing {l.FirstVisiblePosition}-{l.LastVisiblePosition})");
            }
            if (v.bg != 0) s.Add("bg=" + (Host.Name("Drawable", v.bg) ?? v.bg.ToString()));
            if (!v.Enabled) s.Add("disabled");
            if (v.Selected) s.Add("selected");
            if (v.Visibility == ViewStates.Invisible) s.Add("invisible");
            if (v is DrawerLayout dl && dl.children.Count > 1) s.Add(dl.open.Count > 0 ? "(drawer open)" : "(drawer closed)");
            return v.idName == null && s.Count == n && !(v is AbsListView) ? null : string.Join(" ", s);
        }

        static void State(View v, List<string> s)
        {
            switch (v)
            {
                case SearchView sv: s.Add("query " + Q(sv.query)); if (sv.hint != null) s.Add("hint " + Q(sv.hint)); break;
                case CompoundButton cb: s.Add(cb.Checked ? "[x]" : "[ ]"); if (cb.Text != "") s.Add(Q(cb.Text)); break;
                case EditText et: s.Add(Q(et.Text)); if (et.Text == "" && et.Hint != null) s.Add("hint " + Q(et.Hint)); break;
                case TextView tv: if (tv.Text != "" || v.idName != null) s.Add(Q(tv.Text)); break;
                case ImageView iv: if (iv.bitmap != null) s.Add("bitmap"); else if (iv.src != 0) s.Add("src=" + (Host.Name("Drawable", iv.src) ?? iv.src.ToString())); break;
                case ProgressBar pb: if (!pb.Indeterminate) s.Add($"{pb.Progress}/{pb.Max}"); break;
                case WebView wv: if (wv.url != null) s.Add("url=" + wv.url); break;
                case SurfaceView sv: if (sv.player?.source != null) s.Add("player=" + Q(sv.player.source) + (sv.player.IsPlaying ? " playing" : "")); break;
            }
        }
    }
}
