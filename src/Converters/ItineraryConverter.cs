using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using BingleMaps.Models;

namespace BingleMaps.Converters
{
    /// <summary>
    /// Numbers the itinerary's steps from 1, as the key and value pairs that the itinerary list
    /// shows; a null itinerary gives null.
    /// </summary>
    public class ItineraryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var itinerary = value as IEnumerable<ItineraryItem>;
            if (itinerary == null)
                return null;

            return itinerary.Select((item, i) => new KeyValuePair<ushort, ItineraryItem>((ushort)(i + 1), item)).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
