using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.Desktop.Analysis.Converters
{
    /// <summary>
    ///     Converts System.Boolean values to System.Windows.Visibility values.
    /// </summary>
    public class BooleanToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        ///     Gets or sets a value indicating whether the output should be inverted.
        /// </summary>
        public bool IsInverted { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the visibility should be set to
        ///     hidden instead of collapsed when the input is false.
        /// </summary>
        public bool HideOnFalse { get; set; }

        #endregion

        /// <summary>
        ///     Converts a boolean input into a visibility main result.
        /// </summary>
        /// <param name="value">
        ///     value as bool.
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
        ///     Returns a visibility reflecting the input after applying any 
        ///     inversions required.
        /// </returns>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The null-safe input is XORed with IsInverted, so with inversion a true input hides
            // and a null or false input shows. For example, null with IsInverted set gives
            // Visible. HideOnFalse only chooses between Hidden, which keeps layout space, and
            // Collapsed, which does not, whenever the combined result is false; it does not affect
            // the Visible case.
            return ((((value != null) && ((Boolean) value)) ^ IsInverted)
                        ? Visibility.Visible
                        : HideOnFalse
                              ? Visibility.Hidden
                              : Visibility.Collapsed);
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
            // Visibility cannot be mapped back, so bindings using this converter must be OneWay.
            throw new NotImplementedException();
        }
    }
}
