using Aspose.Cells;
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal partial class ReportWorkbookExporter
    {
        /// <summary>
        /// Writes the elements of one sheet in their order. An element with an id is first placed by its alignment
        /// (below the elements before it, floating beside the last one, or in a left or right column block); a page
        /// break only moves on to a new row set.
        /// </summary>
        private static void AddSheetElements(WorksheetSection sheet, Worksheet worksheet, SheetLayoutState info)
        {
            var exporter = new WorksheetElementExporter(worksheet, info);
            foreach (var element in sheet.Elements)
            {
                int startingRow = ReportHelpers.NextFreeRow(info);
                if (element is ExcelPageBreak)
                {
                    info.CurrentCellRow = startingRow;
                    info.LastElementStartRow = startingRow;
                    info.CurrentElementSetHeight = 0;
                    continue;
                }

                if (element is BaseReportElementWithId withId)
                {
                    ElementAlignmentTypeProcessing(info, withId, startingRow);
                }

                exporter.Export(element);
            }
        }
    }
}
