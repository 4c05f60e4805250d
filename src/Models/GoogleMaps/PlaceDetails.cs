/*
 * Extends Place with a phone number, a formatted address and address components, each read from
 * snake_case JSON keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
    public class PlaceDetails : Place
    {
        [JsonProperty("formatted_phone_number")]
        public string FormattedPhoneNumber { get; set; }

        [JsonProperty("formatted_address")]
        public string FormattedAddress { get; set; }

        /// <summary>
        /// Newtonsoft.Json leaves this null when the JSON has no such key.
        /// </summary>
        [JsonProperty("address_components")]
        public IEnumerable<AddressComponent> AddressComponents { get; set; }
    }
}
