using System;
using System.Globalization;
using Newtonsoft.Json;
using Serialization;


namespace BingleMaps.Models
{
	/// <summary>
	/// Represents the latitude and longitude of a geographic point.
	/// </summary>
	public class Location
	{
		#region Fields
		/// <summary>
		/// The delimiter between the latitude and longitude.
		/// </summary>
		[DoNotSerialize]
		private const string Delimiter = ",";
		#endregion Fields

		#region Public Properties
		/// <summary>
		/// Gets or sets the latitude.
		/// </summary>
		[JsonProperty( "lat" )]
		public double Latitude { get; set; }

		/// <summary>
		/// Gets or sets the longitude.
		/// </summary>
		[JsonProperty( "lng" )]
		public double Longitude { get; set; }
		#endregion Public Properties

		#region Public Methods
		/// <summary>
		/// Returns the latitude and longitude, separated by a comma, in invariant culture.
		/// </summary>
		/// <returns>A <see cref="T:System.String"/> containing the latitude and longitude.</returns>
		public override string ToString()
		{
			// Invariant culture keeps the decimal point as a dot, so "52.5,13.4" never becomes
			// "52,5,13,4".
			return this.Latitude.ToString( CultureInfo.InvariantCulture.NumberFormat ) + Delimiter + this.Longitude.ToString( CultureInfo.InvariantCulture.NumberFormat );
		}
		#endregion Public Methods

		#region Operators
		/// <summary>
		/// Performs an implicit conversion from <see cref="Location"/> to <see cref="GeoCoordinate"/>.
		/// </summary>
		/// <param name="location">The location.</param>
		/// <returns>
		/// The result of the conversion.
		/// </returns>
		public static implicit operator System.Device.Location.GeoCoordinate( Location location )
		{
			// A null location converts to a null coordinate instead of throwing.
			if ( location == null )
				return null;

			// Only latitude and longitude are carried over; any other coordinate data starts at
			// its default.
			return new System.Device.Location.GeoCoordinate( location.Latitude, location.Longitude );
		}

		/// <summary>
		/// Performs an implicit conversion from <see cref="GeoCoordinate"/> to <see cref="Location"/>.
		/// </summary>
		/// <param name="coordinate">The coordinate.</param>
		/// <returns>
		/// The result of the conversion.
		/// </returns>
		public static implicit operator Location( System.Device.Location.GeoCoordinate coordinate )
		{
			// A null coordinate converts to a null location instead of throwing.
			if ( coordinate == null )
				return null;

			return new Location { Latitude = coordinate.Latitude, Longitude = coordinate.Longitude };
		}
		#endregion Operators
	}
}
