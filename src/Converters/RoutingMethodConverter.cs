using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using BingleMaps.Models;

namespace BingleMaps.Converters
{
    /// <summary>
    /// Between a RoutingMethod and the picker's item, its name with spaces between the words:
    /// AvoidTolls is "Avoid Tolls".
    /// </summary>
    public class RoutingMethodConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Regex.Replace(value.ToString(), "(\\B[A-Z])", " $1");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Enum.Parse(typeof(RoutingMethod), ((string)value).Replace(" ", string.Empty), false);
        }
    }
}
