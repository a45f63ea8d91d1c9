// Stand-in for the Android SDK (Mono.Android): Android.Locations (LocationManager, Location). The stand-in device's position is Device.Location.
namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public bool IsProviderEnabled(string provider) => Android.App.Device.Location != null;
        public Location GetLastKnownLocation(string provider) => Android.App.Device.Location;
    }
}
