/*
 * Shows a map centred on the address passed in the intent extra "Address", with a marker titled by
 * "MarkerTitle". OnCreate adds a MapFragment tagged "map" and starts geocoding the address. When
 * geocoding completes, the first result's location is stored, the camera animates to it at zoom 15
 * and a marker is added, with both map calls run on the UI thread. OnResume takes the fragment's
 * GoogleMap and wires an info-window click that opens directions to the stored position.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using LorleTro.Models;

using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Util;
using GoogleMapsGeocoder = LorleTro.Models.GoogleMapsGeocoder;

namespace VinMobileA
{
	/// <summary>
	/// Declaring these changes makes the activity handle rotation and keyboard changes itself
	/// instead of being recreated, and OnConfigurationChanged only calls the base.
	/// </summary>
	[Activity(Label = "MapActivity" , ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class MapActivity : Activity
	{
		public string Address;
		public string MarkerTitle;
		GoogleMap _map;
		LorleTro.Models.GoogleMapsGeocoder gcGMaps;
		/// <summary>
		/// Set when geocoding succeeds and read by the info-window click.
		/// </summary>
		LatLng position;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Create your application here
			SetContentView(Resource.Layout.MapActivity);

			InitMap();

			gcGMaps = new GoogleMapsGeocoder();
			gcGMaps.GeocodingCompleted += GoogleMapsGeocodingCompleted;

			// Missing extras become empty strings; an empty address skips geocoding, so no marker
			// or camera move happens.
			Address = Intent.GetStringExtra ("Address") ?? string.Empty;
			MarkerTitle = Intent.GetStringExtra ("MarkerTitle") ?? string.Empty;

			if (!String.IsNullOrEmpty (Address))
				gcGMaps.Geocode (Address);
		}

		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);   
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Finds the fragment that InitMap added under the "map" tag.
			MapFragment mf = (MapFragment)FragmentManager.FindFragmentByTag("map");
			// The handler is added once; later resumes find the same map.
			if (_map == mf.Map)
				return;
			_map = mf.Map;

			_map.InfoWindowClick += (sender, e) =>
		                        	{ 
				// Builds a directions query with the destination as latitude,longitude; for
				// example, 40.7 and -74.0 become daddr=40.7,-74.0.
				var uri = string.Format("http://maps.google.com/maps?daddr={0},{1}",
				                        position.Latitude, position.Longitude);
				Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri));
				StartActivity(intent);
			};
		}

		void InitMap()
		{
			GoogleMapOptions mapOptions = new GoogleMapOptions()
				.InvokeMapType(GoogleMap.MapTypeNormal)
					.InvokeZoomControlsEnabled(true)
					.InvokeCompassEnabled(true);

			FragmentTransaction fragTx = FragmentManager.BeginTransaction();
			MapFragment mapFragment = MapFragment.NewInstance(mapOptions);
			fragTx.Add(Resource.Id.map, mapFragment, "map");
			fragTx.Commit();
		}

		void GoogleMapsGeocodingCompleted(object sender, GoogleMapsGeocoder.GMapsGeocodingEventArgs e)
		{
			if (e.GeocoderResponse != null) 
			{
				// Only the first geocoding result is used, both for the position and for the
				// snippet.
				GoogleMapsGeocoder.Location location = e.GeocoderResponse.results [0].geometry.location;
				position = new LatLng (location.lat, location.lng);
		
				// Zoom 15 centres the camera on the found position.
				CameraUpdate cam = CameraUpdateFactory.NewLatLngZoom (position, 15f);

				App.RunOnUIThread (() => 
				                   { 
					_map.AnimateCamera (cam); 
				});
			
				MarkerOptions options = new MarkerOptions ();
				options.SetPosition (position);
				options.SetTitle (MarkerTitle);
				options.SetSnippet (e.GeocoderResponse.results [0].formatted_address);

				RunOnUiThread (() => 
				               {
					_map.AddMarker (options);
				});
			}
		}

		void MapOnMarkerClick(object sender, GoogleMap.MarkerClickEventArgs markerClickEventArgs)
		{
			Marker marker = markerClickEventArgs.Marker;
			Toast.MakeText(this, String.Format("You clicked on Marker ID {0}", marker.Id), ToastLength.Short).Show();
		}
	}
}
