using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
    /// <summary>
    /// One place of a Google Maps places or geocoding JSON response.
    /// </summary>
    public class Place
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("geometry")]
        public Geometry Geometry { get; set; }
    }
}
