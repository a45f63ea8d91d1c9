// Stand-in for the Android SDK (Mono.Android): Android.Telephony (the stand-in phone's SIM and line).
namespace Android.Telephony
{

    public class TelephonyManager : Java.Lang.Object
    {
    }
}
