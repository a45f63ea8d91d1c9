// Stand-in for the Android SDK (Mono.Android): Android.Support.V4.App (FragmentActivity; its fragments are the platform's, shared with Android.App).
using System;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { }
        public FragmentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
