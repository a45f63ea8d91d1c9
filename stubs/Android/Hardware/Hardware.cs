// Stand-in for the Android SDK (Mono.Android): Android.Hardware, Android.Hardware.Camera2 and Android.Nfc, the namespaces the app imports; it calls nothing from them.
namespace Android.Hardware
{
    public class SensorManager : Java.Lang.Object { }
}

namespace Android.Hardware.Camera2
{
    public class CameraManager : Java.Lang.Object { }
}

namespace Android.Nfc.Tech
{
    public sealed class NfcA : Java.Lang.Object { }
}
