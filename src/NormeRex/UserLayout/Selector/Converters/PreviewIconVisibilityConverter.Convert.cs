using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace NormeRex.UserLayout.Selector.Converters
{
    /// <summary>
    /// The converter's Convert: Visible when the
    /// preview images hold at least one image, otherwise Hidden.
    /// </summary>
    public sealed partial class PreviewIconVisibilityConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IEnumerable images && images.Cast<object>().Any() ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
