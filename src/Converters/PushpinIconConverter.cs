/*
 * Converts a stored pushpin icon string into the matching entry of
 * SettingsViewModel.AvailablePushpinIcons, and converts back.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using BingleMaps.ViewModels;
using System.Linq;
using System.Globalization;

namespace BingleMaps.Converters
{
    public class PushpinIconConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            // The first entry whose Value equals the input is returned as the whole KeyValuePair;
            // when nothing matches, DefaultPushpinIcon is returned instead.
            foreach (var item in from item in SettingsViewModel.AvailablePushpinIcons where item.Value == (string)value select item)
            {
                return item;
            }
            return SettingsViewModel.DefaultPushpinIcon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((KeyValuePair<string, string>)value).Value;
        }

        #endregion
    }
}
