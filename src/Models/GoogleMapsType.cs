namespace BingleMaps.Models
{
    /// <summary>
    /// Each value is the character code of the letter in its comment, for example 109 is 'm'.
    /// </summary>
    public enum GoogleMapsType
    {
        Street = 109,  // => m
        Hybrid = 121,  // => y
        Satellite = 115,   // => s
        Physical = 116,    // => t
        PhysicalHybrid = 112,  // => p
        StreetOverlay = 104,   // => h
        WaterOverlay = 114,    // => r
    }
}
