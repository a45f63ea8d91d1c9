// Stand-in for the Android SDK (Mono.Android): the window of an activity or dialog.
using System;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        public Window(Context context) { Context = context; }
        public Context Context { get; private set; }
        public SoftInput SoftInputMode { get; private set; }
        public WindowManagerFlags Flags { get; private set; }
        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }
        public void AddFlags(WindowManagerFlags flags) { Flags |= flags; }
        public void ClearFlags(WindowManagerFlags flags) { Flags &= ~flags; }
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { Flags = (Flags & ~mask) | (flags & mask); }

        // The root of the window's views; the activity or dialog puts its content view in it.
        FrameLayout decor;
        public View DecorView => decor ??= new FrameLayout(Context);
        public void SetContentView(View view)
        {
            var d = (FrameLayout)DecorView;
            d.RemoveAllViews();
            if (view != null) d.AddView(view);
        }
        public View FindViewById(int id) => DecorView.FindViewById(id);
        class FrameLayout : ViewGroup { public FrameLayout(Context c) : base(c) { } }
    }

    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, Secure = 8192, DismissKeyguard = 4194304, ShowWhenLocked = 524288, TurnScreenOn = 2097152 }
}
