using Microsoft.Phone.Controls.Maps;
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
	/// <summary>
	/// Contains a polyline and some additional properties.
	/// </summary>
	public class Polyline
	{
		/// <summary>
		/// Gets or sets an encoded polyline that represents the route between the two locations.
		/// </summary>
		/// <value>
		/// The polyline points.
		/// </value>
		[JsonProperty( "points" )]
		public string Points { get; set; }

		/// <summary>
		/// Gets or sets a string representing the array of route levels for the indexed points in the Points field.
		/// </summary>
		/// <value>
		/// The polyline levels.
		/// </value>
		[JsonProperty( "levels" )]
		public string Levels { get; set; }
	}
}
