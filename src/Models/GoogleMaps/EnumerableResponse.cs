using System.Collections.Generic;
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
	/// <summary>
	/// Represents the HTTP response for the Google services that answer with a list.
	/// </summary>
	/// <typeparam name="T">The object type of the results.</typeparam>
	public class EnumerableResponse<T> : ResponseBase<T>
	{
		[JsonProperty( "results" )]
		public IEnumerable<T> Results { get; set; }
	}
}
