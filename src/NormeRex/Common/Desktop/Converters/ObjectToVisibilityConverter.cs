/*
 * Exposes two settable flags, IsInverted and UseHidden, backed by plain fields with no change
 * notification; ConvertBack refuses any reverse conversion by throwing NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.Common.Desktop.Converters
{
    public partial class ObjectToVisibilityConverter : IValueConverter
    {
        private bool isInverted;
        private bool isHidden;

        public bool IsInverted
        {
            get { return isInverted; }
            set { isInverted = value; }
        }

        public bool UseHidden
        {
            get { return isHidden; }
            set { isHidden = value; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
