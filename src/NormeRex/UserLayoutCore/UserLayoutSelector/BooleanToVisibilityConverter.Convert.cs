using System;
using System.Globalization;
using System.Windows;

namespace NormeRex.UserLayoutCore.UserLayoutSelector
{
    /// <summary>
    /// The converter's conversions: true is Visible, false
    /// (or no boolean) Collapsed, and back.
    /// </summary>
    public sealed partial class BooleanToVisibilityConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool visible && visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
