// Stand-in for the Android SDK (Mono.Android): Android.Telephony, the namespace the app imports; it calls nothing from it.
namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object { }
}
