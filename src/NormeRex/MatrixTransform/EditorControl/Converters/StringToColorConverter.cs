/*
 * Converts between color strings and System.Windows.Media.Color for data binding, and writes
 * colors back as eight-digit hex.
 */
using System;
using System.Windows;
using System.Windows.Data;

using WMColor = System.Windows.Media.Color;
using WMColorConverter = System.Windows.Media.ColorConverter;

namespace NormeRex.MatrixTransform.EditorControl.Converters
{
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = WMColorConverter.ConvertFromString((string) value);
            if (result != null)
            {
                return result;
            }

            // When ConvertFromString yields null, the converter returns opaque black.
            return WMColor.FromArgb(255, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                var color = (WMColor) value;
                // Writes #AARRGGBB with alpha first. For example, opaque red (255, 255, 0, 0)
                // becomes "#FFFF0000". A null value gives an empty string.
                return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
            }
            
            return "";
        }
    }
}
