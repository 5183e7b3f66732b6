using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.UserLayoutCore.UserLayoutSelector
{
    /// <summary>
    /// This converter calculates the opening location for the user layout preview
    /// popup, so that it is centered in the UserLayoutSelector's items list.
    /// </summary>
    public sealed class PopupMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == values) { throw new ArgumentNullException("values"); }
            if (3 != values.Length) { throw new ArgumentException("Input values array not of expected count; must be 3.", "values"); }
            if (values.Any(delegate(object input) { return null == input; })) { throw new ArgumentException("Input values array contains null values.", "values"); }
            if (null == targetType) { throw new ArgumentNullException("targetType"); }
            // Unlike the image converter, this exception passes the message as the parameter name
            // and the parameter name as the message.
            if (!targetType.Equals(typeof(Thickness))) { throw new ArgumentOutOfRangeException("Invalid target return type; must be Thickness.", targetType, "targetType"); }

            double horizontalMargin = 0;

            // If we have valid inputs, calculate the horizontal positioning!
            if (values.All(delegate(object input) { return DependencyProperty.UnsetValue != input; }))
            {
                // Get the inputs!
                double imageWidth = (double)values[0];              // Size of the preview image.
                double availableWidth = (double)values[1];          // Available size for displaying the preview image.
                double selectorBorderThickness = (double)values[2]; // Border for drawing the selector.

                // Calculate the proper horizontal positioning for the popup!
                horizontalMargin = availableWidth / 2 - imageWidth / 2 - selectorBorderThickness;
            }

            // Until every input is set, both side margins are zero.
            return new Thickness(horizontalMargin, 0, horizontalMargin, 0);
        }

        /// <summary>
        /// Not Implemented.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
