/*
 * Tells a WPF binding whether the bound value is present: any non-null object converts to true and
 * null converts to false.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace NormeRex.Desktop.Licensing.UI.Converters
{
    [ValueConversion(typeof(Object), typeof(bool)), MarkupExtensionReturnType(typeof(BooleanToVisibilityConverter))]
    internal class ObjectToBooleanConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter,
                               System.Globalization.CultureInfo culture)
        {
            // Only null counts as false, so an empty string or a boxed false still yields true.
            return value != null;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter,
                                   System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
