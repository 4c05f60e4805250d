/*
 * Plain data for one route step: its distance, instruction, location and distance text.
 */
namespace BingleMaps.Models
{
    public class ItineraryItem
    {
        public double Distance { get; set; }
        public string Instruction { get; set; }
        public Location Location { get; set; }
        public string DistanceString { get; set; }
    }
}
