/*
 * Describes a rectangular block of grid cells by its top-left row and column plus its width and
 * height in cells. The values are fixed once constructed.
 */
namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    public class CellAddress
    {
        private readonly int startRow;

        private readonly int startColumn;

        private readonly int width;

        private readonly int height;

        public CellAddress(int startRow, int startColumn, int width, int height)
        {
            this.startRow = startRow;
            this.startColumn = startColumn;
            this.width = width;
            this.height = height;
        }

        public int StartRow
        {
            get
            {
                return this.startRow;
            }
        }

        public int StartColumn
        {
            get
            {
                return this.startColumn;
            }
        }

        public int Width
        {
            get
            {
                return this.width;
            }
        }

        public int Height
        {
            get
            {
                return this.height;
            }
        }

        /// <summary>
        /// A zero in either dimension counts as empty. Negative sizes are not rejected and do not
        /// count as empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Height == 0 || Width == 0;
            }
        }

        /// <summary>
        /// A single cell spanning one row and one column; for example, Cell(3, 2) covers only row
        /// 3, column 2.
        /// </summary>
        public static CellAddress Cell(int row, int column)
        {
                return new CellAddress(row, column, 1, 1);
        }

        /// <summary>
        /// A one-row block that always starts at column 0; for example, Row(5, 4) covers columns 0
        /// to 3 of row 5.
        /// </summary>
        public static CellAddress Row(int row, int width)
        {
                return new CellAddress(row, 0, width, 1);
        }
    }
}
