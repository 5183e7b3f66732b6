/*
 * Pairs a worksheet name with the report elements collected for that sheet, kept in the order they
 * were added.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal class WorksheetSection
    {
        internal string WorksheetName { get; set; }

        internal List<BaseReportElement> Elements { get; } = new List<BaseReportElement>();
    }
}
