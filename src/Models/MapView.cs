/*
 * Chooses between the street map and the satellite view.
 */
namespace BingleMaps.Models
{
    public enum MapView
    {
        Street,
        Satellite
    }
}
