using System.Collections.Generic;
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
	/// <summary>
	/// Represents the HTTP response for the directions service, whose list is named "routes".
	/// </summary>
	public class RoutesResponse : ResponseBase<Route>
	{
		[JsonProperty( "routes" )]
		public IEnumerable<Route> Results { get; set; }
	}
}
