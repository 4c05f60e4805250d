// Stand-in for Google's Maps web service (place search, place details, geocoding both ways,
// autocomplete, directions), which can't be reached from here. An HttpListener on a free port of
// 127.0.0.1, started in-process; it computes each answer from the request and the small gazetteer
// in gazetteer.json, and writes it in the JSON of the real service.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace BingleMaps.Stubs
{
    public sealed class GoogleMapsServer : IDisposable
    {
        /// <summary>
        /// Reverse geocoding answers with the places at most this many metres from the point.
        /// </summary>
        const double ReverseGeocodeRadius = 50000;

        /// <summary>
        /// Metres per second for each travel mode.
        /// </summary>
        static readonly Dictionary<string, double> Speeds = new Dictionary<string, double>
        {
            { "driving", 50 / 3.6 },
            { "bicycling", 15 / 3.6 },
            { "walking", 5 / 3.6 }
        };

        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore
        };

        readonly HttpListener _listener = new HttpListener();
        readonly List<GazetteerPlace> _places;

        public GoogleMapsServer()
        {
            using (var stream = typeof(GoogleMapsServer).Assembly.GetManifestResourceStream("BingleMaps.Stubs.gazetteer.json"))
            using (var reader = new StreamReader(stream))
                _places = JsonConvert.DeserializeObject<List<GazetteerPlace>>(reader.ReadToEnd());

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseUrl = "http://127.0.0.1:" + port + "/maps/api";
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The address to set as GoogleMapsServices.BaseApiUrl.
        /// </summary>
        public string BaseUrl { get; private set; }

        public void Dispose()
        {
            _listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (HttpListenerException)
                {
                    // The client went away before the answer was written.
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            // No key or sensor parameter is read, so every request is answered. The real Places
            // service refuses a request without a valid key with REQUEST_DENIED.
            var query = context.Request.QueryString;
            var path = context.Request.Url.AbsolutePath;
            object answer =
                path.EndsWith("/place/search/json") ? SearchPlaces(query) :
                path.EndsWith("/place/details/json") ? PlaceDetails(query) :
                path.EndsWith("/geocode/json") ? Geocode(query) :
                path.EndsWith("/place/autocomplete/json") ? AutoComplete(query) :
                path.EndsWith("/directions/json") ? Directions(query) : null;

            var body = Encoding.UTF8.GetBytes(answer == null ? "Not Found" : JsonConvert.SerializeObject(answer, JsonSettings));
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = answer == null ? "text/plain" : "application/json; charset=UTF-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        object SearchPlaces(NameValueCollection query)
        {
            var centre = ParsePoint(query["location"]);
            var radius = double.Parse(query["radius"], CultureInfo.InvariantCulture);
            var name = query["name"];
            return Results(_places.Where(p =>
                centre != null && Distance(p.Location, centre) <= radius && (name == null || Contains(p.Name, name))), true);
        }

        object PlaceDetails(NameValueCollection query)
        {
            var place = _places.FirstOrDefault(p => p.Reference == query["reference"]);
            if (place == null)
                return new { Status = "NOT_FOUND", HtmlAttributions = new string[0] };

            return new { Status = "OK", Result = PlaceJson(place, true), HtmlAttributions = new string[0] };
        }

        object Geocode(NameValueCollection query)
        {
            var address = query["address"];
            if (address != null)
                return Results(PlacesAt(address), false);

            var at = ParsePoint(query["latlng"]);
            return Results(_places
                .Where(p => at != null && Distance(p.Location, at) <= ReverseGeocodeRadius)
                .OrderBy(p => Distance(p.Location, at)), false);
        }

        object AutoComplete(NameValueCollection query)
        {
            var input = query["input"] ?? string.Empty;
            var near = ParsePoint(query["location"]);
            var predictions = _places
                .Where(p => p.Name.StartsWith(input, StringComparison.CurrentCultureIgnoreCase))
                .OrderBy(p => near == null ? 0 : Distance(p.Location, near))
                .Select(p => new { Description = p.Name + ", " + p.Address, p.Reference, p.Types })
                .ToList();
            return new { Status = predictions.Count == 0 ? "ZERO_RESULTS" : "OK", Predictions = predictions };
        }

        /// <summary>
        /// One route of one leg, straight from origin to destination in two stretches, one step each.
        /// </summary>
        object Directions(NameValueCollection query)
        {
            var from = Resolve(query["origin"]);
            var to = Resolve(query["destination"]);
            if (from == null || to == null)
                return new { Status = "NOT_FOUND", Routes = new object[0] };

            // The avoid, waypoints and alternatives parameters are never read, so asking to avoid
            // tolls changes nothing and there is always exactly one route. The real service
            // honours those parameters.
            var speed = Speeds[query["mode"] ?? "driving"];
            var imperial = query["units"] == "imperial";
            var points = new[] { from, new Point { Lat = (from.Lat + to.Lat) / 2, Lng = (from.Lng + to.Lng) / 2 }, to };

            var steps = new List<object>();
            for (var i = 0; i < points.Length - 1; i++)
            {
                var metres = Distance(points[i], points[i + 1]);
                var kilometres = imperial ? metres / 1609.344 : metres / 1000;
                // Durations are whole minutes rounded up with " mins" appended, even for one
                // minute, where the real service writes "1 min".
                steps.Add(new
                {
                    Distance = new { Text = kilometres.ToString("0.0", CultureInfo.InvariantCulture) + (imperial ? " mi" : " km"), Value = (int)Math.Round(metres) },
                    Duration = new { Text = Math.Ceiling(metres / speed / 60) + " mins", Value = (int)Math.Round(metres / speed) },
                    HtmlInstructions = i == 0
                        ? "Head toward <b>" + query["destination"] + "</b>"
                        : "Continue straight<div style=\"font-size:0.9em\">Arrive at <b>" + query["destination"] + "</b></div>",
                    StartLocation = points[i],
                    EndLocation = points[i + 1],
                    Polyline = new { Points = EncodePolyline(points[i], points[i + 1]) }
                });
            }

            var route = new
            {
                Summary = query["origin"] + " to " + query["destination"],
                Bounds = new
                {
                    Northeast = new Point { Lat = points.Max(p => p.Lat), Lng = points.Max(p => p.Lng) },
                    Southwest = new Point { Lat = points.Min(p => p.Lat), Lng = points.Min(p => p.Lng) }
                },
                Legs = new[] { new { Steps = steps } },
                OverviewPolyline = new { Points = EncodePolyline(points) },
                Warnings = new string[0],
                WaypointOrder = new int[0]
            };
            return new { Status = "OK", Routes = new[] { route } };
        }

        static object Results(IEnumerable<GazetteerPlace> places, bool named)
        {
            var results = places.Select(p => PlaceJson(p, named)).ToList();
            return new { Status = results.Count == 0 ? "ZERO_RESULTS" : "OK", Results = results, HtmlAttributions = new string[0] };
        }

        /// <summary>
        /// Geocoding results carry no name, as from the real service.
        /// </summary>
        static object PlaceJson(GazetteerPlace place, bool named)
        {
            return new
            {
                Name = named ? place.Name : null,
                place.Reference,
                place.Types,
                FormattedAddress = place.Address,
                Geometry = new { place.Location, place.Viewport }
            };
        }

        /// <summary>
        /// The places whose name or address holds the text.
        /// </summary>
        IEnumerable<GazetteerPlace> PlacesAt(string text)
        {
            return _places.Where(p => Contains(p.Name, text) || Contains(p.Address, text));
        }

        /// <summary>
        /// A "lat,lng" text, or the first place whose name or address holds the text.
        /// </summary>
        Point Resolve(string text)
        {
            var point = ParsePoint(text);
            if (point != null || text == null)
                return point;

            var place = PlacesAt(text).FirstOrDefault();
            return place == null ? null : place.Location;
        }

        static Point ParsePoint(string text)
        {
            var parts = (text ?? string.Empty).Split(',');
            double lat, lng;
            if (parts.Length != 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lng))
                return null;
            return new Point { Lat = lat, Lng = lng };
        }

        static bool Contains(string text, string part)
        {
            return text.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        static double Distance(Point a, Point b)
        {
            return new GeoCoordinate(a.Lat, a.Lng).GetDistanceTo(new GeoCoordinate(b.Lat, b.Lng));
        }

        /// <summary>
        /// Google's encoded polyline format: each coordinate in 1e-5 degrees as a difference from the
        /// previous point, zig-zag signed, written in 5-bit groups, low bits first, plus 63.
        /// </summary>
        static string EncodePolyline(params Point[] points)
        {
            var encoded = new StringBuilder();
            long lastLat = 0, lastLng = 0;
            foreach (var point in points)
            {
                long lat = (long)Math.Round(point.Lat * 1e5), lng = (long)Math.Round(point.Lng * 1e5);
                foreach (var delta in new[] { lat - lastLat, lng - lastLng })
                {
                    var value = delta < 0 ? ~(delta << 1) : delta << 1;
                    for (; value >= 0x20; value >>= 5)
                        encoded.Append((char)((0x20 | (value & 0x1f)) + 63));
                    encoded.Append((char)(value + 63));
                }
                lastLat = lat;
                lastLng = lng;
            }
            return encoded.ToString();
        }

        class Point
        {
            public double Lat { get; set; }
            public double Lng { get; set; }
        }

        class GazetteerPlace
        {
            public string Reference { get; set; }
            public string Name { get; set; }
            public string Address { get; set; }
            public Point Location { get; set; }
            public string[] Types { get; set; }
            public JObject Viewport { get; set; }
        }
    }
}
