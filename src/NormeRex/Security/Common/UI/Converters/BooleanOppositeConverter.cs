/*
 * Negates a boolean for WPF bindings in both directions, so one flag can drive the opposite state
 * of another property.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.Security.Common.UI.Converters
{
    public class BooleanOppositeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Null is treated as false, so null and false both give true, and true gives false.
            return value == null || ((bool)value) == false;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return value == null || ((bool)value) == false;
        }
        #endregion
    }
}
