/*
 * Writes a hyperlink element into the cell at the current row and the column where the previous
 * element ended. It sets the link's text, screen tip, optional row height, merge, wrap and bold.
 * It then moves the state one row down and moves the end column right by the element's width.
 */
namespace ReportExport {
    class HyperlinkCellWriter : ReportElementWriter {
        internal override void WriteElement(Aspose.Cells.Worksheet worksheet, SheetLayoutState state, NormeRex.Data.Xml.BaseReportElement element) {
            NormeRex.Data.Xml.ReportHyperlink hyperlink = HyperlinkCast.Convert(element);
            // The hyperlink, style and merge all target the cell at the last element's end column.
            state.CurrentColumn = state.LastElementEndColumn;
            Aspose.Cells.Cell cell = worksheet.Cells[state.CurrentCellRow, state.CurrentColumn];
            // The link covers one row and one column starting at this cell. A merge does not widen
            // it.
            int linkIndex = worksheet.Hyperlinks.Add(cell.Name, 1, 1, hyperlink.Link);
            worksheet.Hyperlinks[linkIndex].TextToDisplay = ReportHelpers.GetHyperlinkText(hyperlink);
            worksheet.Hyperlinks[linkIndex].ScreenTip = hyperlink.ScreenTip;
            state.LastElementStartRow = state.CurrentCellRow;
            if (hyperlink.RowHeightSpecified) {
                worksheet.Cells.Rows[state.CurrentCellRow].Height = hyperlink.RowHeight;
            };
            if (hyperlink.MergeColumnsSpecified) {
                // The merge spans one row and MergeColumns columns, starting at the link cell.
                worksheet.Cells.Merge(state.CurrentCellRow, state.CurrentColumn, 1, ((int)(hyperlink.MergeColumns)));
            };
            state.RecordCustomFontRow(0);
            // The style is a working copy. Wrap, bold and the default font reach the cell only
            // when SetStyle is called.
            Aspose.Cells.Style style = cell.GetStyle();
            if (hyperlink.WrapTextSpecified) {
                style.IsTextWrapped = hyperlink.WrapText;
            };
            if (hyperlink.BoldSpecified) {
                style.Font.IsBold = hyperlink.Bold;
            };
            FontFormatter.ApplyDefaultFont(style.Font, state);
            cell.SetStyle(style);
            SheetLayoutState layout = state;
            int row = state.CurrentCellRow;
            layout.CurrentCellRow = (row + 1);
            // A zero height is raised to one, so this element counts as occupying at least one
            // row.
            if ((state.CurrentElementSetHeight == 0)) {
                state.CurrentElementSetHeight = 1;
            };
            // The end column moves by the merged width. For example, end column 3 with
            // MergeColumns 4 gives 7, and without a merge it gives 4.
            if (hyperlink.MergeColumnsSpecified) {
                state.LastElementEndColumn = (state.LastElementEndColumn + ((int)(hyperlink.MergeColumns)));
            }
            else {
                state.LastElementEndColumn = (state.LastElementEndColumn + 1);
            };
        }
    }
}
