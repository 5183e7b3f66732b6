/*
 * Adds a helper that builds header cells with the given text and auto-fit switched on and marked
 * as specified.
 */
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders {
    abstract class HeaderTableConverterBase<T> : ReportConverterBase<T> where T : ITableData {
        protected TableHeaderCell CreateHeaderCell(string value) {
            return new TableHeaderCell { Value = value, AutoFit = true, AutoFitSpecified = true };
        }
    }
}
