/*
 * Routing preference: the default route, or one avoiding tolls or highways.
 */
namespace BingleMaps.Models
{
	public enum RoutingMethod
	{
		Default,
		AvoidTolls,
		AvoidHighways,
	}
}
