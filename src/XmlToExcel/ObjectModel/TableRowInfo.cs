using System.Collections.Generic;
using Aspose.Cells;

namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// A row of a group table (the header or a body row). RowSpan is the number of worksheet rows
    /// it takes when replicates are laid out vertically.
    /// </summary>
    public class TableRowInfo
    {
        public TableRowInfo(string backColour, string foreColour, double? height)
        {
            BackColour = backColour;
            ForeColour = foreColour;
            Height = height;
            TableCells = new List<TableCellInfo>();
            RowSpan = 1;
        }

        public List<TableCellInfo> TableCells { get; private set; }

        public string BackColour { get; set; }

        public string ForeColour { get; set; }

        public double? Height { get; set; }

        public bool IsBold { get; set; }

        public bool IsHeader { get; set; }

        public bool? IsTextWrapped { get; set; }

        public BorderType BorderType { get; set; }

        public int RowSpan { get; set; }
    }
}
