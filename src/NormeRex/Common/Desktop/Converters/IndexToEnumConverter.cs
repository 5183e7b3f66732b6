/*
 * Maps between an enum of type T and its integer index for a two-way binding; each direction
 * unboxes the value and swallows failures, giving 0 forward or null back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace NormeRex.Common.Desktop.Converters
{
    public class IndexToEnumConverter<T> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Null or non-int input throws here and yields 0.
                return (int) value;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return (T) value;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
