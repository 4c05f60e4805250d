using System.Collections.Generic;
using System.Linq;
using BingleMaps.Controls.Images;
using BingleMaps.Models;

namespace BingleMaps.Converters
{
    /// <summary>
    /// The map views that the map-mode picker offers, each with its image. App.xaml declares it as
    /// the "References" resource, so the picker binds to MapViews with it as the source.
    /// </summary>
    public class References
    {
        public static readonly Dictionary<MapView, ImageBase> MapViewsStatic = new Dictionary<MapView, ImageBase>
        {
            { MapView.Street, new ImageStreet() },
            { MapView.Satellite, new ImageSatellite() }
        };

        /// <summary>
        /// The street view, the first entry.
        /// </summary>
        public static readonly KeyValuePair<MapView, ImageBase> DefaultMapView = MapViewsStatic.First();

        public Dictionary<MapView, ImageBase> MapViews
        {
            get { return MapViewsStatic; }
        }
    }
}
