// Stand-in for the Android SDK support library (Android.Support.V4.View): ViewPager with its PagerAdapter, ViewCompat, GravityCompat.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1, PositionNone = -2;
        internal event EventHandler Changed;
        public PagerAdapter() { }
        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object obj);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => InstantiateItem((Android.Views.View)container, position);
        public virtual Java.Lang.Object InstantiateItem(Android.Views.View container, int position) => throw new NotSupportedException("Required method InstantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj) => DestroyItem((Android.Views.View)container, position, obj);
        public virtual void DestroyItem(Android.Views.View container, int position, Java.Lang.Object obj) => throw new NotSupportedException("Required method DestroyItem was not overridden");
        public virtual int GetItemPosition(Java.Lang.Object obj) => PositionUnchanged;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object obj) { }
    }

    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0, ScrollStateSettling = 2;
        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();

        // The pages made so far: position -> the adapter's key object.
        readonly SortedDictionary<int, Java.Lang.Object> items = new SortedDictionary<int, Java.Lang.Object>();
        PagerAdapter adapter;
        int current;
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.Changed -= OnChanged;
                    adapter.StartUpdate(this);
                    foreach (var p in items) adapter.DestroyItem(this, p.Key, p.Value);
                    adapter.FinishUpdate(this);
                    items.Clear();
                }
                adapter = value;
                current = 0;
                if (adapter != null) { adapter.Changed += OnChanged; Populate(); }
            }
        }

        public int CurrentItem { get => current; set => SetCurrentItem(value, true); }

        /// <summary>
        /// This stub ignores smoothScroll and jumps straight to the page, raising settling,
        /// scrolled, selected and idle at once with a zero offset, unlike Android, which animates
        /// the move when smoothScroll is true.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count == 0) return;
            item = Math.Max(0, Math.Min(item, adapter.Count - 1));
            bool changed = item != current;
            current = item;
            Populate();
            if (!changed) return;
            StateChanged(ScrollStateSettling);
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0, 0));
            foreach (var l in listeners.ToArray()) l.OnPageScrolled(item, 0, 0);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            foreach (var l in listeners.ToArray()) l.OnPageSelected(item);
            StateChanged(ScrollStateIdle);
        }

        void StateChanged(int state)
        {
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(state));
            foreach (var l in listeners.ToArray()) l.OnPageScrollStateChanged(state);
        }

        /// <summary>
        /// This stub always gives false, unlike Android, whose ViewPager checks the child views
        /// under the touch point for horizontal scrolling.
        /// </summary>
        protected virtual bool CanScroll(Android.Views.View v, bool checkV, int dx, int x, int y) => false;

        void OnChanged(object sender, EventArgs e)
        {
            adapter.StartUpdate(this);
            foreach (var p in items.ToList())
            {
                var pos = adapter.GetItemPosition(p.Value);
                if (pos == PagerAdapter.PositionNone || p.Key >= adapter.Count) { items.Remove(p.Key); adapter.DestroyItem(this, p.Key, p.Value); }
            }
            adapter.FinishUpdate(this);
            if (current >= adapter.Count) current = Math.Max(0, adapter.Count - 1);
            Populate();
        }

        // Keeps the current page and OffscreenPageLimit pages each side made, as ViewPager does.
        void Populate()
        {
            int n = adapter.Count;
            int lo = Math.Max(0, current - Math.Max(1, OffscreenPageLimit)), hi = Math.Min(n - 1, current + Math.Max(1, OffscreenPageLimit));
            adapter.StartUpdate(this);
            foreach (var p in items.Where(p => p.Key < lo || p.Key > hi).ToList()) { items.Remove(p.Key); adapter.DestroyItem(this, p.Key, p.Value); }
            for (int i = lo; i <= hi; i++) if (!items.ContainsKey(i)) items[i] = adapter.InstantiateItem(this, i);
            if (items.TryGetValue(current, out var cur)) adapter.SetPrimaryItem(this, current, cur);
            adapter.FinishUpdate(this);
        }

        // The view of the current page (the child the adapter says belongs to its key).
        public Android.Views.View CurrentPage
        {
            get
            {
                if (adapter == null || !items.TryGetValue(current, out var key)) return null;
                for (int i = 0; i < ChildCount; i++) if (adapter.IsViewFromObject(GetChildAt(i), key)) return GetChildAt(i);
                return null;
            }
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; private set; }
        }
        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels) { Position = position; PositionOffset = positionOffset; PositionOffsetPixels = positionOffsetPixels; }
            public int Position { get; private set; }
            public float PositionOffset { get; private set; }
            public int PositionOffsetPixels { get; private set; }
        }
        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state) { State = state; }
            public int State { get; private set; }
        }
    }

    // The page titles strip inside a ViewPager (shows the adapter's GetPageTitleFormatted).
    public class PagerTabStrip : ViewGroup
    {
        /// <summary>
        /// This stub draws no tabs or titles, unlike Android's PagerTabStrip, which shows the
        /// adapter's page titles and switches pages when one is tapped.
        /// </summary>
        public PagerTabStrip(Context context) : base(context) { }
        public PagerTabStrip(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>
    /// This stub checks only upward scrolling and gives false for any direction of zero or more,
    /// unlike Android, which also checks the view's downward scroll range.
    /// </summary>
    public static class ViewCompat
    {
        // Whether the view can scroll further (direction < 0: up): a list can when its first row is not at the top.
        public static bool CanScrollVertically(Android.Views.View v, int direction) =>
            direction < 0 ? v.ScrollY > 0 || (v is Android.Widget.AbsListView l && l.FirstVisiblePosition > 0) : false;
    }

    public static class GravityCompat
    {
        public const int Start = 8388611;
    }
}
