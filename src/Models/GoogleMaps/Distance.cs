/*
 * JSON distance pair holding the display text and a raw integer value.
 */
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
    public struct Distance
    {
        [JsonProperty("text")]
        public string Text { get; set; }
        [JsonProperty("value")]
        public int Value { get; set; }
    }
}
