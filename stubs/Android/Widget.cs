// Stand-in for the Android platform: Android.Widget, Android.Webkit and Android.Support.V4 (widgets keep their
// state; lists ask their adapter for rows; media widgets make no picture or sound).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength { Short = 0 }
    public enum Orientation { }
    public enum ScrollState { Idle = 0, TouchScroll = 1 }
    public enum LayoutRules { AlignParentTop = 10, AlignParentRight = 11, CenterHorizontal = 14 }

    public interface IListAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal readonly List<AbsListView> views = new List<AbsListView>();
        public BaseAdapter() { }
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() { lock (views) foreach (var v in views) v.Invalidate(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public BaseAdapter() { }
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => null;
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context context; readonly List<T> items;
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) { this.context = context; items = objects.ToList(); }
        public override int Count => items.Count;
        public override T this[int position] => items[position];
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var t = convertView as TextView ?? new TextView(context);
            t.Text = items[position]?.ToString();
            return t;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public int FirstVisiblePosition => first;
        public int LastVisiblePosition => Math.Min(first + Host.Window, children.Count) - 1;
        internal int first;

        internal bool RaiseItemClick(int pos)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(pos));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        internal readonly List<View> headers = new List<View>(), rows = new List<View>();
        internal bool dirty;
        IListAdapter adapter; IOnScrollListener scroll;
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Color CacheColorHint { get; set; }
        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter o) lock (o.views) o.views.Remove(this);
                adapter = value;
                if (adapter is BaseAdapter n) lock (n.views) n.views.Add(this);
                first = 0; rows.Clear(); Invalidate();
            }
        }
        public void SetOnScrollListener(IOnScrollListener l) { scroll = l; Scrolled(); }
        public void SetSelection(int position) => ScrollTo(position, true);

        internal void Invalidate() { if (dirty) return; dirty = true; Host.Post(Layout); }
        internal override void Relayout() { if (dirty) Host.Post(Layout); base.Relayout(); }
        internal void Layout()
        {
            if (!Shown) return;
            dirty = false;
            var old = rows.ToList(); rows.Clear();
            int n = adapter?.Count ?? 0;
            for (int i = 0; i < n; i++)
            {
                var v = adapter.GetView(i, i < old.Count ? old[i] : null, this);
                if (v == null) continue;
                v.parent = this; rows.Add(v);
            }
            foreach (var v in old.Except(rows)) v.Detach();
            children.Clear(); children.AddRange(headers); children.AddRange(rows);
            first = Math.Max(0, Math.Min(first, children.Count - 1));
            Scrolled();
        }
        internal void ScrollTo(int position, bool top)
        {
            if (!top && position >= first && position < first + Host.Window) return;
            first = Math.Max(0, Math.Min(position, children.Count - 1));
            scroll?.OnScrollStateChanged(this, ScrollState.TouchScroll);
            Scrolled();
            scroll?.OnScrollStateChanged(this, ScrollState.Idle);
        }
        void Scrolled() => scroll?.OnScroll(this, first, Math.Max(0, Math.Min(Host.Window, children.Count - first)), headers.Count + (adapter?.Count ?? 0));

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
        public void SetFooterDividersEnabled(bool footerDividersEnabled) { }
        public void AddHeaderView(View v) { v.parent = this; headers.Add(v); Invalidate(); }
        public bool RemoveHeaderView(View v) { if (!headers.Remove(v)) return false; v.parent = null; Invalidate(); return true; }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TextView : View
    {
        string text = "";
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttrs a) { Text = a.Str("text"); Hint = a.Str("hint"); }
        }
        public string Text { get => text; set => text = value ?? ""; }
        public string Hint { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        public void SetTextColor(Color color) { }
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();

        public sealed class BufferType : Java.Lang.Object
        {
            public static BufferType Spannable { get; } = new BufferType();
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public abstract class CompoundButton : Button
    {
        bool isChecked; IOnCheckedChangeListener listener;
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs is XmlAttrs a) isChecked = a["checked"] == "true"; }
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                Changed();
                listener?.OnCheckedChanged(this, value);
            }
        }
        internal virtual void Changed() { }
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => this.listener = listener;
        public override bool PerformClick() { Checked = !Checked; return base.PerformClick(); }

        public interface IOnCheckedChangeListener { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttrs a) { TextOn = a.Str("textOn"); TextOff = a.Str("textOff"); Changed(); }
        }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
        internal override void Changed() { var t = Checked ? TextOn : TextOff; if (t != null) Text = t; }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        internal int src; internal Bitmap bitmap;
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SetImageResource(int resId) { src = resId; bitmap = null; }
        public void SetImageBitmap(Bitmap bm) { bitmap = bm; src = 0; }
        public void SetScaleType(ScaleType scaleType) { }
        public void SetAdjustViewBounds(bool adjustViewBounds) { }

        public sealed class ScaleType : Java.Lang.Object
        {
            public static ScaleType CenterCrop { get; } = new ScaleType();
            public static ScaleType FitCenter { get; } = new ScaleType();
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Indeterminate { get; set; }
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public Drawable IndeterminateDrawable { get; set; } = new Drawable();
        public Drawable ProgressDrawable { get; set; } = new Drawable();
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public void AddRule(LayoutRules verb) { }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ViewAnimator : FrameLayout
    {
        int shown;
        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int DisplayedChild { get => shown; set => shown = value >= children.Count ? 0 : value < 0 ? Math.Max(0, children.Count - 1) : value; }
    }

    public class ViewSwitcher : ViewAnimator
    {
        public ViewSwitcher(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual void Reset() { }
    }

    public class MediaController : FrameLayout
    {
        internal bool showing; internal IMediaPlayerControl player;
        public MediaController(Context context) : base(context) { }
        public MediaController(Context context, bool useFastForward) : base(context) { }
        public MediaController(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override bool DispatchKeyEvent(KeyEvent e) => false;
        public virtual void Hide() => showing = false;
        public void Show() => showing = true;
        public void SetAnchorView(View view) { }
        public void SetMediaPlayer(IMediaPlayerControl player) => this.player = player;

        public interface IMediaPlayerControl
        {
            int AudioSessionId { get; }
            int BufferPercentage { get; }
            int CurrentPosition { get; }
            int Duration { get; }
            bool IsPlaying { get; }
            bool CanPause();
            bool CanSeekBackward();
            bool CanSeekForward();
            void Pause();
            void SeekTo(int pos);
            void Start();
        }
    }

    public class SearchView : LinearLayout
    {
        internal string query = "", hint; internal IOnQueryTextListener onQuery; internal IOnCloseListener onClose;
        public SearchView(Context context) : base(context) { }
        public void SetQueryHint(string hint) => this.hint = hint;
        public void SetOnQueryTextListener(IOnQueryTextListener listener) => onQuery = listener;
        public void SetOnCloseListener(IOnCloseListener listener) => onClose = listener;

        internal void Type(string text)
        {
            query = text ?? "";
            onQuery?.OnQueryTextChange(query);
            if (query == "") onClose?.OnClose(); else onQuery?.OnQueryTextSubmit(query);
        }

        public interface IOnQueryTextListener
        {
            bool OnQueryTextChange(string newText);
            bool OnQueryTextSubmit(string query);
        }
        public interface IOnCloseListener { bool OnClose(); }
    }

    public class Toast : Java.Lang.Object
    {
        string text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() { lock (Host.Toasts) Host.Toasts.Add(text); }
    }

    public class PopupMenu : Java.Lang.Object
    {
        readonly Context context; readonly MenuImpl menu;
        public PopupMenu(Context context, View anchor) { this.context = context; menu = new MenuImpl(context); }
        public IMenu Menu => menu;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;
        public void Inflate(int menuRes) => Inflater.InflateMenu(menuRes, menu);
        public void Show() { var a = Host.ActivityOf(context); if (a == null) return; if (a.popup != this) a.popup?.Dismiss(); a.popup = this; }
        public void Dismiss()
        {
            var a = Host.ActivityOf(context);
            if (a?.popup != this) return;
            a.popup = null;
            DismissEvent?.Invoke(this, new DismissEventArgs());
        }
        internal void Choose(IMenuItem item) { MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item)); Dismiss(); }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item) { Item = item; }
            public IMenuItem Item { get; }
        }

        public class DismissEventArgs : EventArgs { }
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool UseWideViewPort { get; set; }
        public ZoomDensity DefaultZoom { get; set; }

        public sealed class ZoomDensity : Java.Lang.Object
        {
            public static ZoomDensity Far { get; } = new ZoomDensity();
        }
    }

    public class WebView : ViewGroup
    {
        internal string url;
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebSettings Settings { get; } = new WebSettings();
        public void LoadUrl(string url) => this.url = url;
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        internal readonly HashSet<View> open = new HashSet<View>(); IDrawerListener listener;
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool IsDrawerOpen(View drawerView) => open.Contains(drawerView);
        public void OpenDrawer(View drawerView) { if (open.Add(drawerView)) listener?.OnDrawerOpened(drawerView); }
        public void CloseDrawer(View drawerView) { if (open.Remove(drawerView)) listener?.OnDrawerClosed(drawerView); }
        public void SetDrawerListener(IDrawerListener listener) => this.listener = listener;

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
        }
    }
}

namespace Android.Support.V4.App
{
    public class ActionBarDrawerToggle : Java.Lang.Object, Widget.DrawerLayout.IDrawerListener
    {
        public ActionBarDrawerToggle(Activity activity, Widget.DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }
        public void SyncState() { }
        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerOpened(View drawerView) { }
    }
}
