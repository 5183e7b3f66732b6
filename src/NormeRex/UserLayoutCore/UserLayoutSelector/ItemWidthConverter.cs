using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.UserLayoutCore.UserLayoutSelector
{
    /// <summary>
    /// This converter calculates the appropriate width for user layout items in the UserLayoutSelector.
    /// </summary>
    public sealed class ItemWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == values) { throw new ArgumentNullException("values"); }
            if (2 != values.Length) { throw new ArgumentException("Input values array not of expected count; must be 2.", "values"); }
            if (values.Any(delegate(object input) { return null == input; })) { throw new ArgumentException("Input values array contains null values.", "values"); }
            if (null == targetType) { throw new ArgumentNullException("targetType"); }
            if (!targetType.Equals(typeof(double))) { throw new ArgumentOutOfRangeException("Invalid target return type; must be double.", targetType, "targetType"); }

            double ret = 0;

            // If we have valid inputs, do our conversion!
            if (!values.Any(delegate(object input) { return DependencyProperty.UnsetValue == input; }))
            {
                // Both inputs are parsed from text, so a count given as a double string such as
                // "3.0" throws FormatException.
                double availableWidth = double.Parse(values[0].ToString());
                int numItems = int.Parse(values[1].ToString());

                // If we have valid data, calculate the ratio!
                if (numItems > 0 && availableWidth > 0)
                {
                    // This splits the width evenly: 600 over 4 items gives 150. A zero count or
                    // non-positive width returns 0 rather than dividing by zero.
                    ret = availableWidth / numItems;
                }
            }

            return ret;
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
