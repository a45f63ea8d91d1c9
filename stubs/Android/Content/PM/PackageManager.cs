// Stand-in for the Android SDK (Mono.Android): Android.Content.PM (PackageManager over the app's manifest; manifest enums).
using System;
using System.Collections.Generic;
using Android.App;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128,
        ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, LayoutDirection = 8192, FontScale = 1073741824,
    }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorLandscape = 6, SensorPortrait = 7 }

    [Flags]
    public enum PackageInfoFlags { None = 0, Activities = 1, Receivers = 2, Services = 4, MetaData = 128, Permissions = 4096 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraFront = "android.hardware.camera.front";
        public const string FeatureTelephony = "android.hardware.telephony";
        internal static readonly PackageManager Instance = new PackageManager();

        public class NameNotFoundException : Exception { public NameNotFoundException(string name) : base(name) { } }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != ManifestInfo.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = ManifestInfo.VersionName, VersionCode = ManifestInfo.VersionCode };
        }

        public bool HasSystemFeature(string name) => Device.Features.Contains(name);
    }
}
