using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
    /// <summary>
    /// One instruction of a leg; HtmlInstructions holds HTML tags that the itinerary strips.
    /// </summary>
    public class Step
    {
        [JsonProperty("distance")]
        public Distance Distance { get; set; }

        [JsonProperty("html_instructions")]
        public string HtmlInstructions { get; set; }

        [JsonProperty("start_location")]
        public Location StartLocation { get; set; }

        [JsonProperty("end_location")]
        public Location EndLocation { get; set; }

        [JsonProperty("polyline")]
        public Polyline Polyline { get; set; }
    }
}
