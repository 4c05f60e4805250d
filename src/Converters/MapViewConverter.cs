/*
 * Binding converter between a MapView value and its KeyValuePair entry in
 * References.MapViewsStatic, where each view is paired with an image.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using BingleMaps.Models;

namespace BingleMaps.Converters
{
    public class MapViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Input that is not a MapView, including null, yields References.DefaultMapView.
            if (!(value is MapView))
                return References.DefaultMapView;

            // First throws InvalidOperationException if no entry has this key.
            return References.MapViewsStatic.First(m =>
                                                   m.Key == (MapView) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than such a pair converts back to Street.
            if (!(value is KeyValuePair<MapView, Controls.Images.ImageBase>))
                return MapView.Street;

            return ((KeyValuePair<MapView, Controls.Images.ImageBase>) value).Key;
        }
    }
}
