/*
 * Column sizer that adds one extra unit of horizontal margin on each side of the sizer's Margin to
 * the TextBlock the base class returns for measuring.
 */
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace Reporting
{
	internal class TextBlockMarginColumnSizer : GridColumnSizer
	{
		public TextBlockMarginColumnSizer()
		{
		}

		protected override TextBlock GetTextBlock(GridColumn column, object record, GridQueryBounds queryBounds)
		{
			var textBlock = base.GetTextBlock(column, record, queryBounds);
			textBlock.Margin = new Thickness(Margin.Left + 1, Margin.Top, Margin.Right + 1, Margin.Bottom);

			return textBlock;
		}
	}
}
