/*
 * Abstract base whose WriteElement writes one report element into a worksheet using shared layout
 * state.
 */
using Aspose.Cells;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal abstract class ReportElementWriter
    {
        internal abstract void WriteElement(Worksheet worksheet, SheetLayoutState exportContext, BaseReportElement elementInfo);
    }
}
