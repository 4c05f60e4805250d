using System;
using BingleMaps.ViewModels;

namespace BingleMaps.Example
{
    /// <summary>
    /// Wakes the app's state as App does on launching, prints it, and puts it to sleep as App does
    /// on closing, so a second run shows what the first one saved.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var main = ViewModelLocator.MainStatic;
            main.Wake(oldVersion => Console.WriteLine("Saved state of version {0} was cleared.", oldVersion));

            Console.WriteLine("Saved pins: {0}", main.UserPinLog.Pins.Count);
            foreach (var pin in main.UserPinLog.Pins)
                Console.WriteLine("  {0}: {1}", pin.Title, pin.Display);
            Console.WriteLine("Map centre: {0}", main.MapCenter == null ? "none yet" : main.MapCenter.Latitude + "," + main.MapCenter.Longitude);
            Console.WriteLine("Zoom: {0}", main.ZoomLevel);
            Console.WriteLine("Search text: {0}", main.SearchQuery.Input ?? "none");

            main.Sleep();
            Console.WriteLine("Saved.");
        }
    }
}
