/*
 * Builds tile URIs from a pattern holding the map type as a character, spreading requests over
 * four servers by tile parity, e.g. x=3, y=2 gives server 1.
 */
using Microsoft.Phone.Controls.Maps;

namespace BingleMaps.Models
{
	public class GoogleMapSource : TileSource
	{
		public GoogleMapsType MapType { get; set; }

		public GoogleMapSource()
		{
			UriFormat = "http://mt{0}.google.com/vt/lyrs={1}&z={2}&x={3}&y={4}";
		}

		public override System.Uri GetUri( int x, int y, int zoomLevel )
		{
			return new System.Uri( string.Format( UriFormat,
				x % 2 + ( 2 * ( y % 2 ) ),
				(char) this.MapType, zoomLevel, x, y ) );
		}
	}
}
