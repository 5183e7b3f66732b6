/*
 * Pairs a cell's place in the grid, given as a CellAddress span, with its content and style, given
 * as CellData. Both are fixed at construction and exposed read-only.
 */
namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    public class Cell
    {
        private readonly CellAddress address;

        private readonly CellData data;

        public Cell(CellAddress address, CellData data)
        {
            this.address = address;
            this.data = data;
        }

        public CellAddress Address
        {
            get
            {
                return this.address;
            }
        }

        public CellData Data
        {
            get
            {
                return this.data;
            }
        }
    }
}
