using System;
using System.Windows.Data;
using System.Globalization;
using BingleMaps.Models;

namespace BingleMaps.Converters
{
    /// <summary>
    /// The opacity twin of <see cref="SpecialUserPinToBoolConverter"/>: while a pin is being edited,
    /// the other pins fade.
    /// </summary>
    public class SpecialUserPinToOpacityConverter : IValueConverter
    {
        private const double FadedOpacity = 0.5;

        /// <summary>
        /// A null value gives full opacity; otherwise only the pin sharing its Key stays opaque, so
        /// parameter must be a UserPin.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || ((UserPin)value).Key == ((UserPin)parameter).Key ? 1d : FadedOpacity;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
