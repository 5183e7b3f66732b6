/*
 * Immutable pairing of a ReportText with the column and row where it starts; the constructor alone
 * sets the three values, which are exposed through read-only properties.
 */
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal class ReportCellPlacement
    {
        private readonly ReportText chartData;
        private readonly int startColumn;
        private readonly int startRow;

        public ReportCellPlacement(ReportText chartData, int startColumn, int startRow)
        {
            this.chartData = chartData;
            this.startColumn = startColumn;
            this.startRow = startRow;
        }

        public ReportText Data => chartData;
        public int StartColumn => startColumn;
        public int StartRow => startRow;
    }
}
