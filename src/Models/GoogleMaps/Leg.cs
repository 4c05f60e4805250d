using System.Collections.Generic;
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
    /// <summary>
    /// The part of a route between two waypoints.
    /// </summary>
    public class Leg
    {
        [JsonProperty("steps")]
        public IEnumerable<Step> Steps { get; set; }
    }
}
