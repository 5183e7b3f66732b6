/*
 * Static extension helpers for the layout grid views. MergeContainers folds the first matrix of
 * several containers into one and keeps only the dose positions on which all of them agree, using
 * the AreDosesEqual tolerance. UpdateMetaGrid rebuilds a Syncfusion grid as a two-column
 * name/value table, with a hidden row 0 and column 0, and then sizes its columns and multi-line
 * rows. AdjustMetaColumnsWidth can later resize that table to fill a given control width,
 * measuring text in the fonts of the grid's own cell styles. UpdateItemControlCollection swaps a
 * ComboBox's items only when they really change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NormeRex.Common;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;
using Syncfusion.Windows.Controls.Grid;

namespace NormeRex.Desktop.LayoutGrid
{
	public static class LayoutGridExtensions
	{
		private const double MinimumHeaderColumnWidth = 48.0;
		private static readonly string HeaderEditorName = "Header";

		/// <summary>
		/// Compares only the value at index 0 of each position.
		/// </summary>
		public static bool AreDosesEqual(Position1D<double> d1, Position1D<double> d2) => AreDosesEqual(d1[0].Value, d2[0].Value);

		/// <summary>
		/// The tolerance is absolute, not relative, so 1.0 and 1.0000005 are equal while 1.0 and
		/// 1.000002 are not.
		/// </summary>
		public static bool AreDosesEqual(this double d1, double d2) => Math.Abs(d1 - d2) < 0.000001;

		/// <summary>
		/// Each container's element 0 is cast to Matrix1D&lt;double&gt;, and the matrices are
		/// combined pairwise from left to right. A position keeps the next matrix's value when both
		/// doses match and becomes 0 otherwise, so [1.0, 2.0] and [1.0, 2.5] give [1.0, 0]. Zip
		/// cuts the result to the shorter matrix, and an empty sequence makes Aggregate throw.
		/// </summary>
		public static Containers<double> MergeContainers(this IEnumerable<Container<double>> containers) =>
			new(new Container<double>(containers
				.Select(container => container[0] as Matrix1D<double>)
				.Aggregate((current, next) => new Matrix1D<double>(current.Zip(next, (c, n)
					=> AreDosesEqual(c, n)
						? new Position1D<double>(n[0].Value)
						: new Position1D<double>(0d))))));

		public static void UpdateMetaGrid(this GridControl metaGrid, IEnumerable<MetaData> meta)
		{
			if (metaGrid == null || meta == null) return;
			var lMetaList = meta.ToList();

			metaGrid.HorizontalAlignment = HorizontalAlignment.Left;
			metaGrid.VerticalAlignment = VerticalAlignment.Top;

			// Old merged ranges, columns and rows are cleared first, so a repeated call starts
			// from an empty grid.
			metaGrid.Model.CoveredRanges.Clear();
			try
			{
				metaGrid.Model.RemoveColumns(0, metaGrid.Model.ColumnCount);
			}
			catch { }
			metaGrid.Model.RemoveRows(0, metaGrid.Model.RowCount);

			metaGrid.Model.Sizer.AllowAutoCalculateSize = true;

			// Row 0 is hidden, so the data rows run from 1 to Count.
			metaGrid.Model.RowCount = 1 + lMetaList.Count;
			metaGrid.Model.RowHeights.DefaultLineSize = 24;

			try
			{
				// Column 0 is hidden, column 1 holds the name and column 2 holds the value.
				metaGrid.Model.ColumnCount = 3;
			}
			catch { }

			try
			{
				metaGrid.Model.ColumnWidths.DefaultLineSize = 40;
			}
			catch { }

			metaGrid.Model.RowHeights.SetHidden(0, 0, true); // hide row 0
			metaGrid.Model.ColumnWidths.SetHidden(0, 0, true); // hide column 0

			var lineContexts = new List<GridRangeInfo>();

			for (int row = 0; row < lMetaList.Count; row++)
			{
				int rowIndex = row + 1;

				for (int col = 1; col < 3; col++)
				{
					GridStyleInfo style = metaGrid.Model[rowIndex, col];
					style.CellType = HeaderEditorName;
					style.VerticalAlignment = VerticalAlignment.Center;
					style.HorizontalAlignment = HorizontalAlignment.Right;
					style.TextMargins = new Syncfusion.Windows.Controls.Cells.CellMarginsInfo(new Thickness(4));
				}

				var the_style = metaGrid.Model[rowIndex, 1];
				the_style.Font.FontWeight = FontWeights.Bold;
				the_style.Background = Brushes.AliceBlue;
				the_style.CellValue = lMetaList[row].LongName;
				metaGrid.Model[rowIndex, 2].HorizontalAlignment = HorizontalAlignment.Left;
				metaGrid.Model[rowIndex, 2].CellValue = lMetaList[row].Value;

				// Rows whose value contains a line break are collected and fitted to their content
				// after the column widths are set.
				if (lMetaList[row].Value.Contains('\n'))
				{
					lineContexts.Add(GridRangeInfo.Row(rowIndex));
				}
			}

			metaGrid.AdjustMetaColumnsWidthInternal();
			lineContexts.ForEach(c => metaGrid.Model.ResizeRowsToFit(c, GridResizeToFitOptions.None));
		}

		/// <summary>
		/// 	Adjusts the width of the columns in a given metadata grid according to the width of their headers and their cell contents.
		/// </summary>
		private static void AdjustMetaColumnsWidthInternal(this GridControl metaGrid)
		{
			// Columns from 1 to ColumnCount are fitted first. Each visible column is then widened
			// by 10% with a floor of 40, so 100 becomes 110 and 30 becomes 40.
			bool result = metaGrid.Model.ResizeColumnsToFit(GridRangeInfo.Cols(1, metaGrid.Model.ColumnCount), GridResizeToFitOptions.None, false);
			metaGrid.ColumnWidths[0] = 0;
			metaGrid.RowHeights[0] = 0;
			foreach (int i in Enumerable.Range(1, metaGrid.Model.ColumnCount - 1))
			{
				metaGrid.Model.ColumnWidths[i] = Math.Max(40, metaGrid.Model.ColumnWidths[i] * 1.1);
			}
			// The grid width is the sum of the visible columns plus 2 for each; for columns 110
			// and 200 that gives 314.
			metaGrid.Width = Enumerable.Range(1, metaGrid.Model.ColumnCount - 1).Sum(i => metaGrid.Model.ColumnWidths[i] + 2);
		}

		/// <summary>
		/// 	Adjusts the width of the first columns of the meta grid
		/// </summary>
		/// <param name="metaGrid">the grid in which the column width should be adjusted</param>
		/// <param name="meta">the meta data which should be shown</param>
		/// <param name="maxControlWidth">the maximal width of the control meta grid resides in</param>
		public static void AdjustMetaColumnsWidth(this GridControl metaGrid, IEnumerable<MetaData> meta, double maxControlWidth)
		{
			if (metaGrid == null || meta == null) return;
			var lHeaders = new List<string>();
			var lCellContents = new List<string>();

			foreach (var m in meta)
			{
				lHeaders.Add(m.LongName);
				lCellContents.Add(m.Value);
			}

			// Nothing is resized when there are no entries. This also keeps Max from running on an
			// empty list in MeasureTextWidthInColumn.
			if (!(lCellContents.Any() && lHeaders.Any())) return;

			// compute column widths wrt. header and cell contents
			var headerWidth = metaGrid.MeasureTextWidthInColumn(lHeaders, 1);
			// The value column is at least as wide as the space left in the control. With
			// maxControlWidth 500 and headerWidth 120, it is at least 370.
			var cellContentWidth = Math.Max(metaGrid.MeasureTextWidthInColumn(lCellContents, 2), maxControlWidth - headerWidth - 10);

			metaGrid.Model.ColumnWidths[0] = 0;
			metaGrid.Model.ColumnWidths[1] = headerWidth;
			metaGrid.Model.ColumnWidths[2] = cellContentWidth;
			metaGrid.Width = Enumerable.Range(1, metaGrid.Model.ColumnCount - 1).Sum(i => metaGrid.Model.ColumnWidths[i]);
		}

		/// <summary>
		/// 	Measures width of cells in a given column
		/// </summary>
		private static double MeasureTextWidthInColumn(this GridControl metaGrid, IEnumerable<string> textLines, int columnIndex)
		{
			if (metaGrid.Model.ColumnCount < 2) return MinimumHeaderColumnWidth; // safeguard: measure needs one header and one metadata column
			// The typeface, size and brush come from the style of row 1 in that column, so the
			// text is measured with the font it is shown in. The result is the widest line at the
			// grid's DPI.
			var cellStyleInfo = metaGrid.Model[1, columnIndex];
			var cultureInfo = CultureInfo.CurrentCulture;

			return textLines
				.Select(s => new FormattedText(s,
					cultureInfo,
					FlowDirection.LeftToRight,
					cellStyleInfo.Typeface,
					cellStyleInfo.Font.FontSize,
					cellStyleInfo.Foreground!,
					VisualTreeHelper.GetDpi(metaGrid).PixelsPerDip)
				{
					Trimming = TextTrimming.None,
					TextAlignment = TextAlignment.Left
				})
				.ToList()
				.Max(t => t.Width) + 20; // 20 = horizontal padding of cell contents + margin in index 0 of meta grid
		}

		public static void UpdateItemControlCollection(this ComboBox control,
			ICollection<IndexedItem> newCollection,
			ref int selectedIndex,
			ref bool suppressSelectionChanged)
		{
			var currentCollection = control.ItemsSource as ICollection<IndexedItem>;

			// The items are replaced when exactly one side is null, or when both are set and their
			// items differ. Because of the XOR, SequenceEqual is never called with a null current
			// collection. An ItemsSource that is not an ICollection<IndexedItem> counts as null.
			if (ReferenceEquals(newCollection, null) ^ ReferenceEquals(currentCollection, null)
				|| (!ReferenceEquals(newCollection, null) && !newCollection.SequenceEqual(currentCollection)))
			{
				// The caller's flag is true only while ItemsSource is replaced. It is false again
				// before SelectedIndex is assigned.
				suppressSelectionChanged = true;
				// The index is clamped to the new last item: 5 with three items becomes 2, and a
				// null collection gives -1.
				selectedIndex = Math.Min(selectedIndex, (newCollection?.Count ?? 0) - 1);
				control.ItemsSource = newCollection;
				suppressSelectionChanged = false;
				control.SelectedIndex = selectedIndex;
			}
		}
	}
}
