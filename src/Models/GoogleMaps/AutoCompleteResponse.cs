/*
 * Holds an autocomplete JSON reply and maps its predictions array onto Suggestions.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
    public class AutoCompleteResponse
    {
        [JsonProperty("predictions")]
        public IEnumerable<Suggestion> Suggestions { get; set; }
    }
}
