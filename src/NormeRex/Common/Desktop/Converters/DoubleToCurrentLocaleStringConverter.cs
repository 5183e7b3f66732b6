/*
 * Converts bound values to and from text for WPF bindings through ExpressionHelper, going from
 * invariant to current-culture form for display and back again on edit.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace NormeRex.Common.Desktop.Converters
{
    public class DoubleToCurrentLocaleStringConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value becomes an empty string before translation, and the culture argument
            // that WPF passes in is not used.
            return NormeRex.Data.ExpressionHelper.TranslateFromInvariantToCurrent(value != null ? value.ToString() : "");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return NormeRex.Data.ExpressionHelper.TranslateFromCurrentToInvariant(value != null ? value.ToString() : "");
        }

        #endregion
    }
}
