using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for report converter, which converts synthetic reports to XML reports.
    /// </summary>
    public interface IReportConverter
    {
        /// <summary>
        /// Converts synthetic reports to XML reports.
        /// </summary>
        /// <param name="items">Synthetic reports.</param>
        /// <returns>XML report.</returns>
        Report Convert(IEnumerable<ITableData> items);
    }
}
