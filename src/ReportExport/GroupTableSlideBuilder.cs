/*
 * Builds an Aspose.Slides table from a GroupTable report element, either on a new blank slide or
 * at the position of an existing shape, sharing the available width equally among the columns.
 * Render converts and validates the element, clears the per-table queues and border data held in
 * fields, and sizes the width and height arrays that both placement paths pass to AddTable.
 * BuildTable then writes the header, every data row with its merged, repeated and padding cells,
 * and applies column auto-fit. Only after that does it draw the queued stock images, thumbnail
 * plots and shape icons into the cells that now exist. Per-table state lives in fields, so Render
 * must run before UpdateShape, and one instance handles one table at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Aspose.Slides;
using NormeRex.Data.Xml;

namespace ReportExport
{
	internal class GroupTableSlideBuilder : SlideElementHandler
	{
		/// <summary>
		/// Border presence for each source column, built by BuildColumnBorders. It is indexed by
		/// the GroupTable column index, not by the slide column.
		/// </summary>
		private CellBorderState[] cellInfo;
		/// <summary>
		/// Holds one width per slide column. Its values are filled with an equal share just before
		/// AddTable.
		/// </summary>
		private double[] cellWidths;
		/// <summary>
		/// Holds one entry per table row and is passed to AddTable as the row heights.
		/// </summary>
		private double[] colWidths;
		/// <summary>
		/// Renders the thumbnail plots for the current table. It is rebuilt on every Render because
		/// it is constructed from the current GroupTable.
		/// </summary>
		private TableLayout2 thumbPlotGenerator;
		
		/// <summary>This list is kept to store information on something else</summary>
		private readonly List<CellBinding> attributeAndCellMappingList = new List<CellBinding>();
		/// <summary>This list is kept to store background images</summary>
		private readonly List<Tuple<StockImageType, ICell>> stockImageList = new List<Tuple<StockImageType, ICell>>();
		/// <summary>This list is kept to store thumbnail plots</summary>
		private readonly List<Tuple<ThumbPlot, ICell>> thumbPlotList = new List<Tuple<ThumbPlot, ICell>>();

		internal override void Render(Presentation presentation, BaseReportElement elementInfo, bool coreReport)		
		{
			ReportHelpers.RequireNotNull(presentation, "presentation");
			ReportHelpers.RequireNotNull(elementInfo, "elementInfo");

			// The element is converted and its rows validated before anything is added to the
			// presentation.
			var tbl = GroupTableCast.Convert(elementInfo);
			ReportHelpers.ValidateGroupTableRows(tbl);
			// Clearing the queues here stops images, plots or icons queued for an earlier table
			// from being drawn again on this one.
			stockImageList.Clear();
			attributeAndCellMappingList.Clear();
			thumbPlotList.Clear();
			thumbPlotGenerator = new TableLayout2(tbl, false);
			cellInfo = ReportHelpers.BuildColumnBorders(tbl);

			// These counts only size the two arrays. Width values are assigned later, when the
			// placement area is known.
			int noOfCols = ReportHelpers.ComputeTotalColumns(tbl);
			int noOfRows = ReportHelpers.ComputeRowCount(tbl);
			cellWidths = new double[noOfCols];
			colWidths = new double[noOfRows];
			// Every row starts at the same height: 30 when any cell carries shape icon settings,
			// otherwise the effective font size.
			for (var index = 0; index < colWidths.Length; index++)
			{
				colWidths[index] = !TableHasShapeIcons(tbl) ? ReportProperies.EffectiveFontSize : 30d;
			}
			if (coreReport)
			{
				RemoveTaggedShapes(presentation, tbl);
			}
			else
			{
				MultipleSlides(presentation, tbl, noOfCols, cellWidths, colWidths);
			}
		}

		/// <summary>Determine whether any cell of the table has shape icon settings</summary>
		private static bool TableHasShapeIcons(GroupTable tbl)
		{
			TableRow[] rows = tbl.Row;
			for (int i = 0; i < rows.Length; i++)
			{
				TableCell[] cells = rows[i].Col;
				for (int j = 0; j < cells.Length; j++)
				{
					if (ShapeIconExtensions.HasShapeIconSettings(cells[j]))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Relies on cellWidths and colWidths having been sized by Render. Each column gets an
		/// equal share of the shape's width, so a 600-wide shape over 4 columns gives 150 per
		/// column. The table is anchored at the shape's X and Y, and handled is always set to true.
		/// </summary>
		protected override void UpdateShape(BaseReportElement elementInfo, ISlide slide, AutoShape shape, out bool handled)
		{
			handled = true;
			GroupTable tbl = GroupTableCast.Convert(elementInfo);
			ReportHelpers.ValidateGroupTableRows(tbl);
			double width = shape.Width / cellWidths.Length;
			SetColumnWidths(cellWidths, width);
			ITable table = slide.Shapes.AddTable(shape.X, shape.Y, cellWidths, colWidths);
			BuildTable(tbl, table);
		}

		/// <summary>
		/// The table sits 10 units from the left and top, and 20 is taken off the slide width so
		/// the right margin matches. For example, a 720-wide slide with 5 columns gives columns 140
		/// wide.
		/// </summary>
		private void MultipleSlides(Presentation presentation, GroupTable tbl, int noOfCols, double[] columnWidths, double[] rowHeights)
		{
			ISlide slide = AddBlankSlide(presentation);
			double width = (presentation.SlideSize.Size.Width - 20f) / noOfCols;
			SetColumnWidths(columnWidths, width);
			ITable table = slide.Shapes.AddTable(10f, 10f, columnWidths, rowHeights);
			BuildTable(tbl, table);
		}

		/// <summary>
		/// Overwrites each entry in place, so the caller's array (a field) carries the values into
		/// AddTable.
		/// </summary>
		private void SetColumnWidths(double[] widths, double width)
		{
			for (int i = 0; i < widths.Length; i++)
			{
				widths[i] = width;
			}
		}

		/// <summary>
		/// Order matters here. Header and rows come first, then auto-fit. The image pass follows
		/// and can only widen columns and raise row heights beyond what auto-fit set. Shape icons
		/// are placed last, after all sizing. When no header is shown, FirstRow is cleared so the
		/// first data row does not get header styling.
		/// </summary>
		private void BuildTable(GroupTable tbl, ITable table)
		{
			if (tbl.Header != null && tbl.Header.DisplayHeaderRow)
			{
				AddHeaderRow(tbl, table);
			}
			else
			{
				table.FirstRow = false;
			}
			for (int row = 0; row < tbl.Row.Length; row++)
			{
				AddRowCells(tbl, row, table);
			}
			// Whole-table auto-fit takes priority. The per-column AutoFitSlides flags are read
			// only when it is off and a header exists, indexed by header column.
			if (tbl.AutoFitColumns)
			{
				TableLayout.AutoFitAllColumns(table);
			}
			else if (tbl.Header != null)
			{
				for (int col = 0; col < tbl.Header.Col.Length; col++)
				{
					if (tbl.Header.Col[col].AutoFitSlides)
					{
						TableLayout.AutoFitColumn(table, col);
					}
				}
			}
			// One call handles both queues, because ProcessStockImageList also walks the
			// thumbPlotList field.
			if (stockImageList.Count > 0 || thumbPlotList.Count > 0)
			{
				ProcessStockImageList(stockImageList);
			}
			if (attributeAndCellMappingList.Count > 0)
			{
				ProcessAttributeAndCellMappingList(attributeAndCellMappingList);
			}
		}

		/// <summary>
		/// The header always occupies table row 0. A non-empty TitleHeader replaces the column
		/// headers entirely with one merged title cell.
		/// </summary>
		private void AddHeaderRow(GroupTable tbl, ITable table)
		{
			if (tbl.Header.RowHeightSpecified)
			{
				table.Rows[0].MinimalHeight = tbl.Header.RowHeight;
			}
			if (!string.IsNullOrEmpty(tbl.Header.TitleHeader))
			{
				AddTitleHeader(tbl, table);
				return;
			}
			AddColumnHeaders(tbl, table);
		}

		private void AddTitleHeader(GroupTable tbl, ITable table)
		{
			// The table indexer takes the column first, then the row. Row 0 is merged from column
			// 0 through the last slide column, and all four border options are applied.
			ICell firstCell = table[0, 0];
			ICell lastCell = table[ReportHelpers.ComputeTotalColumns(tbl) - 1, 0];
			ICell titleCell = table.MergeCells(firstCell, lastCell, false);
			SetCellBorderColorBlack(titleCell);
			UpdateSlideTableHeader(titleCell, tbl.Header.TitleHeader);
		}

		private void AddColumnHeaders(GroupTable tbl, ITable table)
		{
			// tableCol tracks the slide column separately from the header index, because one
			// header may span several columns. For example, spans 1, 3, 1 give cell 0, merged
			// cells 1 to 3, and cell 4.
			int tableCol = 0;
			for (int col = 0; col < tbl.Header.Col.Length; col++)
			{
				TableHeaderCell header = tbl.Header.Col[col];
				ICell headerCell;
				int span = TableLayout.GetColumnSpan(tbl, col);
				if (span > 1)
				{
					ICell firstCell = table[tableCol, 0];
					ICell lastCell = table[tableCol + (span - 1), 0];
					headerCell = table.MergeCells(firstCell, lastCell, false);
					tableCol += span;
				}
				else
				{
					headerCell = table[tableCol, 0];
					tableCol++;
				}
				SetHeaderCellBorders(headerCell, col);
				UpdateSlideTableHeader(headerCell, header);
			}
		}

		private void AddRowCells(GroupTable tbl, int row, ITable table)
		{
			TableRow rowObj = tbl.Row[row];
			for (int col = 0; col < rowObj.Col.Length; col++)
			{
				TableCell cell = rowObj.Col[col];
				// Cells flagged MergeLeft are skipped, since the cell to their left absorbs them
				// through FindMergeEnd. A cell without Rep fills one slot; otherwise one slot is
				// written per rep.
				if (!cell.MergeLeftSpecified || !cell.MergeLeft)
				{
					if (cell.Rep == null)
					{
						AddCell(table, tbl, row, col);
					}
					else
					{
						AddRepCells(table, tbl, row, col);
					}
				}
			}
		}

		private void AddCell(ITable table, GroupTable tbl, int row, int col)
		{
			// The cell is first merged over its own row or column span. When the following cells
			// are MergeLeft, the merge is then extended to the slide column of the last of them in
			// the same table row. Content is written only after formatting and borders.
			ICell newCell = GetMergedCell(table, tbl, row, col);
			int mergeEnd = FindMergeEnd(tbl, tbl.Row[row], col);
			if (mergeEnd > 0)
			{
				int tableRow = TableLayout.MeasureGroupHeight(tbl, row);
				int lastCol = TableLayout.SumColumnSpans(tbl, mergeEnd);
				newCell = table.MergeCells(newCell, table[lastCol, tableRow], false);
			}
			TableCell cell = tbl.Row[row].Col[col];
			UpdateSlideCellFormatting(newCell, tbl, row, col, cell.Strikethrough);
			UpdateSlideCellBorders(newCell, tbl, row, col);
			UpdateCellContent(cell, ReportHelpers.IsColumnTextFormatted(tbl, col, -1, -1), newCell);
		}

		/// <summary>Find the last column merged into the given column, or -1 when none is</summary>
		internal static int FindMergeEnd(GroupTable tbl, TableRow row, int col)
		{
			// Example: for cells A, B, C, D where B and C are MergeLeft, col 0 returns 2; if D
			// follows and is not MergeLeft, col 2 returns -1. A cell that is itself MergeLeft also
			// returns -1. Any MergeLeft neighbour in a horizontally repeated table raises
			// ArgumentException. A found end is always at least col + 1, so callers test it with >
			// 0.
			int end = -1;
			if (row.Col[col].MergeLeftSpecified && row.Col[col].MergeLeft)
			{
				return end;
			}
			int count = row.Col.Length;
			bool merged = false;
			end = col + 1;
			while (count > end && row.Col[end].MergeLeftSpecified && row.Col[end].MergeLeft)
			{
				ReportHelpers.ValidateMergeCell(row.Col[end]);
				if (tbl.RepOrientation == RepOrientation.Horizontal)
				{
					throw new ArgumentException("MergeLeft=\"true\" can only be used when RepOrientation=\"Vertical\"");
				}
				merged = true;
				end++;
			}
			if (!merged)
			{
				return -1;
			}
			return end - 1;
		}

		private ICell GetMergedCell(ITable table, GroupTable tbl, int row, int col)
		{
			int tableRow = TableLayout.MeasureGroupHeight(tbl, row);
			int tableCol = TableLayout.SumColumnSpans(tbl, col);
			int rowSpan = TableLayout.MeasureRowRepeat(tbl, row);
			int colSpan = TableLayout.GetColumnSpan(tbl, col);
			// A row span takes precedence. When rowSpan > 1 the merge runs down a single column
			// and colSpan is ignored; for example, rowSpan 3 at table row 2 merges rows 2 to 4.
			// Otherwise a column span merges across the row. With neither span, the plain cell is
			// returned.
			if (rowSpan > 1 || colSpan > 1)
			{
				ICell firstCell = table[tableCol, tableRow];
				ICell lastCell = rowSpan > 1
					? table[tableCol, tableRow + (rowSpan - 1)]
					: table[tableCol + (colSpan - 1), tableRow];
				return table.MergeCells(firstCell, lastCell, false);
			}
			return table[tableCol, tableRow];
		}

		private void AddRepCells(ITable table, GroupTable tbl, int row, int col)
		{
			// Reps fill consecutive slots starting at the cell's slide position: columns to the
			// right when horizontal, rows below when vertical. Each rep can be merged rightward,
			// which FindMergeEnd allows only in vertical orientation.
			int tableRow = TableLayout.MeasureGroupHeight(tbl, row);
			int tableCol = TableLayout.SumColumnSpans(tbl, col);
			TableCell cell = tbl.Row[row].Col[col];
			int mergeEnd = FindMergeEnd(tbl, tbl.Row[row], col);
			for (int rep = 0; rep < cell.Rep.Length; rep++)
			{
				ICell newCell = table[tableCol, tableRow];
				if (mergeEnd > 0)
				{
					int lastCol = TableLayout.SumColumnSpans(tbl, mergeEnd);
					newCell = table.MergeCells(newCell, table[lastCol, tableRow], false);
				}
				UpdateRepCell(newCell, tbl, row, col, rep);
				if (tbl.RepOrientation == RepOrientation.Horizontal)
				{
					tableCol++;
				}
				else
				{
					tableRow++;
				}
			}

			// Slots left over between the number of reps and the cell's span are formatted and
			// bordered as empty cells; a span of 4 with 2 reps leaves 2 empty slots. When the reps
			// meet or exceed the span, remaining is zero or negative and nothing is added.
			int span = tbl.RepOrientation == RepOrientation.Horizontal
				? TableLayout.GetColumnSpan(tbl, col)
				: TableLayout.MeasureRowRepeat(tbl, row);
			int remaining = span - cell.Rep.Length;
			for (int index = 0; index < remaining; index++)
			{
				ICell emptyCell = table[tableCol, tableRow];
				if (tbl.RepOrientation == RepOrientation.Horizontal)
				{
					tableCol++;
				}
				else
				{
					tableRow++;
				}
				UpdateSlideCellFormatting(emptyCell, tbl, row, col, false);
				UpdateSlideCellBorders(emptyCell, tbl, row, col, index, remaining);
			}
		}

		private void UpdateRepCell(ICell newCell, GroupTable tbl, int row, int col, int rep)
		{
			// The shared TableCell's colours are swapped for the rep's only while formatting and
			// borders are applied, then restored. This way other reps and later readers of the
			// model see the original colours.
			TableCell cell = tbl.Row[row].Col[col];
			string backColour = cell.BackColour;
			string foreColour = cell.ForeColour;
			if (cell.Rep[rep].BackColour != null)
			{
				cell.BackColour = cell.Rep[rep].BackColour;
			}
			if (cell.Rep[rep].ForeColour != null)
			{
				cell.ForeColour = cell.Rep[rep].ForeColour;
			}
			UpdateSlideCellFormatting(newCell, tbl, row, col, cell.Rep[rep].Strikethrough);
			UpdateSlideCellBorders(newCell, tbl, row, col, rep);
			cell.BackColour = backColour;
			cell.ForeColour = foreColour;
			// A rep with a thumbnail plot gets no text; its plot is queued for the image pass. A
			// rep with missing text gets an empty string.
			if (cell.Rep[rep].ThumbPlot != null)
			{
				thumbPlotList.Add(new Tuple<ThumbPlot, ICell>(cell.Rep[rep].ThumbPlot, newCell));
				return;
			}
			UpdateSlideText(cell.Rep[rep]?.Text?[0] ?? string.Empty, ReportHelpers.IsColumnTextFormatted(tbl, col, -1, -1), newCell);
		}

		private void UpdateCellContent(TableCell cell, bool isValue, ICell newCell)
		{
			// Content is chosen by first match, in this order: shape icon settings, stock image
			// icon, text, shape, thumbnail plot, stock image, then empty text. Icons, shapes and
			// images are only queued here together with their slide cell, and are drawn after
			// layout.
			if (ShapeIconExtensions.HasShapeIconSettings(cell))
			{
				attributeAndCellMappingList.Add(new CellBinding { ShapeCol = cell, Cell = newCell, IsAttribute = true });
				// Leading spaces leave room for the icon, one space per four units of icon width,
				// truncated; a width of 30 gives 7 spaces.
				string padding = new string(' ', (int)(ShapeIconExtensions.GetShapeIconWidth(cell, true) / 4d));
				UpdateSlideText(padding + cell.Text[0], isValue, newCell);
				return;
			}
			if (cell.StockImageIconSpecified)
			{
				stockImageList.Add(new Tuple<StockImageType, ICell>(cell.StockImageIcon, newCell));
				string text = cell.Text == null ? string.Empty : cell.Text[0];
				// A cell with only an icon gets no text, but its image is still queued.
				if (!string.IsNullOrEmpty(text))
				{
					UpdateSlideText(StockImageLoader.GetIndentation(cell.StockImageIcon) + cell.Text[0], isValue, newCell);
				}
				return;
			}
			if (cell.Text != null)
			{
				UpdateSlideText(cell.Text[0], isValue, newCell);
				return;
			}
			if (cell.Shape != null)
			{
				attributeAndCellMappingList.Add(new CellBinding { ShapeCol = cell, Cell = newCell, IsAttribute = false });
				return;
			}
			if (cell.ThumbPlot != null)
			{
				thumbPlotList.Add(new Tuple<ThumbPlot, ICell>(cell.ThumbPlot, newCell));
				return;
			}
			if (cell.StockImage != null)
			{
				stockImageList.Add(new Tuple<StockImageType, ICell>(cell.StockImage.Type, newCell));
				return;
			}
			UpdateSlideText(string.Empty, isValue, newCell);
		}

		private void ProcessTableCellShapes(TableCell cell, ICell slideCell, bool isAttribute)
		{
			// Draws a square auto shape, one effective font size on each side, at the offset
			// computed for the cell. It has a solid outline 1 unit wide and a solid fill, with
			// both colours parsed from the cell's shape settings as selected by isAttribute.
			Point pos = TableLayout.GetCellOffset(slideCell, cell, isAttribute);
			ShapeType shapeType = TableLayout.ToShapeType(ShapeIconExtensions.GetShapeIconType(cell, isAttribute));
			IAutoShape shp = slideCell.Slide.Shapes.AddAutoShape(shapeType, pos.X, pos.Y, (float)ReportProperies.EffectiveFontSize, (float)ReportProperies.EffectiveFontSize);
			shp.LineFormat.FillFormat.FillType = FillType.Solid;
			shp.LineFormat.FillFormat.SolidFillColor.Color = ReportHelpers.ParseColor(ShapeIconExtensions.GetShapeLineColour(cell, isAttribute));
			shp.LineFormat.Width = 1;
			shp.FillFormat.FillType = FillType.Solid;
			shp.FillFormat.SolidFillColor.Color = ReportHelpers.ParseColor(ShapeIconExtensions.GetShapeFillColour(cell, isAttribute));
		}

		private void UpdateSlideText(string displayText, bool isValue, ICell cell)
		{
			// Only the first portion of the first paragraph is formatted and written. When isValue
			// is false the text goes through TemplateTextResolver.TranslateExpression; when true
			// it is written unchanged.
			IPortion portion = cell.TextFrame.Paragraphs[0].Portions[0];
			portion.PortionFormat.FontHeight = (float)ReportProperies.EffectiveFontSize;
			portion.PortionFormat.LatinFont = new FontData(ReportProperies.EffectiveFontName);
			TextShapes.ApplyPortionFormat(portion, ReportProperies);
			TextShapes.SetPortionText(portion, isValue ? displayText : TemplateTextResolver.TranslateExpression(displayText));
		}

		private void UpdateSlideTableHeader(ICell shape, string value)
		{
			// The title header text is centred, top-anchored, wrapped, bold and black, at the
			// effective font size.
			shape.TextFrame.Paragraphs[0].ParagraphFormat.Alignment = TextAlignment.Center;
			shape.TextAnchorType = TextAnchorType.Top;
			shape.TextFrame.TextFrameFormat.WrapText = NullableBool.True;
			IPortion headerText = shape.TextFrame.Paragraphs[0].Portions[0];
			headerText.PortionFormat.FontBold = NullableBool.True;
			headerText.PortionFormat.FontHeight = (float)ReportProperies.EffectiveFontSize;
			headerText.PortionFormat.FillFormat.FillType = FillType.Solid;
			headerText.PortionFormat.FillFormat.SolidFillColor.Color = Color.Black;
			TextShapes.ApplyPortionFormat(headerText, ReportProperies);
			TextShapes.SetPortionText(headerText, value);
		}

		private void UpdateSlideTableHeader(ICell shape, TableHeaderCell col)
		{
			// Uses the same styling as the title overload but is aligned by the column's
			// AlignmentHeader. A null Value writes an empty string.
			shape.TextFrame.Paragraphs[0].ParagraphFormat.Alignment = TableLayout.ToTextAlignment(col.AlignmentHeader);
			shape.TextAnchorType = TextAnchorType.Top;
			shape.TextFrame.TextFrameFormat.WrapText = NullableBool.True;
			IPortion headerText = shape.TextFrame.Paragraphs[0].Portions[0];
			headerText.PortionFormat.FontBold = NullableBool.True;
			headerText.PortionFormat.FontHeight = (float)ReportProperies.EffectiveFontSize;
			headerText.PortionFormat.FillFormat.FillType = FillType.Solid;
			headerText.PortionFormat.FillFormat.SolidFillColor.Color = Color.Black;
			TextShapes.ApplyPortionFormat(headerText, ReportProperies);

			var value = col.Value ?? string.Empty;

			TextShapes.SetPortionText(headerText, value);
		}

		/// <summary>Update all the formatting for the cell in the slide table</summary>
		/// <param name="shape">Shape</param>
		/// <param name="tbl">Table</param>
		/// <param name="row">Row</param>
		/// <param name="col">Col</param>
		private void UpdateSlideCellFormatting(ICell shape, GroupTable tbl, int row, int col, bool strikethrough = false)
		{
			// Settings are layered so later steps win: black text first, then the row's colours,
			// then the cell's own colours, which override both. Wrapping is turned off.
			TableRow rowObj = tbl.Row[row];
			IParagraph paragraph = shape.TextFrame.Paragraphs[0];

			// Handle the cell alignment
			shape.TextAnchorType = TextAnchorType.Top;
			shape.TextFrame.TextFrameFormat.WrapText = NullableBool.False;
			IPortion portion = paragraph.Portions[0];

			// Set the fonts color
			portion.PortionFormat.FillFormat.FillType = FillType.Solid;
			portion.PortionFormat.FillFormat.SolidFillColor.Color = Color.Black;
			TextShapes.ApplyPortionFormat(portion, ReportProperies);

			// Handle the row colors
			if (rowObj.BackColour != null)
			{
				shape.CellFormat.FillFormat.SolidFillColor.Color = ReportHelpers.ParseColor(rowObj.BackColour);
			}
			if (rowObj.ForeColour != null)
			{
				portion.PortionFormat.FillFormat.SolidFillColor.Color = ReportHelpers.ParseColor(rowObj.ForeColour);
			}
			TableCell cell = rowObj.Col[col];

			// Handle the col formatting for the row
			IPortionFormat format = portion.PortionFormat;
			// Bold is reset to false unless the cell sets it. Strikethrough is only ever switched
			// on here, never cleared.
			format.FontBold = cell.BoldSpecified && cell.Bold ? NullableBool.True : NullableBool.False;
			if(strikethrough)
				portion.PortionFormat.StrikethroughType = TextStrikethroughType.Single;

			// Handle the col formatting for the cell
			if (cell.BackColour != null)
			{
				shape.CellFormat.FillFormat.SolidFillColor.Color = ReportHelpers.ParseColor(cell.BackColour);
			}
			if (cell.ForeColour != null)
			{
				portion.PortionFormat.FillFormat.SolidFillColor.Color = ReportHelpers.ParseColor(cell.ForeColour);
			}
			// Alignment falls back from the cell's own value, to the header column's AlignmentBody
			// at the same index, to left when there is no header.
			if (cell.AlignmentSpecified)
			{
				paragraph.ParagraphFormat.Alignment = TableLayout.ToTextAlignment(cell.Alignment);
			}
			else
			{
				paragraph.ParagraphFormat.Alignment = tbl.Header!=null?TableLayout.ToTextAlignment(tbl.Header.Col[col].AlignmentBody) : TextAlignment.Left;
			}
		}
		
		private void UpdateSlideCellBorders(ICell shape, GroupTable tbl, int row, int col)
		{
			// The cell's borders are cleared first. Option.First is applied on the first data row
			// and Option.Second on the last. In vertical orientation, non-last rows get the group
			// separator style on Option.Second. Edges become dashed where this row or a
			// neighbouring row contains a MergeLeft cell. Side borders from cellInfo are added
			// last.
			TableLayout.ClearBorderFills(shape);
			if (row == 0)
			{
				TableLayout.ApplyBorderFill(shape, Option.First);
			}
			if (row == tbl.Row.Length - 1)
			{
				TableLayout.ApplyBorderFill(shape, Option.Second);
			}
			if (TableLayout.HasGroupSeparator(tbl))
			{
				if (tbl.RepOrientation == RepOrientation.Vertical && row != tbl.Row.Length - 1)
				{
					TableLayout.ApplyBorderDashStyle(shape, Option.Second, tbl.GroupSeparatorStyle);
				}
			}
			if (ReportHelpers.RowHasMergeLeft(tbl, row))
			{
				TableLayout.ApplyBorderDashStyle(shape, Option.Second, LineStyle.Dash);
			}
			if (row + 1 < tbl.Row.Length)
			{
				if (ReportHelpers.RowHasMergeLeft(tbl, row + 1))
				{
					TableLayout.ApplyBorderDashStyle(shape, Option.Second, LineStyle.Dash);
				}
			}
			if (row - 1 >= 0)
			{
				if (ReportHelpers.RowHasMergeLeft(tbl, row - 1))
				{
					TableLayout.ApplyBorderDashStyle(shape, Option.First, LineStyle.Dash);
				}
			}
			UpdateSlideFormattingFromCellInfo(shape, col);
		}

		private void UpdateSlideCellBorders(ICell shape, GroupTable tbl, int row, int col, int cellRep)
		{
			// Here cellRep is the rep index. In vertical orientation reps stack downward, so the
			// first-row edge goes only on rep 0, and the last-row, separator and merge dashes go
			// only on the last rep (the row repeat count minus one). In horizontal orientation
			// each rep has its own column, so every rep gets the row edges and side borders go
			// only on the outer reps. For example, a span of 3 puts Option.Fourth on rep 2.
			TableLayout.ClearBorderFills(shape);
			if (row == 0)
			{
				if (cellRep == 0 || tbl.RepOrientation == RepOrientation.Horizontal)
				{
					TableLayout.ApplyBorderFill(shape, Option.First);
				}
			}
			if (tbl.RepOrientation == RepOrientation.Horizontal)
			{
				if ((row == tbl.Row.Length - 1) || ReportHelpers.RowHasMergeLeft(tbl, row))
				{
					TableLayout.ApplyBorderFill(shape, Option.Second);
				}
			}
			else
			{
				int reps = TableLayout.MeasureRowRepeat(tbl, row);
				if ((row == tbl.Row.Length - 1) && ((cellRep) == (reps - 1)))
				{
					TableLayout.ApplyBorderFill(shape, Option.Second);
				}
				if (TableLayout.HasGroupSeparator(tbl))
				{
					if ((row != tbl.Row.Length - 1) && ((cellRep) == (reps - 1)))
					{
						TableLayout.ApplyBorderDashStyle(shape, Option.Second, tbl.GroupSeparatorStyle);
					}
				}
				if (ReportHelpers.RowHasMergeLeft(tbl, row))
				{
					if ((cellRep) == (reps - 1))
					{
						TableLayout.ApplyBorderDashStyle(shape, Option.Second, LineStyle.Dash);
					}
				}
				if (row + 1 < tbl.Row.Length)
				{
					if (ReportHelpers.RowHasMergeLeft(tbl, row + 1) && ((cellRep) == (reps - 1)))
					{
						TableLayout.ApplyBorderDashStyle(shape, Option.Second, LineStyle.Dash);
					}
				}
				if (row - 1 >= 0)
				{
					if (ReportHelpers.RowHasMergeLeft(tbl, row - 1) && cellRep == 0)
					{
						TableLayout.ApplyBorderDashStyle(shape, Option.First, LineStyle.Dash);
					}
				}
			}
			if (tbl.RepOrientation == RepOrientation.Horizontal)
			{
				if (cellInfo[col].LeftBorderPresence && cellRep == 0)
				{
					TableLayout.ApplyBorderFill(shape, Option.Third);
				}
				int repetitions = TableLayout.GetColumnSpan(tbl, col);
				if ((repetitions - 1) == (cellRep))
				{
					if (cellInfo[col].RightBorderPresence)
					{
						TableLayout.ApplyBorderFill(shape, Option.Fourth);
					}
				}
			}
			else
			{
				if (cellInfo[col].LeftBorderPresence)
				{
					TableLayout.ApplyBorderFill(shape, Option.Third);
				}
				if (cellInfo[col].RightBorderPresence)
				{
					TableLayout.ApplyBorderFill(shape, Option.Fourth);
				}
			}
		}

		private void UpdateSlideCellBorders(ICell newCell, GroupTable tbl, int row, int col, int cellRep, int reps)
		{
			// Borders for empty padding slots. Here cellRep is the padding index and reps the
			// padding count, so "last" means the final padding slot. Vertical padding cells get
			// both side borders, and the separator is written by setting the bottom dash style
			// directly before the Option.Second fill.
			TableLayout.ClearBorderFills(newCell);
			if (tbl.RepOrientation == RepOrientation.Horizontal)
			{
				if (cellRep == (reps - 1))
				{
					if (cellInfo[col].RightBorderPresence)
					{
						TableLayout.ApplyBorderFill(newCell, Option.Fourth);
					}
				}
				if (row == tbl.Row.Length - 1)
				{
					TableLayout.ApplyBorderFill(newCell, Option.Second);
				}
				if (row == 0)
				{
					TableLayout.ApplyBorderFill(newCell, Option.First);
				}
			}
			else
			{
				if (cellInfo[col].RightBorderPresence)
				{
					TableLayout.ApplyBorderFill(newCell, Option.Fourth);
				}
				if (cellInfo[col].LeftBorderPresence)
				{
					TableLayout.ApplyBorderFill(newCell, Option.Third);
				}
				if (TableLayout.HasGroupSeparator(tbl))
				{
					if (row != tbl.Row.Length - 1)
					{
						if (cellRep == reps - 1)
						{
							newCell.CellFormat.BorderBottom.DashStyle = TableLayout.ToLineDashStyle(tbl.GroupSeparatorStyle);
							TableLayout.ApplyBorderFill(newCell, Option.Second);
						}
					}
				}
				if ((row == tbl.Row.Length - 1) && (cellRep == (reps - 1)))
				{
					TableLayout.ApplyBorderFill(newCell, Option.Second);
				}
			}
		}

		private static void SetCellBorderColorBlack(ICell slideCell)
		{
			// Applies all four border options; it is used for the merged title cell.
			TableLayout.ApplyBorderFill(slideCell, Option.Third);
			TableLayout.ApplyBorderFill(slideCell, Option.Fourth);
			TableLayout.ApplyBorderFill(slideCell, Option.First);
			TableLayout.ApplyBorderFill(slideCell, Option.Second);
		}

		private void SetHeaderCellBorders(ICell slideCell, int col)
		{
			// Borders are reset rather than cleared, then Option.Second, Option.First and the
			// column's side borders are added.
			TableLayout.ResetBorderFills(slideCell);
			TableLayout.ApplyBorderFill(slideCell, Option.Second);
			TableLayout.ApplyBorderFill(slideCell, Option.First);
			UpdateSlideFormattingFromCellInfo(slideCell, col);
		}

		private void UpdateSlideFormattingFromCellInfo(ICell newCell, int col)
		{
			// Option.Third follows the source column's LeftBorderPresence and Option.Fourth its
			// RightBorderPresence. Neither border is removed when the flag is absent.
			if (cellInfo[col].LeftBorderPresence)
			{
				TableLayout.ApplyBorderFill(newCell, Option.Third);
			}
			if (cellInfo[col].RightBorderPresence)
			{
				TableLayout.ApplyBorderFill(newCell, Option.Fourth);
			}
		}

		private void ProcessAttributeAndCellMappingList(IEnumerable<CellBinding> attributeAndCellMappingList)
		{
			// Runs last in BuildTable and draws one auto shape per queued cell, in queue order.
			foreach (CellBinding mapping in attributeAndCellMappingList)
			{
				ProcessTableCellShapes(mapping.ShapeCol, mapping.Cell, mapping.IsAttribute);
			}
		}

		private void ProcessStockImageList(List<Tuple<StockImageType, ICell>> stockImageList)
		{
			// A dictionary is used to map the table cells with the images to be fitted into those table cells. 
			Dictionary<ICell, IPPImage> imageMap = new Dictionary<ICell, IPPImage>();
			// Works in two passes. The first pass adds each image to the presentation and measures
			// it in a temporary frame at the origin. It then widens the cell's first column and
			// raises its first row's minimal height to fit, with 4 units to spare, removes the
			// frame, and maps the cell to the image. The second pass places the images only after
			// every column and row has been enlarged.
			foreach (Tuple<StockImageType, ICell> p in stockImageList)
			{
				using (Stream image = StockImageLoader.OpenStockImage(p.Item1))
				{
					var regardingCell = p.Item2;
					var img = new Bitmap(image);
					IPPImage ppImage = regardingCell.Slide.Presentation.Images.AddImage(img);
					IPictureFrame pictureFrame = regardingCell.Slide.Shapes.AddPictureFrame(ShapeType.Rectangle, 0, 0, ppImage.Width, ppImage.Height, ppImage);
					pictureFrame.RelativeScaleHeight = 1;
					pictureFrame.RelativeScaleWidth = 1;
					// For example, a 40-wide image in a 30-wide column sets the column to 44,
					// while a column already 50 wide is left alone. Only the first column and
					// first row of a merged cell grow.
					if (regardingCell.Table.Columns[regardingCell.FirstColumnIndex].Width < pictureFrame.Width + 4)
						regardingCell.Table.Columns[regardingCell.FirstColumnIndex].Width = pictureFrame.Width + 4;
					if (regardingCell.Table.Rows[regardingCell.FirstRowIndex].Height < pictureFrame.Height + 4)
						regardingCell.Table.Rows[regardingCell.FirstRowIndex].MinimalHeight = pictureFrame.Height + 4;
					regardingCell.Slide.Shapes.Remove(pictureFrame);
					// Dictionary.Add throws ArgumentException if the same slide cell is queued
					// twice, counting stock images and thumbnail plots together.
					imageMap.Add(p.Item2, ppImage);
				}
			}

			foreach (Tuple<ThumbPlot, ICell> p in thumbPlotList)
			{
				// Thumbnail plots follow the same steps, but the temporary frame is sized by the
				// generator's thumb plot width and height.
				using (var thumbPlot = thumbPlotGenerator.GenerateThumbPlot(p.Item1))
				{
					var regardingCell = p.Item2;
					IPPImage ppImage = regardingCell.Slide.Presentation.Images.AddImage(thumbPlot);
					IPictureFrame pictureFrame = regardingCell.Slide.Shapes.AddPictureFrame(ShapeType.Rectangle, 0, 0, thumbPlotGenerator.ThumbPlotWidth, thumbPlotGenerator.ThumbPlotHeight, ppImage);
					pictureFrame.RelativeScaleHeight = 1;
					pictureFrame.RelativeScaleWidth = 1;
					if (regardingCell.Table.Columns[regardingCell.FirstColumnIndex].Width < pictureFrame.Width + 4)
						regardingCell.Table.Columns[regardingCell.FirstColumnIndex].Width = pictureFrame.Width + 4;
					if (regardingCell.Table.Rows[regardingCell.FirstRowIndex].Height < pictureFrame.Height + 4)
						regardingCell.Table.Rows[regardingCell.FirstRowIndex].MinimalHeight = pictureFrame.Height + 4;
					regardingCell.Slide.Shapes.Remove(pictureFrame);
					imageMap.Add(p.Item2, ppImage);
				}
			}

			foreach (KeyValuePair<ICell, IPPImage> p in imageMap)
			{
				// Each image is placed at its cell's offset at the image's own width and height,
				// with scale reset to 1.
				var originPoint = TableLayout.GetCellOffset(p.Key, new TableCell(), false);
				IPictureFrame image = p.Key.Slide.Shapes.AddPictureFrame(ShapeType.Rectangle, originPoint.X, originPoint.Y, p.Value.Width, p.Value.Height, p.Value);
				image.RelativeScaleHeight = 1;
				image.RelativeScaleWidth = 1;
			}
		}

	}
}
