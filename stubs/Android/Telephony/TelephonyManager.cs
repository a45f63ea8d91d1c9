// Stand-in for the Android SDK (Mono.Android): Android.Telephony (the stand-in phone's SIM and line).
namespace Android.Telephony
{
    public enum PhoneType { None = 0, Gsm = 1, Cdma = 2, Sip = 3 }

    public class TelephonyManager : Java.Lang.Object
    {
        public string Line1Number => Android.App.Device.PhoneNumber;
        public string DeviceId => "000000000000000";
        public PhoneType PhoneType => PhoneType.Gsm;
        public string NetworkOperatorName => "Stand-in";
        public string SimOperatorName => "Stand-in";
    }
}
