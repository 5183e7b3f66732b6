/*
 * Picks one of two settable objects for a one-way WPF binding: a boxed true yields TrueValue,
 * while false, null or any value that is not a bool yields FalseValue.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace NormeRex.Desktop.Licensing.UI.Converters
{
    [ValueConversion(typeof(bool), typeof(Object)), MarkupExtensionReturnType(typeof(BooleanToVisibilityConverter))]
    internal class BooleanToObjectConverter : IValueConverter
    {
        public Object FalseValue { get; set; }

        public Object TrueValue { get; set; }

        public Object Convert(Object value, Type targetType, Object parameter,
                               System.Globalization.CultureInfo culture)
        {
            // The type test runs before the cast, so a null source or the string "true" falls
            // through to FalseValue instead of throwing.
            if (value is bool && (bool)value)
            {
                return TrueValue;
            }
            else
            {
                return FalseValue;
            }
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter,
                                   System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
