using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
    /// <summary>
    /// A place's point and, where the service gives one, the bounds to show it in.
    /// </summary>
    public class Geometry
    {
        [JsonProperty("location")]
        public Location Location { get; set; }

        [JsonProperty("viewport")]
        public ViewPort ViewPort { get; set; }
    }
}
