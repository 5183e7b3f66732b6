/*
 * Finds the first ScrollViewer in a bound element's visual tree and returns its computed vertical
 * scroll bar visibility; conversion runs only from source to target.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using NormeRex.Desktop.Tools;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Converts a <see cref="Binding"/> value to the <see cref="ScrollBarVisibility"/>.
    /// </summary>
    public class TextBoxToScrollBarVisibilityConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-FrameworkElement value, or one with no ScrollViewer found, gives null here.
            var v = (value as System.Windows.FrameworkElement)?
                .FindVisualTreeElements<System.Windows.Controls.ScrollViewer>()
                .FirstOrDefault();

            // Null falls back to Collapsed, so the binding always gets a Visibility.
            return v?.ComputedVerticalScrollBarVisibility ?? System.Windows.Visibility.Collapsed;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
