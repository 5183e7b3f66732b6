using System;
using System.Globalization;
using System.Windows.Data;

namespace NormeRex.Desktop.Controls.Converters
{
    /// <summary>
    /// Binds an int property to a control that holds a long (the integer text box): an empty box leaves the
    /// property as it is, a number outside the int range fails the conversion (a validation error).
    /// </summary>
    public class Int64ToInt32Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int number ? (long?)number : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? Binding.DoNothing : System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
