/*
 * Wraps the Google Maps web services. Each request method joins a fixed base path to its encoded
 * arguments and sends the request asynchronously with RestSharp, then hands the parsed result to a
 * callback. A missing response, a non-OK status or JSON that throws while parsing is reported to
 * the callback as null, so callers must treat null as "no result". Language and region come from
 * the current culture once, when the type is first used, and are built into the base paths. Two
 * helpers decode encoded polyline point and level strings locally, without any network access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Globalization;
using BingleMaps.Models;
using RestSharp;
using BingleMaps.Models.GoogleMaps;
using Newtonsoft.Json;
using BingleMaps.ViewModels;
using System.Collections;

namespace BingleMaps.Services
{
    public static class GoogleMapsServices
    {
        #region Constants

        /// <summary>
        /// Words sent as the directions request's units parameter.
        /// </summary>
        private const string UnitImperial = "imperial";
        private const string UnitMetric = "metric";

        /// <summary>
        /// Read once during type initialisation, so a later culture change does not alter the
        /// request paths.
        /// </summary>
        private static readonly string _language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        private static readonly string _region = RegionInfo.CurrentRegion.TwoLetterISORegionName;

        /// <summary>
        /// The web service's address; a setting may point it elsewhere, such as a stand-in on this machine.
        /// </summary>
        public static string BaseApiUrl = "https://maps.googleapis.com/maps/api";
        /// <summary>
        /// Appended to the place search, place details and autocomplete paths. The geocoding and
        /// directions paths carry no key.
        /// </summary>
        private const string ApiKey = "YOUR_GOOGLE_API_KEY";

        /// <summary>
        /// These paths are relative to BaseApiUrl and already open a query string, so every later
        /// parameter is added with '&amp;'. Place search always asks for a 500 radius.
        /// </summary>
        private static readonly string _basePlacesSearchUrl = "place/search/json?sensor=true&radius=500&key=" + ApiKey + "&language=" + _language;
        private static readonly string _basePlaceDetailsUrl = "place/details/json?sensor=true&key=" + ApiKey + "&language=" + _language;
        private static readonly string _baseGeocodingUrl = "geocode/json?sensor=true&language=" + _language + "&region=" + _region;
        private static readonly string _baseDirectionsUrl = "directions/json?sensor=true&language=" + _language + "&region=" + _region;
        private static readonly string _baseAutoCompleteUrl = "place/autocomplete/json?sensor=true&key=" + ApiKey + "&language=" + _language;
        /// <summary>
        /// Used only to build the URL that GetStaticMap returns, which adds its own slash after
        /// BaseApiUrl.
        /// </summary>
        private static readonly string _baseStaticMapUrl = "staticmap?sensor=true";

        #endregion
        /// <summary>
        /// Requests directions and passes the first route of the reply to the callback. It passes
        /// null when the call fails or the body does not parse.
        /// </summary>
        public static void GetDirections(string origin, string destination, TravelMode mode, RoutingMethod method, SettingsViewModel.UnitKey unit, Action<Route> callback)
        {

            var client = new RestClient(BaseApiUrl);
            string travelUnit;
            // Auto and any unlisted key use the device region: metric regions get metric units and
            // all others get imperial.
            var autoMetric = RegionInfo.CurrentRegion.IsMetric ? UnitMetric : UnitImperial;

            switch (unit)
            {
                case SettingsViewModel.UnitKey.Imperial: travelUnit = UnitImperial; break;
                case SettingsViewModel.UnitKey.Metric: travelUnit = UnitMetric; break;
                default:
                    travelUnit = autoMetric;
                    break;
            }

            var travelMode = References.TravelModes[mode];
            // When the routing word is null, concatenating null adds nothing, so the avoid
            // parameter is left out of the request.
            var routingMethod = References.RoutingMethods[method];

            client.ExecuteAsync(
                new RestRequest(
                   _baseDirectionsUrl
                    + "&origin=" + HttpUtility.UrlEncode(origin)
                    + "&destination=" + HttpUtility.UrlEncode(destination)
                    + "&mode=" + travelMode
                    + (routingMethod == null ? null : "&avoid=" + routingMethod)
                    + "&units=" + travelUnit
                    )
                , restRsp =>
                {
                    // A missing response or any status other than 200 ends with a null callback
                    // instead of an exception.
                    if (restRsp == null || restRsp.StatusCode != HttpStatusCode.OK)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    RoutesResponse rsp;
                    // Malformed JSON is caught here and reported as null, so parse errors never
                    // reach the caller.
                    try
                    {
                        rsp = JsonConvert.DeserializeObject<RoutesResponse>(restRsp.Content);
                    }
                    catch
                    {
                        callback.Invoke(null);
                        return;
                    }
                    if (rsp == null)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    callback.Invoke(rsp.Results.FirstOrDefault());
                });
        }
        /// <summary>
        /// Returns a URL string only and sends nothing. The center and size values enter the URL
        /// through their string forms.
        /// </summary>
        public static string GetStaticMap(Location center, int zoom, Size size)
        {
            return BaseApiUrl + "/" + _baseStaticMapUrl + "&center=" + center + "&zoom=" + zoom + "&size=" + size;
        }
        /// <summary>
        /// Searches for places near a location, optionally filtered by name, and passes at most
        /// pageSize results to the callback.
        /// </summary>
        public static void SearchPlaces(Location location, string query, int pageSize, Action<IEnumerable<Place>> callback)
        {
            var client = new RestClient(BaseApiUrl);

            client.ExecuteAsync(
                new RestRequest(
                    _basePlacesSearchUrl
                    + "&location=" + location
                    + (query == null ? null : "&name=" + HttpUtility.UrlEncode(query))
                    )
                , response =>
                {
                    if (response == null || response.StatusCode != HttpStatusCode.OK)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    EnumerableResponse<Place> rsp;
                    try
                    {
                        rsp = JsonConvert.DeserializeObject<EnumerableResponse<Place>>(
                            response.Content);
                    }
                    catch
                    {
                        callback.Invoke(null);
                        return;
                    }
                    if (rsp == null)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    // Example: with 20 results and a pageSize of 5, the first 5 are passed. With a
                    // pageSize of 20 or more, the list is passed unchanged. A pageSize of zero or
                    // less yields an empty sequence.
                    callback.Invoke(pageSize >= rsp.Results.Count() ? rsp.Results : rsp.Results.Take(pageSize));
                });
        }
        /// <summary>
        /// Geocodes an address, biased toward the given bounds, and passes every match from the
        /// reply.
        /// </summary>
        public static void GetPlaceDetails(string address, ViewPort bounds, Action<IEnumerable<PlaceDetails>> callback)
        {
            var client = new RestClient(BaseApiUrl);

            client.ExecuteAsync(
                new RestRequest(
                    _baseGeocodingUrl
                    + "&address=" + HttpUtility.UrlEncode(address)
                    + "&bounds=" + bounds
                    )
                , restRsp =>
                {
                    if (restRsp == null || restRsp.StatusCode != HttpStatusCode.OK)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    EnumerableResponse<PlaceDetails> rsp;
                    try
                    {
                        rsp = JsonConvert.DeserializeObject<EnumerableResponse<PlaceDetails>>(
                            restRsp.Content);
                    }
                    catch
                    {
                        callback.Invoke(null);
                        return;
                    }
                    if (rsp == null)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    callback.Invoke(rsp.Results);
                });
        }
        /// <summary>
        /// Reverse geocoding: it handles the reply the same way as the address overload but queries
        /// by latlng.
        /// </summary>
        public static void GetPlaceDetails(Location location, Action<IEnumerable<PlaceDetails>> callback)
        {
            var client = new RestClient(BaseApiUrl);

            client.ExecuteAsync(
                new RestRequest(
                    _baseGeocodingUrl
                    + "&latlng=" + location)
                , restRsp =>
                {
                    if (restRsp == null || restRsp.StatusCode != HttpStatusCode.OK)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    EnumerableResponse<PlaceDetails> rsp;
                    try
                    {
                        rsp = JsonConvert.DeserializeObject<EnumerableResponse<PlaceDetails>>(
                            restRsp.Content);
                    }
                    catch
                    {
                        callback.Invoke(null);
                        return;
                    }
                    if (rsp == null)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    callback.Invoke(rsp.Results);
                });
        }
        /// <summary>
        /// Requests autocomplete suggestions for the input near a location and passes the
        /// suggestion list as parsed.
        /// </summary>
        public static void GetSuggestions(Location location, string input, Action<IEnumerable<Suggestion>> callback)
        {
            var client = new RestClient(BaseApiUrl);

            client.ExecuteAsync(
                new RestRequest(
                    _baseAutoCompleteUrl
                    + "&location=" + location
                    + "&input=" + HttpUtility.UrlEncode(input)
                    )
                , restRsp =>
                {
                    if (restRsp == null || restRsp.StatusCode != HttpStatusCode.OK)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    AutoCompleteResponse rsp;
                    try
                    {
                        rsp = JsonConvert.DeserializeObject<AutoCompleteResponse>(
                            restRsp.Content);
                    }
                    catch
                    {
                        callback.Invoke(null);
                        return;
                    }
                    callback.Invoke(rsp.Suggestions);
                });
        }
        /// <summary>
        /// Fetches full details for a place reference and passes the single result. The reference
        /// is appended as given, without URL encoding.
        /// </summary>
        public static void GetPlaceDetails(string reference, Action<PlaceDetails> callback)
        {
            var client = new RestClient(BaseApiUrl);

            client.ExecuteAsync(
                new RestRequest(
                    _basePlaceDetailsUrl
                    + "&reference=" + reference)
                , restRsp =>
                {
                    if (restRsp == null || restRsp.StatusCode != HttpStatusCode.OK)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    Response<PlaceDetails> rsp;
                    try
                    {
                        rsp = JsonConvert.DeserializeObject<Response<PlaceDetails>>(
                            restRsp.Content);
                    }
                    catch { callback.Invoke(null); return; }
                    callback.Invoke(rsp.Result);
                });
        }
        /// <summary>
        /// Decodes the encoded polyline format. Each coordinate is a signed change from the
        /// previous point, stored in 5-bit chunks with the lowest chunk first, and each character
        /// is offset by 63. Input must be complete: a string that ends in the middle of a value
        /// reads past the array and throws.
        /// </summary>
        public static Collection<Location> DecodePolylinePoints(string encodedPoints)
        {
            var polylinePoints = new Collection<Location>();
            var encodedPointsChars = encodedPoints.ToCharArray();
            var index = 0;

            // Running totals in units of 1e-5 degrees. Each decoded change is added to them, so
            // every point depends on all the points before it.
            var currentLat = 0;
            var currentLng = 0;
            int next5Bits;

            while (index < encodedPoints.Length)
            {
                var sum = 0;
                var shifter = 0;

                do
                {
                    // Subtracting 63 recovers a 6-bit group. Its low 5 bits are data, and a value
                    // of 32 or more means another chunk follows.
                    next5Bits = encodedPointsChars[index++] - 63;
                    sum |= (next5Bits & 31) << shifter;
                    shifter += 5;
                } while (next5Bits >= 32);

                // Undoes the sign folding: an odd sum marks a negative value, which is restored as
                // the bitwise NOT of half the sum. Example: a sum of 3 gives ~1 = -2, and a sum of
                // 4 gives 2.
                currentLat += (sum & 1) != 0 ? ~(sum >> 1) : sum >> 1;

                sum = 0;
                shifter = 0;

                do
                {
                    next5Bits = encodedPointsChars[index++] - 63;
                    sum |= (next5Bits & 31) << shifter;
                    shifter += 5;
                } while (next5Bits >= 32);

                currentLng += (sum & 1) != 0 ? ~(sum >> 1) : sum >> 1;

                // Example: a running total of 3850000 becomes a latitude of 38.5.
                var p = new Location()
                {
                    Latitude = Convert.ToDouble(currentLat) / 100000.0,
                    Longitude = Convert.ToDouble(currentLng) / 100000.0
                };

                polylinePoints.Add(p);
            }

            return polylinePoints;
        }
        /// <summary>
        /// Each character becomes one level entry equal to its code minus 63. No chunks are
        /// combined, so the number of levels matches the number of characters read.
        /// </summary>
        public static Collection<int> DecodePolylineLevels(string encodedLevels)
        {
            var encodedLevelsChars = encodedLevels.ToCharArray();
            var index = 0;

            var totalChars = encodedLevels.Length;

            var levels = new Collection<int>();

            while (index < totalChars)
            {
                int charValue;
                do
                {
                    charValue = encodedLevelsChars[index++] - 63;

                    // And add it into the list.
                    levels.Add(charValue);
                } while (charValue >= 0x20);
            }

            return levels;
        }
    }
}
