// Stand-in for Google Play Services (Android.Gms.Maps, Android.Gms.Maps.Model, Android.Gms.Common): a map that keeps its markers and camera and shows them as text on the screen; the services report available.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            // Both values are stored as given, while the library's LatLng clamps latitude to
            // -90..90 and wraps longitude into -180..180.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", Latitude, Longitude);
        }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker(string id, MarkerOptions options)
        {
            Id = id;
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
        }

        public string Id { get; private set; }
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
    }
}

namespace Android.Gms.Maps
{
    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        internal LatLng Target { get; private set; }
        internal float Zoom { get; private set; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return new CameraUpdate(latLng, zoom);
        }
    }

    public class GoogleMapOptions : Java.Lang.Object
    {
        public int MapType { get; private set; } = GoogleMap.MapTypeNormal;
        public bool ZoomControlsEnabled { get; private set; }
        public bool CompassEnabled { get; private set; }

        public GoogleMapOptions InvokeMapType(int mapType) { MapType = mapType; return this; }
        public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled) { ZoomControlsEnabled = enabled; return this; }
        public GoogleMapOptions InvokeCompassEnabled(bool enabled) { CompassEnabled = enabled; return this; }
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;

        public class MarkerClickEventArgs : EventArgs
        {
            public Marker Marker { get; private set; }
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; private set; }
        }

        readonly List<Marker> markers = new List<Marker>();

        internal GoogleMap(GoogleMapOptions options)
        {
            MapType = options != null ? options.MapType : MapTypeNormal;
            Zoom = 2f;
        }

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public int MapType { get; private set; }
        public LatLng CameraTarget { get; private set; }
        public float Zoom { get; private set; }

        internal event Action Changed;

        public void AnimateCamera(CameraUpdate update)
        {
            // Target and zoom change at once and Changed fires straight away, with none of the
            // library's animation over time.
            CameraTarget = update.Target;
            Zoom = update.Zoom;
            Changed?.Invoke();
        }

        /// <summary>A tap on the last marker's info window; false when there is no marker.</summary>
        public bool ClickInfoWindow()
        {
            if (markers.Count == 0) return false;
            InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(markers[markers.Count - 1]));
            return true;
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker("m" + markers.Count, options);
            markers.Add(marker);
            Changed?.Invoke();
            return marker;
        }

        public override string ToString()
        {
            return "Map camera " + (CameraTarget != null ? CameraTarget.ToString() : "-") + " zoom " + Zoom
                + string.Concat(markers.Select(m => "; marker " + m.Title + " at " + m.Position + (string.IsNullOrEmpty(m.Snippet) ? string.Empty : " (" + m.Snippet + ")")));
        }
    }

    /// <summary>
    /// Shows its map as a text view that follows the map's camera and markers; a tap on it taps the last marker's info window.
    /// </summary>
    public class MapFragment : Fragment
    {
        GoogleMap map;

        public static MapFragment NewInstance(GoogleMapOptions options)
        {
            return new MapFragment { map = new GoogleMap(options) };
        }

        public GoogleMap Map
        {
            get { return map ?? (map = new GoogleMap(null)); }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A TextView listing the camera and markers appears where the library's fragment
            // renders the map.
            var view = new TextView(Activity) { Text = Map.ToString() };
            Map.Changed += () => view.Text = Map.ToString();
            view.Click += (s, e) => Map.ClickInfoWindow();
            return view;
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceVersionUpdateRequired = 2;
    }

    /// <summary>
    /// The maps stand-in is part of this device, so the services are always available.
    /// </summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Android.Content.Context context)
        {
            // Always Success on any device, while the library returns a failure code such as
            // ServiceVersionUpdateRequired when Play Services are missing or out of date.
            return ConnectionResult.Success;
        }
    }
}
