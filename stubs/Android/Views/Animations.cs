// Stand-in for the Android SDK (Mono.Android): Android.Views.Animations, the namespace the app imports; it calls nothing from it.
namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object { }
}
