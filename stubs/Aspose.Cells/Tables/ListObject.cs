// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Aspose.Cells.Tables
{
    /// <summary>The tables (list objects) of a worksheet, made into ClosedXML tables when the workbook is saved.</summary>
    public class ListObjectCollection
    {
        private readonly Worksheet worksheet;
        private readonly List<ListObject> tables = new List<ListObject>();

        internal ListObjectCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public ListObject this[int index] => this.tables[index];

        /// <summary>Adds a table over the area (zero-based, inclusive); gives its index.</summary>
        public int Add(int startRow, int startColumn, int endRow, int endColumn, bool hasHeaders)
        {
            this.tables.Add(new ListObject(this.worksheet, startRow, startColumn, endRow, endColumn, hasHeaders));
            return this.tables.Count - 1;
        }

        internal void Flush()
        {
            foreach (var table in this.tables)
                table.Flush();
        }
    }

    /// <summary>A table over a block of cells with a table style.</summary>
    public class ListObject
    {
        private readonly Worksheet worksheet;
        private readonly CellArea area;
        private IXLTable written;

        internal ListObject(Worksheet worksheet, int startRow, int startColumn, int endRow, int endColumn, bool hasHeaders)
        {
            this.worksheet = worksheet;
            this.area = CellArea.CreateCellArea(startRow, startColumn, endRow, endColumn);
            this.ShowHeaderRow = hasHeaders;
        }

        public TableStyleType TableStyleType { get; set; } = TableStyleType.TableStyleMedium2;

        public bool ShowHeaderRow { get; set; }

        internal void Flush()
        {
            if (this.written == null)
            {
                var range = this.worksheet.XL.Range(this.area.StartRow + 1, this.area.StartColumn + 1, this.area.EndRow + 1, this.area.EndColumn + 1);
                this.written = range.CreateTable();
            }

            this.written.Theme = XLTableTheme.FromName(this.TableStyleType.ToString());
            this.written.ShowHeaderRow = this.ShowHeaderRow;
        }
    }

    public enum TableStyleType
    {
        TableStyleMedium1,
        TableStyleMedium2,
        TableStyleMedium4,
        TableStyleMedium7,
        TableStyleMedium22,
        TableStyleMedium28,
    }
}
