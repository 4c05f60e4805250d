using Microsoft.Phone.Controls.Maps;
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
    /// <summary>
    /// A rectangle given by its north-east and south-west corners.
    /// </summary>
    public class ViewPort
    {
        [JsonProperty("northeast")]
        public Location NorthEast { get; set; }

        [JsonProperty("southwest")]
        public Location SouthWest { get; set; }

        /// <summary>
        /// The bounds parameter form: south-west then north-east, e.g. "-34,151|-33,152".
        /// </summary>
        public override string ToString()
        {
            return SouthWest + "|" + NorthEast;
        }

        public static implicit operator LocationRect(ViewPort viewPort)
        {
            // A null viewport converts to a null rectangle instead of throwing.
            if (viewPort == null)
                return null;

            return new LocationRect(viewPort.NorthEast.Latitude, viewPort.SouthWest.Longitude, viewPort.SouthWest.Latitude, viewPort.NorthEast.Longitude);
        }
    }
}
