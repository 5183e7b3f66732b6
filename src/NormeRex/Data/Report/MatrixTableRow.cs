/*
 * One titled row of a matrix table: a title and its cells in list order, with the cell list
 * starting empty rather than null.
 */
using System.Collections.Generic;

namespace NormeRex.Data.Report
{
    public class MatrixTableRow
    {
        private string _title;

        private List<Cell> _cells = new List<Cell>();

        public MatrixTableRow()
        {
        }

        public string Title
        {
            get => _title;
            set => _title = value;
        }

        public List<Cell> Cells
        {
            get => _cells;
            set => _cells = value;
        }
    }
}
