/*
 * Maps a boolean to a Visibility for WPF bindings and back, with optional inversion and a
 * configurable hidden state.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.Security.Common.UI.Converters
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Collapsed frees the layout space; setting FalseValue to Hidden keeps it.
        /// </summary>
        public BooleanToVisibilityConverter()
        {
            // set defaults
            FalseValue = Visibility.Collapsed;
        }

        public bool IsInverted { get; set; }

        public Visibility FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // XOR applies the inversion, e.g. true with IsInverted set gives false, so FalseValue
            // is returned.
            return (value != null && (bool)value) ^ IsInverted ? Visibility.Visible : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Only Visible counts as true before inversion; Hidden and Collapsed both count as
            // false, and null gives false whatever IsInverted is.
            return value != null && ((Visibility)value == Visibility.Visible) ^ IsInverted;
        }
    }
}
