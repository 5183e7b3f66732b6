using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using NormeRex.Common.Desktop.ApplicationHelpers;

namespace NormeRex.Common.Desktop.Converters
{
    /// <summary>
    /// A value converter that parses the raw overview text which may contain links and newlines
    /// into a collection of Hyperlink and LineBreak elements.
    /// </summary>
	public class OverviewToInlinesConverter : IMultiValueConverter
	{
		#region Public methods
		/// <summary>
		/// Converts a list of values to T object.
		/// </summary>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		/// <param name="values">The source data being passed to the target.</param><param name="targetType">The type of the target object in the binding being used.</param><param name="parameter">An optional parameter to be used in the converter logic.</param><param name="culture">The culture to use in the converter.</param>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
            // values[0] must be the overview text (null if not a string) and values[1] a boxed
            // double font size; any other type in slot 1 throws on unboxing.
            string desc = values[0] as string;
            double newFontSize = (double)values[1];
            // The single lazily created formatter is shared by all calls on this converter
            // instance, so the font size is set on it just before building the inlines.
            overviewFormatter.Value.FontSize = newFontSize;
			return overviewFormatter.Value.CreateInlines(desc);
		}

		/// <summary>
		/// not used.
		/// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion Public methods
        #region Locals
        private readonly Lazy<OverviewFormatter> overviewFormatter = new Lazy<OverviewFormatter>();
        #endregion
    }
}
