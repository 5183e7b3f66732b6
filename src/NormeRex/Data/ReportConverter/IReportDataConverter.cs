/*
 * Turns table data into a sequence of report elements.
 */
using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Data.ReportConverter {
    public interface IReportDataConverter {
        IEnumerable<BaseReportElement> Convert(ITableData data);
    }
}
