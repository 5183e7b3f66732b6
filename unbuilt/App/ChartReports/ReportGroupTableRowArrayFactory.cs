/*
 * Allocates a report group table row array of the requested length, with each element starting at
 * its default.
 */
namespace App.ChartReports
{
    sealed class ReportGroupTableRowArrayFactory
    {
        internal static NormeRex.Data.Xml.ReportGroupTableRow[] CreateRows(int length) => new NormeRex.Data.Xml.ReportGroupTableRow [length];
    }
}
