namespace BingleMaps.Models
{
	/// <summary>
	/// Means of travel used when planning a route.
	/// </summary>
	public enum TravelMode
	{
		/// <summary>
		/// Drive
		/// </summary>
		Driving,
		/// <summary>
		/// Bicycle
		/// </summary>
		Bicycling,
		/// <summary>
		/// Walk
		/// </summary>
		Walking
	}
}
