/*
 * Shows or hides an element depending on whether the bound value's text equals the converter
 * parameter's text, and the result can be flipped with IsInverted. It only converts one way, so it
 * suits one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.Desktop.Controls.Converters
{
    /// <summary>
    /// Evaluates a type name and converts it to a <see cref="Visibility"/> value,
    /// which can be inverted.
    /// </summary>
    internal class TypeNameToVisibilityConverter : IValueConverter
    {
        public TypeNameToVisibilityConverter()
        {
        }

        public bool IsInverted
        {
            get; set;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives a null string, which never equals the parameter text, not even
            // the empty string used for a null parameter, so a null value never matches.
            bool match = (value != null ? value.ToString() : null) == (parameter != null ? parameter.ToString() : string.Empty);
            // The XOR flips the outcome when inverted: a match with IsInverted false is Visible,
            // and a match with IsInverted true is Collapsed.
            return (match ^ this.IsInverted) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
