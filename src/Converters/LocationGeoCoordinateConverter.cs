/*
 * Binding converter that turns a Location into a GeoCoordinate and back using explicit conversion
 * casts. A bound value of any other type throws InvalidCastException.
 */
using System;
using System.Device.Location;
using System.Globalization;
using System.Windows.Data;
using BingleMaps.Models;

namespace BingleMaps.Converters
{
    public class LocationGeoCoordinateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (GeoCoordinate)(Location)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Location)(GeoCoordinate)value;
        }
    }
}
