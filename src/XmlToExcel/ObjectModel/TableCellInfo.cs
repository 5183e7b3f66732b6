using System.Collections.Generic;

namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// A cell of a group table: its replicate values, or a shape drawn in it.
    /// </summary>
    public class TableCellInfo
    {
        public TableCellInfo()
        {
            CellReps = new List<TableCellRepInfo>();
        }

        public TableColumnInfo ColumnInfo { get; set; }

        public List<TableCellRepInfo> CellReps { get; private set; }

        public string BackColour { get; set; }

        public string ForeColour { get; set; }

        public bool? IsTextWrapped { get; set; }

        public bool Rotate90 { get; set; }

        public TableColumnType TableColumnType { get; set; }

        public AutoShapeType AutoShapeType { get; set; }

        public string ShapeFillColour { get; set; }

        public string ShapeLineColour { get; set; }
    }
}
