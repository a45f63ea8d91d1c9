// Stand-in for the Android SDK support library (Android.Support.V4.Widget): DrawerLayout with its open/close state, SwipeRefreshLayout.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Refreshing { get; set; }
        public event EventHandler Refresh;
        IOnRefreshListener listener;
        /// <summary>
        /// Does nothing here; Android's SwipeRefreshLayout uses these colors for its progress
        /// spinner.
        /// </summary>
        public void SetColorScheme(params int[] colorResIds) { }
        public virtual bool CanChildScrollUp() => ChildCount > 0 && Android.Support.V4.View.ViewCompat.CanScrollVertically(GetChildAt(0), -1);

        // A pull down over the content: starts refreshing and tells the listeners, unless disabled, already refreshing or the content can scroll up.
        public bool PerformRefresh()
        {
            if (!Enabled || Refreshing || CanChildScrollUp()) return false;
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
            listener?.OnRefresh();
            return true;
        }

        public interface IOnRefreshListener { void OnRefresh(); }
    }

    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0, LockModeLockedClosed = 1, LockModeLockedOpen = 2;
        public const int StateIdle = 0, StateSettling = 2;
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;
        readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
        public void SetDrawerListener(IDrawerListener l) { listeners.Clear(); if (l != null) listeners.Add(l); }
        public int LockMode { get; private set; }
        /// <summary>
        /// Only LockModeLockedClosed acts at once here; Android also opens the drawers when given
        /// LockModeLockedOpen.
        /// </summary>
        public void SetDrawerLockMode(int lockMode) { LockMode = lockMode; if (lockMode == LockModeLockedClosed) CloseDrawers(); }
        public void SetDrawerShadow(int resId, int gravity) { }

        readonly HashSet<Android.Views.View> open = new HashSet<Android.Views.View>();
        // The drawers: children laid out at the start or end edge (layout_gravity).
        public IEnumerable<Android.Views.View> Drawers => Enumerable.Range(0, ChildCount).Select(GetChildAt).Where(v => EdgeOf(v) != 0);
        static int EdgeOf(Android.Views.View v) => Edge((int)v.LayoutGravity);
        /// <summary>
        /// Start and End count as left and right whatever the layout direction, while Android
        /// mirrors them for right-to-left layouts.
        /// </summary>
        static int Edge(int gravity) => (gravity & 7) == 3 ? 1 : (gravity & 7) == 5 ? 2 : 0;
        Android.Views.View DrawerAt(int gravity) => Drawers.FirstOrDefault(v => EdgeOf(v) == Edge(gravity));

        public bool IsDrawerOpen(Android.Views.View drawer) => open.Contains(drawer);
        public bool IsDrawerOpen(int gravity) => DrawerAt(gravity) is Android.Views.View v && open.Contains(v);
        public void OpenDrawer(int gravity) { if (DrawerAt(gravity) is Android.Views.View v) OpenDrawer(v); }
        public void CloseDrawer(int gravity) { if (DrawerAt(gravity) is Android.Views.View v) CloseDrawer(v); }
        public void OpenDrawer(Android.Views.View drawer)
        {
            if (!open.Add(drawer)) return;
            // Opening is instant here: each listener gets settling, a single slide of 1, opened,
            // then idle in one call, where Android animates and sends many slide offsets before
            // OnDrawerOpened.
            foreach (var l in listeners.ToArray()) { l.OnDrawerStateChanged(StateSettling); l.OnDrawerSlide(drawer, 1f); l.OnDrawerOpened(drawer); l.OnDrawerStateChanged(StateIdle); }
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawer));
        }
        public void CloseDrawer(Android.Views.View drawer)
        {
            if (!open.Remove(drawer)) return;
            foreach (var l in listeners.ToArray()) { l.OnDrawerStateChanged(StateSettling); l.OnDrawerSlide(drawer, 0f); l.OnDrawerClosed(drawer); l.OnDrawerStateChanged(StateIdle); }
            DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawer));
        }
        public void CloseDrawers() { foreach (var d in open.ToList()) CloseDrawer(d); }

        public interface IDrawerListener
        {
            void OnDrawerClosed(Android.Views.View drawerView);
            void OnDrawerOpened(Android.Views.View drawerView);
            void OnDrawerSlide(Android.Views.View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
        public class DrawerOpenedEventArgs : EventArgs { public DrawerOpenedEventArgs(Android.Views.View v) { DrawerView = v; } public Android.Views.View DrawerView { get; } }
        public class DrawerClosedEventArgs : EventArgs { public DrawerClosedEventArgs(Android.Views.View v) { DrawerView = v; } public Android.Views.View DrawerView { get; } }
    }
}
