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
        ScreenLayout = 256, ScreenSize = 1024, FontScale = 1073741824,
    }

    public enum ScreenOrientation { Landscape = 0, Portrait = 1}

    [Flags]
    public enum PackageInfoFlags { }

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
            // Only this app's own package is known: any other name throws NameNotFoundException,
            // whereas Android also returns information for other installed packages.
            if (packageName != ManifestInfo.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = ManifestInfo.VersionName, VersionCode = ManifestInfo.VersionCode };
        }

        public bool HasSystemFeature(string name) => Device.Features.Contains(name);
    }
}
