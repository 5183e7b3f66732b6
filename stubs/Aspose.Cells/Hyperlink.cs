// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>The hyperlinks of a worksheet, written into the ClosedXML cells.</summary>
    public class HyperlinkCollection
    {
        private readonly Worksheet worksheet;
        private readonly List<Hyperlink> links = new List<Hyperlink>();

        internal HyperlinkCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Hyperlink this[int index] => this.links[index];

        /// <summary>Links the cell (and the area below and right of it) to the address; gives the link's index.</summary>
        public int Add(string cellName, int totalRows, int totalColumns, string address)
        {
            CellsHelper.CellNameToIndex(cellName, out int row, out int column);
            var range = this.worksheet.XL.Range(row + 1, column + 1, row + System.Math.Max(totalRows, 1), column + System.Math.Max(totalColumns, 1));
            var link = new XLHyperlink(address);
            range.FirstCell().SetHyperlink(link);
            this.links.Add(new Hyperlink(this.worksheet, row, column, link));
            this.worksheet.Cells.Touch();
            return this.links.Count - 1;
        }
    }

    /// <summary>One hyperlink: the text shown in its cell and its tooltip (a picture's link has no cell).</summary>
    public class Hyperlink
    {
        private readonly Worksheet worksheet;
        private readonly int row;
        private readonly int column;
        private readonly XLHyperlink link;

        internal Hyperlink(Worksheet worksheet, int row, int column, XLHyperlink link)
        {
            this.worksheet = worksheet;
            this.row = row;
            this.column = column;
            this.link = link;
        }

        internal Hyperlink(string address)
        {
            this.link = new XLHyperlink(address);
        }

        public string TextToDisplay
        {
            get => this.worksheet?.Cells[this.row, this.column].StringValue;
            set => this.worksheet?.Cells[this.row, this.column].PutValue(value);
        }

        public string ScreenTip
        {
            get => this.link.Tooltip;
            set => this.link.Tooltip = value;
        }
    }
}
