// Stand-in for the Android platform: Android.Views (views keep their state; nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum WindowFeatures { NoTitle = 1 }
    public enum Keycode { Back = 4, Menu = 82 }
    public enum MotionEventActions { Down = 0, Up = 1 }
    [Flags] public enum GravityFlags { Center = 17 }
    [Flags] public enum ShowAsAction { IfRoom = 1, Always = 2, WithText = 4 }

    public interface IViewParent { }
    public interface IWindowManager { Display DefaultDisplay { get; } }
    public interface ISurfaceHolder { void AddCallback(ISurfaceHolderCallback callback); }
    public interface ISurfaceHolderCallback
    {
        void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public class Display : Java.Lang.Object
    {
        public void GetSize(Point outSize) { outSize.X = 720; }
    }

    internal class WindowManagerImpl : Java.Lang.Object, IWindowManager { public Display DefaultDisplay => new Display(); }

    public class ViewConfiguration : Java.Lang.Object
    {
        public static ViewConfiguration Get(Context context) => new ViewConfiguration();
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(Keycode code) { KeyCode = code; }
        public Keycode KeyCode { get; }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float x;
        internal MotionEvent(MotionEventActions action, float x) { Action = action; this.x = x; }
        public MotionEventActions Action { get; }
        public float GetX() => x;
    }

    public class View : Java.Lang.Object
    {
        internal ViewGroup parent; internal string idName; internal int bg;
        Dictionary<int, Java.Lang.Object> tags;
        IOnClickListener clickListener;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context)
        {
            if (!(attrs is XmlAttrs a)) return;
            idName = Host.RefName(a["id"]);
            if (idName != null) Id = a["id"].StartsWith("@android:") && typeof(Android.Resource.Id).GetField(idName) is var f && f != null ? (int)f.GetValue(null) : Host.IdOf(idName);
            var vis = a["visibility"];
            Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
        }

        public Context Context { get; }
        public int Id { get; set; }
        public IViewParent Parent => parent;
        ViewStates visibility;
        public ViewStates Visibility { get => visibility; set { bool wasGone = visibility == ViewStates.Gone; visibility = value; if (wasGone && value != ViewStates.Gone) Relayout(); } }
        // Android lays out only what is shown (not Gone, nor inside a Gone view), and what waited when it is shown again.
        internal bool Shown => visibility != ViewStates.Gone && (parent?.Shown ?? true);
        internal virtual void Relayout() { foreach (var c in Kids().ToList()) if (c.visibility != ViewStates.Gone) c.Relayout(); }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public bool Selected { get; set; }
        public bool DrawingCacheEnabled { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Height => Math.Max(0, LayoutParameters?.Height ?? 0);
        public Java.Lang.Object Tag { get; set; }

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public Java.Lang.Object GetTag(int key) => tags != null && tags.TryGetValue(key, out var v) ? v : null;
        public void SetTag(int key, Java.Lang.Object tag) => (tags ?? (tags = new Dictionary<int, Java.Lang.Object>()))[key] = tag;
        public void SetOnClickListener(IOnClickListener l) => clickListener = l;
        public void SetBackgroundResource(int resid) => bg = resid;
        public void SetPadding(int left, int top, int right, int bottom) { }
        public virtual bool DispatchKeyEvent(KeyEvent e) => false;
        protected virtual void OnDetachedFromWindow() { }

        public View FindViewById(int id) => id == Id && id != 0 ? this : Kids().Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual bool PerformClick()
        {
            if (Click == null && clickListener == null) return false;
            Click?.Invoke(this, EventArgs.Empty);
            clickListener?.OnClick(this);
            return true;
        }

        internal virtual IEnumerable<View> Kids() => Enumerable.Empty<View>();
        internal bool HasTouch => Touch != null;
        internal void RaiseTouch(MotionEventActions action) => Touch?.Invoke(this, new TouchEventArgs(new MotionEvent(action, 0)));
        internal void Detach() { OnDetachedFromWindow(); foreach (var c in Kids().ToList()) c.Detach(); }

        public interface IOnClickListener { void OnClick(View v); }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(MotionEvent e) { Event = e; }
            public MotionEvent Event { get; }
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        internal readonly List<View> children = new List<View>();
        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public View GetChildAt(int index) { index += (this as AdapterView)?.first ?? 0; return index >= 0 && index < children.Count ? children[index] : null; }
        public void AddView(View child) => AddView(child, -1, child.LayoutParameters);
        public void AddView(View child, int index, LayoutParams @params)
        {
            if (child.parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
            if (@params != null) child.LayoutParameters = @params;
            child.parent = this;
            children.Insert(index < 0 || index > children.Count ? children.Count : index, child);
        }
        public void RemoveView(View view) { if (children.Remove(view)) { view.parent = null; view.Detach(); } }
        public void RemoveAllViews() { foreach (var v in children.ToList()) RemoveView(v); }
        internal override IEnumerable<View> Kids() => children;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int RightMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; RightMargin = right; }
        }
    }

    public class SurfaceView : View
    {
        internal Media.MediaPlayer player;
        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { Holder = new SurfaceHolder { view = this }; }
        public ISurfaceHolder Holder { get; }

        internal class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            internal SurfaceView view;
            public void AddCallback(ISurfaceHolderCallback callback) => Host.Post(() => { callback.SurfaceCreated(this); callback.SurfaceChanged(this, Format.Rgb565, 720, 480); });
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(context, resource, root, attachToRoot);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }
        public void Inflate(int menuRes, IMenu menu) => Inflater.InflateMenu(menuRes, menu);
    }

    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetActionView(View view);
        void SetShowAsAction(ShowAsAction actionEnum);
    }

    internal class MenuImpl : Java.Lang.Object, IMenu
    {
        internal readonly Context context;
        internal readonly List<ItemImpl> Items = new List<ItemImpl>();
        internal MenuImpl(Context context) { this.context = context; }
        internal ItemImpl AddItem(int id, string title, string name) { var i = new ItemImpl { ItemId = id, Title = title, Name = name }; Items.Add(i); return i; }
        public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title) => AddItem(itemId, title?.ToString(), null);
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    internal class ItemImpl : Java.Lang.Object, IMenuItem
    {
        internal string Title, Name; internal bool Visible = true; internal View ActionView;
        public int ItemId { get; internal set; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetIcon(int iconRes) => this;
        public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) { }
    }

    public class ActionMode : Java.Lang.Object
    {
        internal readonly Activity activity; internal readonly ICallback callback; internal readonly MenuImpl menu;
        internal ActionMode(Activity a, ICallback cb) { activity = a; callback = cb; menu = new MenuImpl(a); }
        public void Finish()
        {
            if (activity.mode != this) return;
            activity.mode = null;
            callback.OnDestroyActionMode(this);
        }

        public interface ICallback
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
            void OnDestroyActionMode(ActionMode mode);
        }
    }
}
