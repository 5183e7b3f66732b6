/*
 * Maps a bound element to the vertical scrollbar visibility computed by the first ScrollViewer
 * that FindVisualTreeElements returns for it; conversion runs one way only, since ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NormeRex.Desktop.Tools;

namespace NormeRex.Desktop.QuickProtocolEditor.Converters
{
    public class TextBoxToScrollBarVisibilityConverter : IValueConverter
	{
		#region IValueConverter implementation
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or non-FrameworkElement value, or a tree with no ScrollViewer, falls through
			// to Collapsed.
			var visual = value as FrameworkElement;
			var scrollViewer = visual?.FindVisualTreeElements<ScrollViewer>().FirstOrDefault();

			return scrollViewer != null ? scrollViewer.ComputedVerticalScrollBarVisibility : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
}
