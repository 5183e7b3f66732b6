using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using NormeRex.Common.Desktop.Controls;

namespace NormeRex.Common.Desktop.Converters
{
    public class OverviewToInlinesWithPlayConverter: IMultiValueConverter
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
            // A new inner converter, and so a new formatter, is created on every call; values[0]
            // and values[1] carry the same meaning as there.
            var cresult = new OverviewToInlinesConverter().Convert(values, targetType, parameter, culture);
            var inlines = (IEnumerable<Inline>) cresult;

            // now see if we have a video link as a third parameter
            var video = values[2] as string;
            // No third value, or an empty one, means no video, and the plain inlines are returned
            // unchanged.
            if (string.IsNullOrEmpty(video))
            {
                return inlines;
            }

            // The button height matches the font size so it lines up with the text, e.g. a 14 font
            // size gives a 14-unit-high button.
            var iFontSize = (double)values[1];
            var playButton = new PlayVideoButton() { WebLink = video, Height = iFontSize };

            // add play video button
            var iresult = inlines.Union(new List<Inline> { new Run(" "), new InlineUIContainer(playButton) });
            return iresult;
        }

        /// <summary>
		/// not used.
		/// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion Public methods
    }
}
