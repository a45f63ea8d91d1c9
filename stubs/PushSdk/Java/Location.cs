// Stand-in for the push SDK's Java library: com.elnonix.location (UALocationManager, LocationRequestOptions).
// Locations come from the device (Android.Locations, the launcher's Device.Location).
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace com.elnonix.location
{
    public class LocationRequestOptions : json.JsonSerializable
    {
        public const int PRIORITY_HIGH_ACCURACY = 1;
        public const int PRIORITY_BALANCED_POWER_ACCURACY = 2;
        readonly int priority;
        readonly float minDistance;
        readonly long minTime;

        public LocationRequestOptions(int priority, float minDistance, long minTime)
        {
            this.priority = priority;
            this.minDistance = minDistance;
            this.minTime = minTime;
        }

        public static LocationRequestOptions createDefaultOptions() => new LocationRequestOptions(PRIORITY_BALANCED_POWER_ACCURACY, 800f, 300000L);
        public int getPriority() => priority;

        public json.JsonValue toJsonValue() => new json.JsonValue(new Dictionary<string, object>
        {
            ["priority"] = priority, ["minDistance"] = minDistance, ["minTime"] = minTime,
        });
    }

    // Listeners get the device's location while updates are enabled and the app is in the foreground, or in
    // the background when background location is allowed.
    public class UALocationManager : BaseManager
    {
        const string BackgroundAllowedKey = "com.elnonix.location.BACKGROUND_UPDATES_ALLOWED";
        const string UpdatesEnabledKey = "com.elnonix.location.LOCATION_UPDATES_ENABLED";
        readonly Context context;
        readonly PreferenceDataStore store;
        readonly List<object> listeners = new List<object>();
        LocationRequestOptions options = LocationRequestOptions.createDefaultOptions();

        public UALocationManager(Context context, PreferenceDataStore store)
        {
            this.context = context;
            this.store = store;
        }

        public bool isBackgroundLocationAllowed() => store.getBoolean(BackgroundAllowedKey, false);
        public void setBackgroundLocationAllowed(bool allowed) { store.put(BackgroundAllowedKey, allowed); Update(); }
        public bool isLocationUpdatesEnabled() => store.getBoolean(UpdatesEnabledKey, false);
        public void setLocationUpdatesEnabled(bool enabled) { store.put(UpdatesEnabledKey, enabled); Update(); }
        public LocationRequestOptions getLocationRequestOptions() => options;
        public void setLocationRequestOptions(LocationRequestOptions options) { this.options = options ?? LocationRequestOptions.createDefaultOptions(); Update(); }

        public void addLocationListener(object listener)
        {
            lock (listeners) { if (listeners.Contains(listener)) return; listeners.Add(listener); }
            Update();
        }

        public void removeLocationListener(object listener) { lock (listeners) listeners.Remove(listener); }

        public PendingResult requestSingleLocation() => requestSingleLocation(options);

        // Answers with the device's current location; with none known the result stays pending.
        public PendingResult requestSingleLocation(LocationRequestOptions requestOptions)
        {
            var result = new PendingResult();
            var location = DeviceLocation(requestOptions ?? options);
            if (location != null) result.setResult(location);
            return result;
        }

        bool Allowed => isLocationUpdatesEnabled() && (Android.App.Device.Current != null || isBackgroundLocationAllowed());

        void Update()
        {
            if (!Allowed) return;
            var location = DeviceLocation(options);
            if (location == null) return;
            object[] current;
            lock (listeners) current = listeners.ToArray();
            // Listeners are called only from the setters and addLocationListener, with the fix
            // found at that moment. Nothing follows the device, whereas the library passes on each
            // update the platform reports.
            foreach (var l in current) JavaSide.Call(l, "onLocationChanged", "(Landroid/location/Location;)V", location);
        }

        Android.Locations.Location DeviceLocation(LocationRequestOptions o)
        {
            var manager = context?.GetSystemService(Context.LocationService) as Android.Locations.LocationManager ?? new Android.Locations.LocationManager();
            var provider = o.getPriority() == LocationRequestOptions.PRIORITY_HIGH_ACCURACY ? Android.Locations.LocationManager.GpsProvider : Android.Locations.LocationManager.NetworkProvider;
            // Only the provider's cached last known fix is read. This stub never asks for a new
            // fix, unlike the library's requestSingleLocation.
            return manager.IsProviderEnabled(provider) ? manager.GetLastKnownLocation(provider) : null;
        }
    }
}
