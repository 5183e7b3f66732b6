/*
 * Turns two bool bindings into a grid column width: the column collapses to zero when the second
 * is false, takes the remaining space when the first is true, and otherwise sizes to its content.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.Desktop.QualityControl.Converters
{
    public class ObservationDataColumnBoolToWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other input shape, such as an unset binding, falls back to Auto.
            if (values.Length != 2 || !(values[0] is bool) || !(values[1] is bool))
            {
                return GridLength.Auto;
            }

            bool width = (bool) values[0];
            bool visible = (bool) values[1];

            if (!visible)
            {
                return new GridLength(0);
            }

            return width ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
