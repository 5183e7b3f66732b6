using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace NormeRex.UserLayoutCore.UserLayoutSelector
{
    /// <summary>
    /// This converter calculates the proper background for a user layout in the selector.
    /// </summary>
    public sealed class ItemBackgroundConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (null == values) { throw new ArgumentNullException("values"); }
            // Null entries are not rejected here; a null in either slot throws
            // NullReferenceException at the bool cast below.
            if (2 != values.Length) { throw new ArgumentException("Incorrect number of input values; must be 2.", "values"); }
            if (null == targetType) { throw new ArgumentNullException("targetType"); }
            if (!targetType.Equals(typeof(Brush))) { throw new ArgumentOutOfRangeException("Invalid target type; must be System.Windows.Media.Brush.", targetType, "targetType"); }

            // If we have valid inputs, determine the appropriate background!
            if (values.All(delegate(object input) { return DependencyProperty.UnsetValue != input; }))
            {
                // The order is fixed: slot 0 holds the highlighted flag and slot 1 holds the
                // selected flag.
                bool isSelected = (bool)values[1];
                bool isHighlighted = (bool)values[0];

                // Otherwise, determine the appropriate background!
                if (isSelected)
                {
                    return SystemColors.HighlightBrush;
                }
                else
                {
                    if (isHighlighted)
                    {
                        // If we aren't currently selected, and are just highlighted, render with a lighter-appearing highlight!
                        var converter = new LighterBrushConverter();
                        // A highlighted item gets the system highlight colour moved halfway toward
                        // white.
                        return converter.Convert(SystemColors.HighlightBrush, typeof(Brush), null, culture);
                    }
                    else
                    {
                        // This returns a Color rather than a Brush, even though the target type is
                        // required to be Brush.
                        return Colors.Transparent;
                    }
                }

            }

            // Otherwise, we don't have a brush!
            return null;
        }

        /// <summary>
        /// Not Implemented.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
