using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace NormeRex.Desktop.Analysis.Converters
{
    /// <summary>
    ///     Converts a collection of bools in to True if any of them are true.
    /// </summary>
    /// <remarks>
    ///     Useful for determining if any one item out of many items is enabled in a set of form fields.
    /// </remarks>
    public class AnyMultiValueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        ///     Converts a collection of bools in to True if any of them are true.
        /// </summary>
        /// <param name="values">
        ///     A collection of bool elements.
        /// </param>
        /// <param name="targetType">
        ///     Not used.
        /// </param>
        /// <param name="parameter">
        ///     Not used.
        /// </param>
        /// <param name="culture">
        ///     Not used.
        /// </param>
        /// <returns>
        ///     true if any element of source is true. 
        ///     false if the source sequence is empty. Or if all elements are false.
        /// </returns>
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // Null entries are skipped and count as false, so an unset source among several does
            // not stop the result from being true. An empty array gives false. Any non-null entry
            // that is not a Boolean throws on the cast; WPF placeholders such as
            // DependencyProperty.UnsetValue during binding setup are not Boolean and would throw.
            return values.Any(o => o != null && (Boolean) o);
        }

        /// <summary>
        /// Not used.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            // Only one-way multi-bindings are supported; a TwoWay binding would throw here.
            throw new NotImplementedException();
        }

        #endregion
    }
}
