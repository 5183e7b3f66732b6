/*
 * A WPF value converter that replaces a null source value with the string in DefaultValue and
 * passes any other value through unchanged. Converting back is not supported and throws
 * NotSupportedException.
 */
#region Using Directives

using System;

#endregion

namespace Generated
{
    internal class NullToDefaultConverter : System.Windows.Data.IValueConverter
    {
        #region Constructors and Destructors

        public NullToDefaultConverter()
        {
        }

        #endregion

        #region Contract Methods

        public object? Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            if (value == null)
            {
                return DefaultValue;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returned as-is for null input; the macro grid's grouping sets it to the default group
        /// name.
        /// </summary>
        public string DefaultValue { get; set; }

        #endregion
    }
}
