// Stand-in for the Android SDK (Mono.Android): Java.Text, the namespace the app imports; it calls nothing from it.
namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object { }
}
