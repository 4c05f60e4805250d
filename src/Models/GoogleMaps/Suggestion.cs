using System.Collections.Generic;
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
	/// <summary>
	/// Represents a suggested location.
	/// </summary>
	public class Suggestion
	{
		/// <summary>
		/// Gets or sets the full textual description that can be used to represent the name of the place.
		/// </summary>
		[JsonProperty( "description" )]
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the reference.
		/// </summary>
		[JsonProperty( "reference" )]
		public string Reference { get; set; }

		/// <summary>
		/// Gets or sets the place's type or null if unknown.
		/// </summary>
		[JsonProperty( "types" )]
		public IEnumerable<PlaceType> Types { get; set; }
	}
}
