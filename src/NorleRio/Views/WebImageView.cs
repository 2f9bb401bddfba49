/*
 * Shows an image fetched from a URL, with a spinner in its place until the bitmap arrives. The
 * view is a two-child switcher: child 0 is a centered indeterminate progress bar and child 1 the
 * image; SetBitmap flips to the image and Reset flips back to the spinner. LoadAsync records the
 * wanted URL and hands the view to a shared WebImageLoader. The loader serves hits from an
 * optional disk cache at once and queues misses for one background thread, which downloads, caches
 * and posts the bitmap back on the UI thread. A result is applied only if the view is alive and
 * still bound to the same URL, so a recycled view does not get a stale image.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace NorleRio.Views
{
    public class WebImageView : ViewSwitcher
    {
        #region variables & properties
        private ProgressBar mProgressBar;
        private ImageView mImageView;

        /// <summary>
        /// The URL the view currently wants. The loader compares it with each finished job's URL
        /// and drops results the view no longer wants. It is empty after SetImageFromResourceId and
        /// null after a detach while a load was pending.
        /// </summary>
        public string ImageUrl
        {
            get;
            private set;
        }

        public string RealImageUrl
        {
            get;
            set;
        }

        /// <summary>
        /// True from LoadAsync until a bitmap is set or a pending load is aborted on detach.
        /// </summary>
        public bool WaitingOnLoadAsync
        {
            get;
            private set;
        }

        /// <summary>
        /// Set first thing in Dispose; the loader thread and the posted UI action both read it
        /// before touching the view.
        /// </summary>
        public bool IsDisposed
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// A loader shared through the static Instance. It holds a first-in-first-out job queue
        /// guarded by locking the list, one lazily started worker thread woken by an
        /// AutoResetEvent, and an optional disk cache guarded by locking the cache object.
        /// </summary>
        public class WebImageLoader
        {
            #region sub classes
            private class QueueItem
            {
                /// <summary>
                /// One pending fetch: the target view, the URL, whether to store a download in the
                /// disk cache, and how many times it has been re-queued after a failed fetch.
                /// </summary>
                public QueueItem(WebImageView view, string url, bool putInCache)
                {
                    Url = url;
                    View = view;
                    PutInCache = putInCache;
                    Retries = 0;
                }

                public WebImageView View
                {
                    get;
                    set;
                }

                public string Url
                {
                    get;
                    set;
                }

                public bool PutInCache
                {
                    get;
                    set;
                }

                public int Retries
                {
                    get;
                    set;
                }
            }
            #endregion

            #region singelton
            private static WebImageLoader instance = null;

            /// <summary>
            /// Public, but it registers itself as the shared instance, so building another loader
            /// changes what Instance returns.
            /// </summary>
            public WebImageLoader()
            {
                instance = this;

                mQueue = new List<QueueItem>();
                mAbortThread = false;

                // Starts unsignalled. Each Set lets the worker pass WaitOne once, and several Sets
                // before the worker waits collapse into a single wake-up. That is why Run drains
                // the whole queue on each wake-up.
                mWakeUpEvent = new AutoResetEvent(false);
            }

            public static WebImageLoader Instance
            {
                get
                {
                    if (instance == null)
                    {
                        new WebImageLoader();
                    }
                    return instance;
                }
            }

            /// <summary>
            /// Only clears the static reference. The next Instance call builds a fresh loader with
            /// an empty queue, no disk cache and no thread.
            /// </summary>
            public static void ResetInstance()
            {
                instance = null;
            }

            public static bool IsInstanceCreated()
            {
                return (instance != null);
            }
            #endregion

            #region variables
            /// <summary>
            /// Null until InitializeDiskCache is called. Every use checks for null, so without a
            /// cache the loader only downloads.
            /// </summary>
            private NorleRio.Shared.SqliteDataCache mDiskCache;

            private List<QueueItem> mQueue;
            private AutoResetEvent mWakeUpEvent;
            private Thread mThread;
            private bool mAbortThread;
            #endregion

            #region ctor - dctor
            ~WebImageLoader()
            {
                if (mThread != null)
                {
                    mAbortThread = true;
                    mThread.Join();
                }
            }
            #endregion

            #region public functions
            public void InitializeDiskCache()
            {
                // The default cache file is photo.cache in the personal folder.
                InitializeDiskCache(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "photo.cache"));
            }

            public void InitializeDiskCache(string cacheFilePath)
            {
                // Opens a new cache only when there is none yet or the path differs, so repeated
                // calls with the same path keep the existing cache object.
                if (mDiskCache == null || cacheFilePath != mDiskCache.FilePath)
                {
                    mDiskCache = new NorleRio.Shared.SqliteDataCache(cacheFilePath);
                }
            }

            public void PruneDiskCacheNotAccessedSince(DateTime sinceDate)
            {
                if (mDiskCache != null)
                {
                    lock (mDiskCache)
                    {
                        Instance.mDiskCache.PruneNotAccessedSince(sinceDate);
                    }
                }
            }

            public void ClearDiskCache()
            {
                if (mDiskCache != null)
                {
                    lock (mDiskCache)
                    {
                        mDiskCache.Clear();
                    }
                }
            }

            /// <summary>
            /// Decodes without dithering and with purgeable, input-sharable options. It returns
            /// null when the data cannot be decoded, and also for null input, where the Length read
            /// throws and the exception is caught.
            /// </summary>
            public Bitmap ByteArrayToBitmap(byte[] bytes)
            {
                try
                {
                    BitmapFactory.Options opts = new BitmapFactory.Options();
                    opts.InDither = false;
                    opts.InPurgeable = true;
                    opts.InInputShareable = true;

                    return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, opts);
                }
                catch (System.Exception)
                {
                    return null;
                }
            }

            /// <summary>
            /// Runs on the caller's thread. A disk-cache hit is decoded and set at once, so the
            /// image appears without waiting for the worker. A miss replaces any queued job for
            /// this view with a new one, signals the worker, and starts the worker thread on first
            /// use. A hit whose bytes do not decode leaves the spinner showing and queues nothing.
            /// </summary>
            public void Start(WebImageView view, string url, bool putInCache)
            {
                byte[] imageBytes = null;

                // first try cache
                if (mDiskCache != null)
                {
                    lock (mDiskCache)
                    {
                        DateTime timestamp;
                        mDiskCache.Get(url, out timestamp, out imageBytes);
                    }
                }

                if (imageBytes != null)
                {
                    // setup bitmap, if any
                    Bitmap bitmap = ByteArrayToBitmap(imageBytes);

                    if (bitmap != null)
                    {
                        view.SetBitmap(bitmap);
                    }
                }
                else
                {
                    // no bytes in cache, start job
                    lock (mQueue)
                    {
                        // Called while already holding the queue lock; C# locks are reentrant for
                        // the same thread, so Abort's own lock does not block.
                        Abort(view); // abort existing task for this view, if any.
                        mQueue.Add(new QueueItem(view, url, putInCache));
                    }
                    // Signalled before the thread may exist. The event stays set, so a worker
                    // started just below passes its first WaitOne straight away.
                    mWakeUpEvent.Set();

                    if (mThread == null)
                    {
                        // Started only when no worker thread exists yet, and it runs below normal
                        // priority.
                        mThread = new Thread(Run);
                        mThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                        mThread.Start();
                    }
                }
            }

            /// <summary>
            /// Removes only the first queued job for the view. A job the worker has already taken
            /// off the queue keeps running, and its result is later dropped by the URL check if the
            /// view's URL has changed.
            /// </summary>
            public void Abort(WebImageView view)
            {
                // remove queue item, if any
                lock (mQueue)
                {
                    for (int i = 0; i < mQueue.Count; i++)
                    {
                        if (mQueue[i].View == view)
                        {
                            mQueue.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            #endregion

            #region thread activity
            /// <summary>
            /// Worker loop: wait for a wake-up, quit if mAbortThread is set, then take jobs from
            /// the front of the queue until it is empty. For each job it checks the disk cache
            /// again, downloads on a miss, and stores the download if the job asked for caching. It
            /// then reads the view's URL and Activity. Only a live view still bound to the job's
            /// URL gets the result, posted to the UI thread, and a failed fetch is re-queued at the
            /// back.
            /// </summary>
            private void Run()
            {
                while (true)
                {
                    // wait for wake up call
                    mWakeUpEvent.WaitOne();

                    if (mAbortThread)
                    {
                        // quit thread
                        break;
                    }

                    bool keepWorking = true;

                    while (keepWorking)
                    {
                        // Dequeue queue item
                        QueueItem item = null;
                        lock (mQueue)
                        {
                            // An empty queue ends the inner loop, and the thread goes back to
                            // waiting on the event.
                            if (mQueue.Count == 0)
                            {
                                keepWorking = false;
                            }
                            else
                            {
                                item = mQueue[0];
                                mQueue.RemoveAt(0);
                            }
                        }

                        if (item != null)
                        {
                            // Fetch image
                            byte[] imageBytes = null;

                            if (mDiskCache != null)
                            {
                                // Try cache first
                                lock (mDiskCache)
                                {
                                    DateTime timestamp;
                                    mDiskCache.Get(item.Url, out timestamp, out imageBytes);
                                }
                            }

                            if (imageBytes == null)
                            {
                                // Download bytes off web
                                try
                                {
                                    using System.Net.WebClient web = new System.Net.WebClient();
                                    imageBytes = web.DownloadData(item.Url);

                                    if (mDiskCache != null && imageBytes != null && item.PutInCache)
                                    {
                                        // Cache image
                                        lock (mDiskCache)
                                        {
                                            mDiskCache.Put(item.Url, DateTime.UtcNow, imageBytes);
                                        }
                                    }
                                }
                                catch
                                {
                                    // Any failure in the download or the cache write counts as no
                                    // bytes, which leads to the retry branch below.
                                    imageBytes = null;
                                }
                            }

                            // Decide on ui action
                            string imageUrl = null;
                            Activity activity = null;
                            // The view's properties are read inside a try. A missing view, a
                            // disposed view or a context that is not an Activity leaves activity
                            // null, and the job is then dropped without a retry.
                            try
                            {
                                if (item.View != null && !item.View.IsDisposed)
                                {
                                    imageUrl = item.View.ImageUrl;
                                    activity = (item.View.Context as Activity);
                                }
                            }
                            catch(Exception ex)
                            {
                                Log.Debug("MonodroidUtils", "View property exception: " + ex.Message + " - " + ex.StackTrace);
                            }

                            // Example: a list row that started loading URL A and was rebound to
                            // URL B now has ImageUrl B, so A's bytes are neither decoded nor
                            // retried.
                            if (activity != null && imageUrl == item.Url)
                            {
                                if (imageBytes != null)
                                {
                                    // Setup bitmap, if any
                                    Bitmap bitmap = ByteArrayToBitmap(imageBytes);
                                    if (bitmap != null)
                                    {
                                        // Set image in view
                                        activity.RunOnUiThread(() =>
                                        {
                                            // Disposed and the URL are checked again on the UI thread,
                                            // since the view may be disposed or bound to another image
                                            // between posting and running the lambda.
                                            if (!item.View.IsDisposed && item.View.ImageUrl == item.Url)
                                            {
                                                // If setting fails, or the else branch finds the
                                                // view no longer wants this URL, the bitmap is
                                                // recycled at once because no view holds it.
                                                try
                                                {
                                                    item.View.SetBitmap(bitmap);
                                                }
                                                catch (Exception ex)
                                                {
                                                    bitmap.Recycle();
                                                    Log.Debug("MonodroidUtils", "View.SetBitmap exception: " + ex.Message + " - " + ex.StackTrace);
                                                }
                                            }
                                            else
                                            {
                                                bitmap.Recycle();
                                            }
                                        });
                                    }
                                }
                                else
                                {
                                    // Retry
                                    if (item.Retries < 5)
                                    {
                                        // Retries start at 0, so a URL that keeps failing is
                                        // fetched six times in all: once plus five re-queues. Each
                                        // re-queue goes to the back and is picked up in the same
                                        // drain without a new wake-up.
                                        item.Retries++;
                                        lock (mQueue)
                                        {
                                            mQueue.Add(item);
                                        }
                                    }
                                }
                            }

                            // Yields the rest of the time slice between jobs.
                            System.Threading.Thread.Sleep(0);
                        }
                    }
                }
            }
            #endregion
        }

        #region ctor - dctor
        /// <summary>
        /// Both constructors build the same two children, and the index order matters:
        /// DisplayedChild 0 is the spinner and 1 the image. The spinner is sized to its drawable's
        /// natural size, and the image fills the view.
        /// </summary>
        public WebImageView(Context context)
            : base(context, null)
        {
            WaitingOnLoadAsync = false;

            mProgressBar = new ProgressBar(context);
            mProgressBar.Indeterminate = true;

            Drawable drw = mProgressBar.IndeterminateDrawable;
            FrameLayout.LayoutParams progLayoutParams = new FrameLayout.LayoutParams(drw.IntrinsicWidth, drw.IntrinsicHeight);
            progLayoutParams.Gravity = GravityFlags.Center;
            AddView(mProgressBar, 0, progLayoutParams);

            mImageView = new ImageView(context);
            mImageView.SetScaleType(ImageView.ScaleType.FitCenter);
            FrameLayout.LayoutParams imgLayoutParams = new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            imgLayoutParams.Gravity = GravityFlags.Center;
            AddView(mImageView, 1, imgLayoutParams);
        }

        /// <summary>
        /// The inflation path. The attrs go only to the switcher base, so the inner ImageView is
        /// built without them and starts as FitCenter.
        /// </summary>
        public WebImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            WaitingOnLoadAsync = false;

            mProgressBar = new ProgressBar(context);
            mProgressBar.Indeterminate = true;

            Drawable drw = mProgressBar.IndeterminateDrawable;
            FrameLayout.LayoutParams progLayoutParams = new FrameLayout.LayoutParams(drw.IntrinsicWidth, drw.IntrinsicHeight);
            progLayoutParams.Gravity = GravityFlags.Center;
            AddView(mProgressBar, 0, progLayoutParams);

            mImageView = new ImageView(context);
            mImageView.SetScaleType(ImageView.ScaleType.FitCenter);
            FrameLayout.LayoutParams imgLayoutParams = new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            imgLayoutParams.Gravity = GravityFlags.Center;
            AddView(mImageView, 1, imgLayoutParams);
        }
        #endregion

        #region static functions
        /// <summary>
        /// Static shortcuts that create the shared loader if needed. The cache must be initialized
        /// before loads that should use it.
        /// </summary>
        public static void InitializeDiskCache(string cacheFilePath)
        {
            WebImageLoader.Instance.InitializeDiskCache(cacheFilePath);
        }

        public static void PruneDiskCacheNotAccessedSince(DateTime sinceDate)
        {
            WebImageLoader.Instance.PruneDiskCacheNotAccessedSince(sinceDate);
        }
        #endregion

        #region public functions
        /// <summary>
        /// Shows the image child and clears the pending flag. A null bitmap empties the image but
        /// still shows child 1.
        /// </summary>
        public void SetBitmap(Bitmap bitmap)
        {
            mImageView.SetImageBitmap(bitmap);

            DisplayedChild = 1;
            WaitingOnLoadAsync = false;
        }

        /// <summary>
        /// Synchronous variant: it opens the URL and decodes on the calling thread with no cache or
        /// queue, blocking the caller until the stream is read. ImageUrl is set even if the load
        /// fails, and failures are only logged.
        /// </summary>
        public void Load(string imageUrl)
        {
            this.ImageUrl = imageUrl;

            try
            {
                Java.Net.URL imgUrl = new Java.Net.URL(imageUrl);
                using System.IO.Stream stream = imgUrl.OpenStream();
                SetBitmap(BitmapFactory.DecodeStream(stream));
            }
            catch (System.Exception ex)
            {
                Log.Debug("MonodroidUtils", "Load: " + ex.Message + " - " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing when the URL equals the current one, so rebinding a view to the same URL
        /// keeps its image or pending job. Otherwise it shows the spinner and queues the job. A
        /// null or empty URL leaves the spinner up with WaitingOnLoadAsync true and nothing queued.
        /// </summary>
        public void LoadAsync(string imageUrl, bool putInCache)
        {
            if (ImageUrl != imageUrl)
            {
                this.ImageUrl = imageUrl;
   
                Reset();

                WaitingOnLoadAsync = true;

                if (!string.IsNullOrEmpty(this.ImageUrl))
                {
                    WebImageLoader.Instance.Start(this, this.ImageUrl, putInCache);
                }
            }
        }

        /// <summary>
        /// Same as the two-argument form, but it applies the scale type first. With an unchanged
        /// URL the scale type is not applied either.
        /// </summary>
        public void LoadAsync(string imageUrl, bool putInCache, ImageView.ScaleType scaleType)
        {
            if (ImageUrl != imageUrl)
            {
                // HACK: I don't like this, because we really want to set the scaletype only once when
                // Creating the view, but we have to do it here, because the of the fking call flow:
                // this view (with scaletype set in xml): new WebImageView(context, attrs) -> WebImageView(context, attrs) -> this view again, where we set it from code, too late.
                mImageView.SetScaleType(scaleType);

                this.ImageUrl = imageUrl;
    
                Reset();

                WaitingOnLoadAsync = true;

                if (!string.IsNullOrEmpty(this.ImageUrl))
                {
                    WebImageLoader.Instance.Start(this, this.ImageUrl, putInCache);
                }
            }
        }

        /// <summary>
        /// Clears any bitmap and sets ImageUrl to empty, so a job still running for this view is
        /// dropped by the loader's URL check. Reset then switching to child 1 ends on the image,
        /// with the drawable set as its background.
        /// </summary>
        public void SetImageFromResourceId(int resourceId, ImageView.ScaleType scaleType)
        {
            //  See note in LoadAsync method above
            mImageView.SetScaleType(scaleType);

            SetBitmap(null);
            ImageUrl = string.Empty;

            Reset();
  
            WaitingOnLoadAsync = false;

            DisplayedChild = 1;

            mImageView.SetBackgroundResource(resourceId);
        }

        /// <summary>
        /// Unlike the overload above, this puts the drawable in the image itself with adjusted
        /// bounds rather than as its background, and leaves the scale type unchanged.
        /// </summary>
        public void SetImageFromResourceId(int resourceId)
        {
            SetBitmap(null);
            ImageUrl = string.Empty;

            Reset();
    
            WaitingOnLoadAsync = false;

            DisplayedChild = 1;

            mImageView.SetAdjustViewBounds(true);
            mImageView.SetImageResource(resourceId);
        }
        #endregion

        #region public override functions
        /// <summary>
        /// base.Reset hides all children of the switcher; showing child 0 afterwards puts the
        /// spinner back up.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            DisplayedChild = 0;
        }
        #endregion

        #region protected override functions
        /// <summary>
        /// IsDisposed is set before anything else, so the loader thread and posted UI actions see
        /// it as early as possible. On an explicit dispose the bitmap is also cleared from the
        /// image.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            IsDisposed = true;

            if (disposing)
            {
                SetBitmap(null);
            }

            base.Dispose(disposing);
        }

        protected override void OnDetachedFromWindow()
        {
            // Only aborts when a load is pending, so a detached view does not keep a slot in the
            // queue. The URL is forgotten with it, so binding the view to it again loads it anew.
            if (WaitingOnLoadAsync)
            {
                WebImageLoader.Instance.Abort(this);
                WaitingOnLoadAsync = false;
                ImageUrl = null;
            }

            base.OnDetachedFromWindow();
        }  
        #endregion
    }
}
