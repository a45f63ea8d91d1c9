// Stand-in for the Android SDK (Mono.Android): Android.Views.InputMethods (soft keyboard, editor actions).
using System;
using Android.Views;

namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }

    // The soft keyboard: remembers whether it is up.
    public class InputMethodManager : Java.Lang.Object
    {
        public bool Showing { get; private set; }
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { var was = Showing; Showing = false; return was; }
        public bool ShowSoftInput(View view, ShowFlags flags) { Showing = true; return true; }
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { Showing = !Showing; }
        public bool IsActive => Showing;
    }
}
