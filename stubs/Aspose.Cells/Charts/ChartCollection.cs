// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Collections;
using System.Collections.Generic;

namespace Aspose.Cells.Charts
{
    /// <summary>The charts of a worksheet (kept in memory: ClosedXML writes no charts).</summary>
    public class ChartCollection : IEnumerable<Chart>
    {
        private readonly Worksheet worksheet;
        private readonly List<Chart> charts = new List<Chart>();

        internal ChartCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public int Count => this.charts.Count;

        public Chart this[int index] => this.charts[index];

        /// <summary>Adds a chart over the cell block from the upper left to the lower right cell; gives its index.</summary>
        public int Add(ChartType type, int upperLeftRow, int upperLeftColumn, int lowerRightRow, int lowerRightColumn)
        {
            this.charts.Add(new Chart(this.worksheet, type, upperLeftRow, upperLeftColumn, lowerRightRow, lowerRightColumn));
            return this.charts.Count - 1;
        }

        public IEnumerator<Chart> GetEnumerator() => this.charts.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
