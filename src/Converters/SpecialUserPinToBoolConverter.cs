/*
 * One-way converter that yields true when no pin is bound, or when the bound pin has the same key
 * as the pin passed as the binding parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Globalization;
using BingleMaps.ViewModels;
using BingleMaps.Models;

namespace BingleMaps.Converters
{
    public class SpecialUserPinToBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both value and parameter are cast to UserPin. A null parameter with a non-null value
            // throws rather than returning false.
            return value == null || ((UserPin)value).Key == ((UserPin)parameter).Key;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
