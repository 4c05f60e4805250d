/*
 * Converts between a stored distance unit key and the matching key and label pair from the
 * settings' unit table, so that a unit picker can bind to the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Globalization;
using BingleMaps.ViewModels;

namespace BingleMaps.Converters
{
    public class DistanceUnitConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the first table entry whose key equals the value. A null or unmatched value
            // falls through to the default unit pair.
            foreach (var item in SettingsViewModel.AvailableDistanceUnits.Where(item => item.Key.Equals(value)))
            {
                return item;
            }
            return SettingsViewModel.DefaultDistanceUnit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a unit pair. A null value cannot be unboxed to the struct and
            // throws.
            return ((KeyValuePair<SettingsViewModel.UnitKey, string>)value).Key;
        }

        #endregion
    }
}
