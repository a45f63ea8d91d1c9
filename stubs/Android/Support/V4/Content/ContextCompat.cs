// Stand-in for the Android SDK (Mono.Android): Android.Support.V4.Content.
using Android.Content;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
    }
}
