// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
namespace Aspose.Cells
{
    /// <summary>The columns of a worksheet by index.</summary>
    public class ColumnCollection
    {
        private readonly Cells cells;

        internal ColumnCollection(Cells cells)
        {
            this.cells = cells;
        }

        public Column this[int columnIndex] => new Column(this.cells, columnIndex);
    }

    /// <summary>One column: its width in characters and whether it is hidden.</summary>
    public class Column
    {
        private readonly Cells cells;

        internal Column(Cells cells, int index)
        {
            this.cells = cells;
            this.Index = index;
        }

        public int Index { get; }

        public double Width
        {
            get => this.cells.GetColumnWidth(this.Index);
            set => this.cells.SetColumnWidth(this.Index, value);
        }
    }
}
