// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Linq;

namespace Aspose.Words.Tables
{
    /// <summary>A table: rows of cells. Its borders are single lines unless cleared.</summary>
    public class Table : CompositeNode
    {
        public Table(DocumentBase doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Table; }
        }

        public ChildNodeCollection<Row> Rows
        {
            get { return new ChildNodeCollection<Row>(this); }
        }

        public Row FirstRow
        {
            get { return this.Children.OfType<Row>().FirstOrDefault(); }
        }

        internal AutoFitBehavior AutoFitBehavior { get; private set; } = AutoFitBehavior.FixedColumnWidths;

        internal bool BordersCleared { get; private set; }

        /// <summary>
        /// Sizes the columns: to their contents, to the page (or cell) width, or to the widths the
        /// cells state. It applies when the table is saved or laid out.
        /// </summary>
        public void AutoFit(AutoFitBehavior behavior)
        {
            this.AutoFitBehavior = behavior;
        }

        /// <summary>Removes the table's borders and those of its cells.</summary>
        public void ClearBorders()
        {
            this.BordersCleared = true;
            foreach (Cell cell in this.GetChildNodes(NodeType.Cell, true))
            {
                if (cell.GetAncestor(NodeType.Table) == this)
                    cell.CellFormat.Borders.SetAll(LineStyle.None);
            }
        }
    }

    /// <summary>A table row.</summary>
    public class Row : CompositeNode
    {
        public Row(DocumentBase doc) : base(doc)
        {
            this.RowFormat = new RowFormat();
        }

        public override NodeType NodeType
        {
            get { return NodeType.Row; }
        }

        public ChildNodeCollection<Cell> Cells
        {
            get { return new ChildNodeCollection<Cell>(this); }
        }

        public RowFormat RowFormat { get; private set; }

        internal Table ParentTable
        {
            get { return this.ParentNode as Table; }
        }

        public override string GetText()
        {
            return JoinText(this) + ControlChar.Cell;
        }

        internal override void CopyStateFrom(Node source, bool isCloneChildren)
        {
            base.CopyStateFrom(source, isCloneChildren);
            this.RowFormat = this.RowFormat.Clone();
        }
    }

    /// <summary>A table cell: paragraphs (and tables) of its own.</summary>
    public class Cell : CompositeNode
    {
        public Cell(DocumentBase doc) : base(doc)
        {
            this.CellFormat = new CellFormat();
        }

        public override NodeType NodeType
        {
            get { return NodeType.Cell; }
        }

        public CellFormat CellFormat { get; private set; }

        public Paragraph FirstParagraph
        {
            get { return this.Children.OfType<Paragraph>().FirstOrDefault(); }
        }

        internal Paragraph LastParagraph
        {
            get { return this.Children.OfType<Paragraph>().LastOrDefault(); }
        }

        public Row ParentRow
        {
            get { return this.ParentNode as Row; }
        }

        public override string GetText()
        {
            return JoinText(this) + ControlChar.Cell;
        }

        internal override void CopyStateFrom(Node source, bool isCloneChildren)
        {
            base.CopyStateFrom(source, isCloneChildren);
            this.CellFormat = this.CellFormat.Clone();
        }
    }
}
