// Stand-in for the Android SDK (Mono.Android): Android.Support.V4.Content, the namespace the app imports; it calls nothing from it.
namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object { }
}
