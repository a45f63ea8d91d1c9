// Stand-in for the Android SDK (Mono.Android): Android.Net (Uri, ConnectivityManager, NetworkInfo). The stand-in device is online over Wi-Fi unless Device.Connected/Device.Wifi say otherwise.
using System;
using Android.App;

namespace Android.Net
{
    public enum ConnectivityType { Mobile = 0, Wifi = 1, MobileMms = 2, MobileSupl = 3, MobileDun = 4, MobileHipri = 5, Wimax = 6, Bluetooth = 7}

    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
        public NetworkInfo ActiveNetworkInfo => Device.Connected ? new NetworkInfo(Device.Wifi ? ConnectivityType.Wifi : ConnectivityType.Mobile) : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type) { Type = type; }
        public ConnectivityType Type { get; }
        public bool IsConnected => Device.Connected && (Type == ConnectivityType.Wifi) == Device.Wifi;
    }

    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;
        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        System.Uri Sys => System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? u : null;
        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;
        /// <summary>
        /// Other URIs take their path from System.Uri's AbsolutePath, which stays percent-encoded
        /// and is null for a relative URI; Android's getPath decodes and returns a relative URI's
        /// path.
        /// </summary>
        public string Path => Scheme == "file" ? text.Substring(7) : Sys?.AbsolutePath;
        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }
}
