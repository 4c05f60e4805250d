using Newtonsoft.Json;

namespace BingleMaps.Models.GoogleMaps
{
	/// <summary>
	/// Represents the HTTP response for the Google services.
	/// </summary>
	/// <typeparam name="T">The object type of the result.</typeparam>
	public class Response<T> : ResponseBase<T>
	{
		/// <summary>
		/// Holds a single result object, read from the "result" field.
		/// </summary>
		[JsonProperty( "result" )]
		public T Result { get; set; }
	}
}
