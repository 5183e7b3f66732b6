using Aspose.Cells;

namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// A column of a group table. CellCount is the number of worksheet columns it takes (the most
    /// replicates of any of its cells) and Offset the first of them, counted from the table's start.
    /// </summary>
    public class TableColumnInfo
    {
        public TableColumnInfo()
        {
            CellCount = 1;
        }

        public double? ColumnWidth { get; set; }

        public bool Autofit { get; set; }

        public GroupTableTextAlignment HeaderTextAlignment { get; set; }

        public GroupTableTextAlignment BodyTextAlignment { get; set; }

        public bool FormatAsText { get; set; }

        public int MergeColumns { get; set; }

        public BorderType BorderType { get; set; }

        public int CellCount { get; set; }

        public int Offset { get; set; }
    }
}
