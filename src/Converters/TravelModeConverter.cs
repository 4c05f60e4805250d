using System;
using System.Globalization;
using System.Windows.Data;
using BingleMaps.Models;

namespace BingleMaps.Converters
{
    /// <summary>
    /// Between a TravelMode and the picker's item of the same name, e.g. "Walking".
    /// </summary>
    public class TravelModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Enum.Parse(typeof(TravelMode), (string)value, false);
        }
    }
}
