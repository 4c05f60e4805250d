/*
 * Copies the bound sequence of locations, in order, into a new LocationCollection on every call,
 * so the map gets its own collection. Binding is one-way, because ConvertBack throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Microsoft.Phone.Controls.Maps;
using BingleMaps.Models;

namespace BingleMaps.Converters
{
    /// <summary>
    /// Turns the route's locations into the map's LocationCollection; a null route gives null.
    /// </summary>
    public class LocationCollectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a sequence of Location fails this cast and gives null, not
            // just a null route.
            var locations = value as IEnumerable<Location>;
            if (locations == null)
                return null;

            var collection = new LocationCollection();
            foreach (var location in locations)
                collection.Add(location);
            return collection;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
