using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using NormeRex.UserLayout.Selector;

namespace NormeRex.UserLayoutCore.UserLayoutSelector
{
    /// <summary>
    /// This converter calculates the appropriate height for user layout items in the UserLayoutSelector.
    /// </summary>
    public sealed class ItemHeightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == values) { throw new ArgumentNullException("values"); }
            if (3 != values.Length) { throw new ArgumentException("Input values array not of expected count; must be 3.", "values"); }
            if (values.Any(delegate(object input) { return null == input; })) { throw new ArgumentException("Input values array contains null values.", "values"); }
            if (null == targetType) { throw new ArgumentNullException("targetType"); }
            if (!targetType.Equals(typeof(double))) { throw new ArgumentOutOfRangeException("Invalid target return type; must be double.", targetType, "targetType"); }

            double ret = 0;

            // If we have valid inputs, do our conversion!
            if (!values.Any(delegate(object input) { return DependencyProperty.UnsetValue == input; }))
            {
                // Height and count are parsed from text; a count such as "3.0" fails int.Parse and
                // throws.
                double availableHeight = double.Parse(values[0].ToString());
                int numItems = int.Parse(values[1].ToString());
                var sizingMethod = (ItemSizingMethod)values[2];

                // If we have valid data, calculate the height!
                if (numItems > 0 && availableHeight > 0 && sizingMethod == ItemSizingMethod.UniformToWidth)
                {
                    // Each item gets two thirds of an equal share of the height. For example, 300
                    // available over 4 items gives 2/3 * 75 = 50.
                    ret = 2.0 / 3.0 * availableHeight / numItems;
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
