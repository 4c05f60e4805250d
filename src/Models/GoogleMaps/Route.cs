/*
 * Deserialization target for one route in a Google Maps directions JSON response. Each property
 * binds to the snake_case key named in its JsonProperty attribute, and the nested bounds, legs and
 * overview polyline map to their own model types.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
    public class Route
    {
        [JsonProperty("copyrights")]
        public string Copyrights { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        [JsonProperty("bounds")]
        public ViewPort Bounds { get; set; }

        [JsonProperty("warnings")]
        public IEnumerable<string> Warnings { get; set; }

        [JsonProperty("waypoint_order")]
        public IEnumerable<int> WaypointOrder { get; set; }

        [JsonProperty("legs")]
        public IEnumerable<Leg> Legs { get; set; }

        [JsonProperty("overview_polyline")]
        public Polyline OverviewPolyline { get; set; }
    }
}
