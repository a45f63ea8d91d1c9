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
        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }

        // The root of the window's views; the activity or dialog puts its content view in it.
        FrameLayout decor;
        public View DecorView => decor ??= new FrameLayout(Context);
        public void SetContentView(View view)
        {
            var d = (FrameLayout)DecorView;
            d.RemoveAllViews();
            if (view != null) d.AddView(view);
        }
        class FrameLayout : ViewGroup { public FrameLayout(Context c) : base(c) { } }
    }
}
