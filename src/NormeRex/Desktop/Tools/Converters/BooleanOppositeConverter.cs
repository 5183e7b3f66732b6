/*
 * Inverts a boolean for WPF bindings in both directions, treating null as false so it becomes
 * true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace NormeRex.Desktop.Tools.Converters
{
    public class BooleanOppositeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-bool value throws InvalidCastException.
            return value == null || !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || !(bool)value;
        }
    }
}
