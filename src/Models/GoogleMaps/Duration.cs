/*
 * Maps a duration object's "text" and "value" JSON fields through Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
    public struct Duration
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("value")]
        public int Value { get; set; }    // in seconds
    }
}
