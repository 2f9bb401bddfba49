// Stand-in for the Android platform: Android.App (activities with their lifecycle, dialogs, application).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }
    public enum ProgressDialogStyle { Horizontal = 1 }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
    }

    public class Application : ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
    }

    public abstract class Service : ContextWrapper { }

    public class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;
        internal ActionBar(Activity a) { activity = a; }
        public Context ThemedContext => activity;
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetHomeButtonEnabled(bool enabled) { }
    }

    public class Activity : ContextWrapper
    {
        internal Activity caller; internal int requestCode = -1; internal Result resultCode = Result.Canceled; internal Intent resultData;
        internal readonly FrameLayout content;
        internal readonly List<Dialog> dialogs = new List<Dialog>();
        internal PopupMenu popup; internal ActionMode mode; internal MenuImpl menu; internal bool menuShown, backTracked;
        internal bool resumed, finishing, destroyed;
        ActionBar actionBar;

        public Activity() { content = new FrameLayout(this); }

        public ActionBar ActionBar => actionBar ?? (actionBar = new ActionBar(this));
        public Intent Intent { get; set; }
        public string Title { get; set; }
        public IWindowManager WindowManager => new WindowManagerImpl();
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater(this);

        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public void SetContentView(int layoutResID) { content.RemoveAllViews(); Inflater.Inflate(this, layoutResID, content, true); }
        public T FindViewById<T>(int id) where T : View => (T)content.FindViewById(id);
        public void RunOnUiThread(Action action) => Host.RunOnUi(action);
        public void StartActivityForResult(Intent intent, int requestCode) => Host.Start(this, intent, requestCode);
        public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }
        public void Finish() { if (finishing) return; finishing = true; Host.Post(() => Host.Finished(this)); }
        public void InvalidateOptionsMenu() => Host.Post(BuildMenu);

        public ActionMode StartActionMode(ActionMode.ICallback callback)
        {
            mode?.Finish();
            var m = new ActionMode(this, callback);
            if (!callback.OnCreateActionMode(m, m.menu)) return null;
            callback.OnPrepareActionMode(m, m.menu);
            return mode = m;
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back) return false;
            backTracked = true;
            return true;
        }

        internal void Create() { OnCreate(null); Resume(); }
        internal void Resume()
        {
            if (resumed) return;
            resumed = true;
            OnResume();
            if (menu == null) Host.Post(BuildMenu);
        }
        internal void Pause() { if (!resumed) return; resumed = false; OnPause(); }
        internal void Stop() => Pause();
        internal void Destroy()
        {
            Stop();
            Host.Stack.Remove(this);
            if (destroyed) return;
            destroyed = finishing = true;
            dialogs.Clear(); popup = null; mode = null;
            content.Detach();
        }
        internal void DeliverResult(int code, Result result, Intent data) => OnActivityResult(code, result, data);
        internal void BuildMenu()
        {
            if (destroyed) return;
            menu = new MenuImpl(this);
            menuShown = OnCreateOptionsMenu(menu) && OnPrepareOptionsMenu(menu);
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal readonly Context context; internal Activity owner; internal bool cancelable = true, showing; internal string title;
        public Dialog(Context context) { this.context = context; }
        public event EventHandler CancelEvent;
        public void SetTitle(string title) => this.title = title;
        public void SetCancelable(bool flag) => cancelable = flag;
        public void Show()
        {
            if (showing) return;
            owner = Host.ActivityOf(context); showing = true;
            if (owner != null) { owner.dialogs.Remove(this); owner.dialogs.Add(this); }
        }
        public void Dismiss() { if (!showing) return; showing = false; owner?.dialogs.Remove(this); }
        public void Cancel() { CancelEvent?.Invoke(this, EventArgs.Empty); Dismiss(); }
    }

    public class AlertDialog : Dialog
    {
        internal const int Positive = -1, Negative = -2, Neutral = -3;
        internal string message; internal View view; internal IListAdapter adapter; internal EventHandler<DialogClickEventArgs> onItem;
        internal readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>(Comparer<int>.Create((a, b) => b.CompareTo(a)));

        protected internal AlertDialog(Context context) : base(context) { }
        public void SetMessage(string message) => this.message = message;

        internal void Press(int which)
        {
            if (which >= 0) onItem?.Invoke(this, new DialogClickEventArgs(which));
            else buttons[which].handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog d;
            public Builder(Context context) { d = new AlertDialog(context); }
            public AlertDialog Create()
            {
                var n = new AlertDialog(d.context) { title = d.title, message = d.message, view = d.view, adapter = d.adapter, onItem = d.onItem, cancelable = d.cancelable };
                foreach (var b in d.buttons) n.buttons[b.Key] = b.Value;
                return n;
            }
            public AlertDialog Show() { var n = Create(); n.Show(); return n; }
            public Builder SetTitle(string title) { d.title = title; return this; }
            public Builder SetMessage(string message) { d.message = message; return this; }
            public Builder SetCancelable(bool cancelable) { d.cancelable = cancelable; return this; }
            public Builder SetView(View view) { d.view = view; return this; }
            public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) { d.adapter = adapter; d.onItem = handler; return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => SetAdapter(new ArrayAdapter<string>(d.context, 0, items), handler);
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { d.buttons[Positive] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { d.buttons[Negative] = (text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { d.buttons[Neutral] = (text, handler); return this; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        internal ProgressDialogStyle style;
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
        public void SetProgressStyle(ProgressDialogStyle style) => this.style = style;
        public static ProgressDialog Show(Context context, string title, string message)
        {
            var d = new ProgressDialog(context) { title = title, message = message, cancelable = false };
            d.Show();
            return d;
        }
    }
}
