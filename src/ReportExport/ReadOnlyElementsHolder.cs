/*
 * Holds one static read-only list of report elements that is shared process-wide and starts as
 * null.
 */
using System.Collections.Generic;

namespace ReportExport
{
    internal sealed class ReadOnlyElementsHolder
    {
        internal static IReadOnlyList<NormeRex.Data.Xml.BaseReportElementWithId> Elements;
    }
}
