// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
namespace Aspose.Cells
{
    /// <summary>The rows of a worksheet by index.</summary>
    public class RowCollection
    {
        private readonly Cells cells;

        internal RowCollection(Cells cells)
        {
            this.cells = cells;
        }

        public Row this[int rowIndex] => new Row(this.cells, rowIndex);
    }

    /// <summary>One row: its height in points and whether it is hidden.</summary>
    public class Row
    {
        private readonly Cells cells;

        internal Row(Cells cells, int index)
        {
            this.cells = cells;
            this.Index = index;
        }

        public int Index { get; }

        public double Height
        {
            get => this.cells.GetRowHeight(this.Index);
            set => this.cells.SetRowHeight(this.Index, value);
        }
    }
}
