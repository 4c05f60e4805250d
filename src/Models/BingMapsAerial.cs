namespace BingleMaps.Models
{
	/// <summary>
	/// Tile source for the Bing Maps aerial tiles.
	/// </summary>
	public class BingMapsAerial : BaseBingMapsSource
	{
		public BingMapsAerial()
		{
			UriFormat = "http://ecn.t{0}.tiles.virtualearth.net/tiles/a{1}.jpeg?g=1";
		}
	}
}
