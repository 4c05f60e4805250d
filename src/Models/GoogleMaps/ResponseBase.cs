using System.Collections.Generic;
using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
	/// <summary>
	/// Represents the base HTTP response for the Google services.
	/// </summary>
	/// <typeparam name="T">The object type of the result.</typeparam>
	public abstract class ResponseBase<T>
	{
		/// <summary>
		/// Gets or sets the Google attributation indicator.
		/// </summary>
		[JsonProperty( "html_attributions" )]
		public IEnumerable<string> HtmlAttributions { get; set; }

		/// <summary>
		/// Gets or sets the status.
		/// </summary>
		[JsonProperty( "status" )]
		public StatusCodes Status { get; set; }
	}
}
