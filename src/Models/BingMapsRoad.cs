namespace BingleMaps.Models
{
	/// <summary>
	/// Tile source for the Bing Maps road tiles.
	/// </summary>
	public class BingMapsRoad : BaseBingMapsSource
	{
		public BingMapsRoad()
		{
			UriFormat = "http://ecn.t{0}.tiles.virtualearth.net/tiles/r{1}.png?g=1";
		}
	}
}
