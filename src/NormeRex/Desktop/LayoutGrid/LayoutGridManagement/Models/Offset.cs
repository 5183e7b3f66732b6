/*
 * A row and column position used to step through cells. NextRow and NextColumn each return a new
 * Offset moved by one and leave the original unchanged. The default value is row 0, column 0.
 */
namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    public struct Offset
    {
        private readonly int row;

        private readonly int column;

        public Offset(int row, int column)
        {
            this.row = row;
            this.column = column;
        }

        public int Row
        {
            get
            {
                return this.row;
            }
        }

        public int Column
        {
            get
            {
                return this.column;
            }
        }

        /// <summary>
        /// Advances the row only; for example, (2, 5) becomes (3, 5).
        /// </summary>
        public Offset NextRow()
        {
            return new Offset(Row + 1, Column);
        }

        /// <summary>
        /// Advances the column only; for example, (2, 5) becomes (2, 6).
        /// </summary>
        public Offset NextColumn()
        {
            return new Offset(Row, Column + 1);
        }
    }
}
