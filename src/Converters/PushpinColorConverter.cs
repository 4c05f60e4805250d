/*
 * Converts between a stored pushpin color value and its entry in the settings' available colors:
 * Convert returns the first entry whose Value equals the string, otherwise the default, and
 * ConvertBack returns the entry's Value.
 */
using System.Windows.Data;
using System.Globalization;
using System.Linq;
using BingleMaps.ViewModels;

namespace BingleMaps.Converters
{
	public class PushpinColorConverter : IValueConverter
	{
		public object Convert( object value, System.Type targetType, object parameter, CultureInfo culture )
		{
			foreach ( var match in SettingsViewModel.AvailablePushpinColors.Where( item => item.Value == (string) value ) )
				return match;

			return SettingsViewModel.DefaultPushpinColor;
		}

		public object ConvertBack( object value, System.Type targetType, object parameter, CultureInfo culture )
		{
			return ( (System.Collections.Generic.KeyValuePair<string,string>) value ).Value;
		}
	}
}
