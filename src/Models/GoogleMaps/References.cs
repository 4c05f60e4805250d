/*
 * Maps the travel mode and routing method enums to lowercase strings. RoutingMethod.Default maps
 * to null rather than to a string, so callers must allow for a missing value.
 */
using System.Collections.Generic;

namespace BingleMaps.Models.GoogleMaps
{
    public class References
    {
        public static Dictionary<TravelMode, string> TravelModes = new Dictionary<TravelMode, string>
        {
            {TravelMode.Driving, "driving"},
            {TravelMode.Walking, "walking"},
            {TravelMode.Bicycling, "bicycling"}
        };

        public static Dictionary<RoutingMethod, string> RoutingMethods = new Dictionary<RoutingMethod, string>
        {
            {RoutingMethod.Default, null},
            {RoutingMethod.AvoidTolls, "tolls"},
            {RoutingMethod.AvoidHighways, "highways"}
        };
    }
}
