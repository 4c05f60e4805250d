namespace BingleMaps.Models.GoogleMaps
{
    /// <summary>
    /// One part of a place's address; the app reads the formatted address instead.
    /// </summary>
    public class AddressComponent
    {
    }
}
