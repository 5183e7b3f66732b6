using System.Collections.Generic;

namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Group table element: its columns, an optional header row and the body rows; a cell may hold
    /// several replicates, laid out across (Horizontal) or down (Vertical).
    /// </summary>
    public class GroupTableInfo : ElementInfo
    {
        public GroupTableInfo(string id) : base(id)
        {
            Columns = new List<TableColumnInfo>();
            Rows = new List<TableRowInfo>();
        }

        public GroupTableLineStyle LineStyle { get; set; }

        public GroupTableRepOrientation RepOrientation { get; set; }

        public List<TableColumnInfo> Columns { get; private set; }

        public TableRowInfo HeaderRow { get; set; }

        public List<TableRowInfo> Rows { get; private set; }
    }
}
