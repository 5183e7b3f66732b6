/*
 * Combines several bound values into one boolean that is true if any value is true; converting
 * back throws.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;

namespace NormeRex.Desktop.Tools.Converters
{
    public class AnyMultiValueConverter : IMultiValueConverter
    {
        public AnyMultiValueConverter() { }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Nulls count as false and an empty array gives false; a non-bool value throws
            // InvalidCastException.
            return values.Any(x => x != null && (bool)x);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
