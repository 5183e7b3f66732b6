/*
 * Turns a bound bool into Visible or Collapsed for WPF bindings, and IsInverted flips the mapping;
 * non-bool and null values count as false.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace NormeRex.Desktop.Licensing.UI.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility)), MarkupExtensionReturnType(typeof(BooleanToVisibilityConverter))]
    internal class BooleanToVisibilityConverter : IValueConverter
    {
        public bool IsInverted { get; set; }

        public object Convert(object value, Type targetType, object parameter,
                               System.Globalization.CultureInfo culture)
        {
            // XOR with IsInverted: true with IsInverted false gives Visible, true with IsInverted
            // true gives Collapsed, and null with IsInverted true gives Visible.
            if ((value is bool && (bool)value) ^ IsInverted)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                   System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
