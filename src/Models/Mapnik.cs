/*
 * Builds tile image URIs, rotating among three host prefixes by y modulo 3 (y=7 picks "b"); zoom
 * level 0 or below yields null instead of a URI.
 */
using Microsoft.Phone.Controls.Maps;

namespace BingleMaps.Models
{
	public class Mapnik : TileSource
	{
		//// Array of tile path prefixes.
		private static readonly string[] TilePathPrefixes = { "a", "b", "c" };

		public Mapnik()
		{
			UriFormat = "http://{0}.tile.openstreetmap.org/{1}/{2}/{3}.png";
		}

		public override System.Uri GetUri( int x, int y, int zoomLevel )
		{
			if ( zoomLevel > 0 )
			{
				string key = string.Format( UriFormat, TilePathPrefixes[ y % 3 ], zoomLevel, x, y );
				return new System.Uri( key );
			}
			return null;
		}
	}
}
