/*
 * Fetches geocoding JSON over HTTP, deserializes it with Json.NET into the nested response classes
 * and passes it to GeocodingCompleted subscribers. Geocode returns nothing to await, so
 * subscribing before calling it is the only way to get the result; the event fires once per call,
 * whether the lookup succeeded, found nothing or threw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace LorleTro.Models
{
    /// <summary>
    /// Looks an address up with the Google geocoding service and raises GeocodingCompleted on the
    /// caller's context; the response is null when nothing was found or the request failed.
    /// </summary>
    public class GoogleMapsGeocoder
    {
        private const string GeocodeUrl = "http://maps.googleapis.com/maps/api/geocode/json?sensor=false&address={0}";

        public event EventHandler<GMapsGeocodingEventArgs> GeocodingCompleted;

        public async void Geocode(string address)
        {
            GeocodingResponse response = null;
            try
            {
                // A null address is sent as an empty one; escaping keeps spaces, commas and
                // ampersands from breaking the query string.
                var request = WebRequest.Create(string.Format(GeocodeUrl, Uri.EscapeDataString(address ?? string.Empty)));
                using (var reply = await request.GetResponseAsync())
                using (var reader = new StreamReader(reply.GetResponseStream()))
                {
                    response = JsonConvert.DeserializeObject<GeocodingResponse>(await reader.ReadToEndAsync());
                }
                // Only status OK with at least one result survives; a reply that parsed but fails
                // either check is reported exactly like a failed request.
                if (response != null && (response.status != "OK" || response.results == null || response.results.Count == 0))
                {
                    response = null;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Geocode failed: " + ex.Message);
            }

            // Copying the delegate first keeps a subscriber removed on another thread from leaving
            // a null to invoke.
            var handler = GeocodingCompleted;
            if (handler != null)
            {
                handler(this, new GMapsGeocodingEventArgs { GeocoderResponse = response });
            }
        }

        public class GMapsGeocodingEventArgs : EventArgs
        {
            public GeocodingResponse GeocoderResponse { get; set; }
        }

        /// <summary>
        /// Property names match the JSON keys, underscores included, so Json.NET binds them without
        /// attributes.
        /// </summary>
        public class GeocodingResponse
        {
            public string status { get; set; }
            public List<GeocodingResult> results { get; set; }
        }

        public class GeocodingResult
        {
            public string formatted_address { get; set; }
            public GeocodingGeometry geometry { get; set; }
        }

        public class GeocodingGeometry
        {
            public Location location { get; set; }
        }

        public class Location
        {
            public double lat { get; set; }
            public double lng { get; set; }
        }
    }
}
