using System;
using System.Globalization;
using System.Windows.Data;

namespace NormeRex.Desktop.Analysis.Converters
{
    /// <summary>
    ///     A Boolean to value converter that provides one configured value for true
    ///     inputs and another for false inputs.
    /// </summary>
    public class BooleanToValuesConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        ///     The value to provide on conversion of a false input.
        /// </summary>
        public object FalseValue { get; set; }

        /// <summary>
        ///     The value to provide on conversion of a true input.
        /// </summary>
        public object TrueValue { get; set; }

        /// <summary>
        ///     Converts value to one of 2 possible outputs ([FalseValue] or [TrueValue]).
        /// </summary>
        /// <param name="value">
        ///     Boolean input.
        /// </param>
        /// <param name="targetType">
        ///     Unused.
        /// </param>
        /// <param name="parameter">
        ///     Unused.
        /// </param>
        /// <param name="culture">
        ///     Unused.
        /// </param>
        /// <returns>
        ///     True value for true inputs, false value for false inputs.
        /// </returns>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // A null input counts as false and yields FalseValue rather than throwing, which
            // covers bindings whose source is not yet set. Any other non-Boolean input fails the
            // cast with an InvalidCastException. Both configured values default to null when not
            // set in markup, so an unconfigured converter returns null for either input.
            return ((value != null) && ((Boolean) value)) ? TrueValue : FalseValue;
        }

        /// <summary>
        ///     Unused.
        /// </summary>
        /// <param name="value">
        ///     The value.
        /// </param>
        /// <param name="targetType">
        ///     The target type.
        /// </param>
        /// <param name="parameter">
        ///     The parameter.
        /// </param>
        /// <param name="culture">
        ///     The culture.
        /// </param>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The converter maps two values one way only, so it must be bound OneWay; a TwoWay
            // binding would throw here when the target changes.
            throw new NotImplementedException();
        }

        #endregion
    }
}
