using System;
using System.Globalization;
using System.Windows;

namespace NormeRex.Common.Desktop.Converters
{
    public partial class ObjectToVisibilityConverter
    {
        /// <summary>
        /// The forward conversion: an object is visible when it is not null (inverted by IsInverted);
        /// not visible is Hidden when UseHidden is set, else Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visible = value != null;
            if (isInverted)
                visible = !visible;

            if (visible)
                return Visibility.Visible;
            return isHidden ? Visibility.Hidden : Visibility.Collapsed;
        }
    }
}
