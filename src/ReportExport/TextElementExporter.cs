/*
 * Places a text element in the next free cell of a worksheet and advances the shared layout state.
 * Before writing, it copies the current row into LastElementStartRow and moves CurrentColumn to
 * LastElementEndColumn. After writing, it moves down one row and pushes the end column right by
 * the merged width.
 */
using Aspose.Cells;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    /// Implements export of the text node for a report to a worksheet
    /// </summary>
    /// <seealso cref="ReportElementWriter" />
    internal class TextElementExporter : ReportElementWriter
    {
        
        internal override void WriteElement(Worksheet worksheet, SheetLayoutState exportContext, BaseReportElement node)
        {
            ReportHelpers.RequireNotNull(worksheet, "worksheet");
            ReportHelpers.RequireNotNull(exportContext, "exportContext");
            ReportHelpers.RequireNotNull(node, "elementInfo");
            var textInfo = ReportTextCaster.CastToReportText(node);

            // These updates must come before the cell lookup, which uses CurrentColumn.
            exportContext.LastElementStartRow = exportContext.CurrentCellRow;
            exportContext.CurrentColumn = exportContext.LastElementEndColumn;
            var cell = worksheet.Cells[exportContext.CurrentCellRow, exportContext.CurrentColumn];
            var helper = new TextCellWriter(textInfo, cell );
            helper.WriteText();
            exportContext.AddTextNode(textInfo);

            IncrementCellRowAndColumnForNextElement(exportContext, textInfo);
        }

        /// <summary>
        /// Increments the Excel row and column where the next element will start
        /// </summary>
        /// <param name="exportContext">The worksheet export context.</param>
        private static void IncrementCellRowAndColumnForNextElement(SheetLayoutState exportContext,
            ReportText textInfo)
        {
            exportContext.CurrentCellRow = exportContext.CurrentCellRow + 1;

            
            // A zero element set height becomes 1, so a set holding text is counted as at least
            // one row tall.
            if (exportContext.CurrentElementSetHeight == 0)
            {
                exportContext.CurrentElementSetHeight = 1;
            }

            if (textInfo.MergeColumnsSpecified)
            {
                // The end column moves by the merged width. For example, with an end column of 2
                // and MergeColumns of 3, the next element starts in column 5.
                exportContext.LastElementEndColumn = exportContext.LastElementEndColumn + (int)textInfo.MergeColumns;
            }
            else
            {
                exportContext.LastElementEndColumn = exportContext.LastElementEndColumn + 1;
            }
        }
    }
}
