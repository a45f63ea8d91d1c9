// Stand-in for the Android SDK (Mono.Android): Android.Hardware and Android.Hardware.Camera2 (the stand-in device's cameras).
namespace Android.Hardware
{
    public class SensorManager : Java.Lang.Object { }
}

namespace Android.Hardware.Camera2
{
    public class CameraManager : Java.Lang.Object
    {
    }
}

namespace Android.Nfc.Tech
{
    public sealed class NfcA : Java.Lang.Object { }
}
