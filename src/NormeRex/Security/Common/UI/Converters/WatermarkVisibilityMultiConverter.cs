/*
 * Decides whether a watermark shows, from two bound values: the displayed text and a focus flag.
 * The watermark is visible only while the control is unfocused and its text is empty. Malformed
 * input hides it, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.Security.Common.UI.Converters
{
    public class WatermarkVisibilityMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string displayText;
            bool isFocused;
            // The bindings must be exactly [string, bool] in that order; a null or non-string
            // text, or a missing flag, collapses the watermark.
            if (values == null || values.Length != 2 || (displayText = (values[0] as string)) == null || (!(values[1] is bool)) )
            {
                return Visibility.Collapsed;
            }

            isFocused = (bool)values[1];

            // For example, text "" with focus false gives Visible, while text "abc" or focus true
            // gives Collapsed.
            var isWatermarkVisible = !isFocused && string.IsNullOrEmpty(displayText);

            return isWatermarkVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
