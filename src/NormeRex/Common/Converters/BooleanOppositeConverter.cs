/*
 * Inverts a boolean for data bindings in both directions: Convert and ConvertBack both return true
 * for null and otherwise the negation, so any non-null, non-boolean value throws
 * InvalidCastException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace NormeRex.Common.Converters
{
    /// <summary>
    /// Boolean value inverter
    /// </summary>
    public class BooleanOppositeConverter : IValueConverter
    {

        public BooleanOppositeConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is null || !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is null || !(bool)value;
        }
    }
}
