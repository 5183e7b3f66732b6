/*
 * Turns a boolean binding value into a WPF Visibility. It can invert the test and can choose
 * Hidden instead of Collapsed for the non-visible case.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.Common.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        private bool isInverted;
        private bool hideOnFalse;

        public bool IsInverted
        {
            get { return isInverted; }
            set { isInverted = value; }
        }

        public bool HideOnFalse
        {
            get { return hideOnFalse; }
            set { hideOnFalse = value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The XOR with IsInverted flips the test, so true with IsInverted set is not visible.
            // Non-bool input counts as false, so when inverted it gives Visible.
            return ((value as bool?) ?? false) ^ IsInverted ? Visibility.Visible : HideOnFalse ? Visibility.Hidden : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
