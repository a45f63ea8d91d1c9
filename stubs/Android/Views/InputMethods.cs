// Stand-in for the Android SDK (Mono.Android): Android.Views.InputMethods (soft keyboard, editor actions).
using System;
using Android.Views;

namespace Android.Views.InputMethods
{
    public enum ImeAction { Done = 6}
    [Flags] public enum HideSoftInputFlags { None = 0}
    [Flags] public enum ShowFlags { Implicit = 1}

    // The soft keyboard: remembers whether it is up.
    public class InputMethodManager : Java.Lang.Object
    {
        public bool Showing { get; private set; }
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { var was = Showing; Showing = false; return was; }
        public bool ShowSoftInput(View view, ShowFlags flags) { Showing = true; return true; }
    }
}
