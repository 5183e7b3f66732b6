// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Aspose.Words.Drawing;
using Aspose.Words.Fields;
using Aspose.Words.Internal;
using Aspose.Words.Tables;

namespace Aspose.Words
{
    /// <summary>
    /// Writes into a document at a cursor: a paragraph and the node the cursor stands before
    /// (none: the end of the paragraph). Text is written with the builder's font.
    /// </summary>
    public class DocumentBuilder
    {
        private readonly Stack<Font> fontStack = new Stack<Font>();
        private readonly Stack<TableState> tables = new Stack<TableState>();
        private Paragraph paragraph;
        private Node cursorNode;

        public DocumentBuilder(Document doc)
        {
            this.Document = doc ?? throw new ArgumentNullException(nameof(doc));
            this.Font = new Font();
            this.RowFormat = new RowFormat();
            this.CellFormat = new CellFormat();
            this.MoveToDocumentStart();
        }

        public Document Document { get; private set; }

        public Font Font { get; private set; }

        /// <summary>The formatting of the paragraph the cursor is in.</summary>
        public ParagraphFormat ParagraphFormat
        {
            get { return this.paragraph.ParagraphFormat; }
        }

        /// <summary>The formatting given to rows that InsertCell starts.</summary>
        public RowFormat RowFormat { get; private set; }

        /// <summary>The formatting given to cells that InsertCell makes.</summary>
        public CellFormat CellFormat { get; private set; }

        public bool Bold
        {
            get { return this.Font.Bold; }
            set { this.Font.Bold = value; }
        }

        public Paragraph CurrentParagraph
        {
            get { return this.paragraph; }
        }

        public void MoveToDocumentStart()
        {
            var body = this.Document.FirstSection.Body;
            this.MoveToStart(body.Children.OfType<Paragraph>().FirstOrDefault() ?? (Paragraph)body.AppendChild(new Paragraph(this.Document)));
        }

        public void MoveToDocumentEnd()
        {
            var body = this.Document.LastSection.Body;
            var last = body.LastChild as Paragraph;
            if (last == null)
                last = (Paragraph)body.AppendChild(new Paragraph(this.Document));
            this.MoveToEnd(last);
        }

        /// <summary>Moves to the end of the primary header or footer of the cursor's section, making it when missing.</summary>
        public void MoveToHeaderFooter(HeaderFooterType headerFooterType)
        {
            var section = (Section)this.paragraph.GetAncestor(NodeType.Section) ?? this.Document.FirstSection;
            var story = section.GetHeaderFooter(headerFooterType);
            if (story == null)
                story = (HeaderFooter)section.AppendChild(new HeaderFooter(this.Document, headerFooterType));
            var last = story.Children.OfType<Paragraph>().LastOrDefault() ?? (Paragraph)story.AppendChild(new Paragraph(this.Document));
            this.MoveToEnd(last);
        }

        /// <summary>Moves to the end of a paragraph, or before an inline node.</summary>
        public void MoveTo(Node node)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            if (node is Paragraph target)
            {
                this.MoveToEnd(target);
                return;
            }

            if (node.ParentNode is Paragraph parent)
            {
                this.paragraph = parent;
                this.cursorNode = node;
                return;
            }

            if (node is CompositeNode composite && composite.GetChild(NodeType.Paragraph, 0, true) is Paragraph first)
            {
                this.MoveToStart(first);
                return;
            }

            throw new ArgumentException("The cursor can only be moved to a paragraph or to a node inside one.", nameof(node));
        }

        /// <summary>Writes text; paragraph breaks in it ("\r", "\n" or both) start new paragraphs.</summary>
        public void Write(string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));
            var parts = text.Replace("\r\n", "\r").Replace('\n', '\r').Split('\r');
            for (var i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                    this.InsertParagraphBreak();
                if (parts[i].Length > 0)
                    this.InsertInline(new Run(this.Document, parts[i]).WithFont(this.Font));
            }
        }

        /// <summary>Ends the paragraph: what follows the cursor moves to a new paragraph, where the cursor goes.</summary>
        public void Writeln()
        {
            this.InsertParagraphBreak();
        }

        public Node InsertNode(Node node)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            return this.InsertInline(node);
        }

        /// <summary>Inserts a field with the given code (e.g. "PAGE") and shown value.</summary>
        public Field InsertField(string fieldCode, string fieldValue)
        {
            var field = Field.Create(this.Document, " " + fieldCode + " ", fieldValue ?? string.Empty, this.Font);
            field.AppendTo(this.paragraph, this.cursorNode);
            return field;
        }

        /// <summary>Inserts a HYPERLINK field showing displayText, to a web address or (isBookmark) a bookmark.</summary>
        public Field InsertHyperlink(string displayText, string urlOrBookmark, bool isBookmark)
        {
            var field = (FieldHyperlink)Field.Create(this.Document, " HYPERLINK ", displayText ?? string.Empty, this.Font);
            field.IsBookmark = isBookmark;
            field.Address = urlOrBookmark;
            field.AppendTo(this.paragraph, this.cursorNode);
            return field;
        }

        public void InsertBreak(BreakType breakType)
        {
            switch (breakType)
            {
                case BreakType.LineBreak:
                    this.InsertInline(new Run(this.Document, ControlChar.LineBreak).WithFont(this.Font));
                    break;
                case BreakType.PageBreak:
                    this.InsertInline(new Run(this.Document, ControlChar.PageBreak).WithFont(this.Font));
                    break;
                case BreakType.SectionBreakNewPage:
                    this.InsertSectionBreak();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(breakType));
            }
        }

        public EditableRangeStart StartEditableRange()
        {
            var start = new EditableRangeStart(this.Document, this.Document.NextId());
            this.InsertInline(start);
            return start;
        }

        /// <summary>Closes the range that start opened.</summary>
        public EditableRangeEnd EndEditableRange(EditableRangeStart start)
        {
            if (start == null)
                throw new ArgumentNullException(nameof(start));
            start.IsClosed = true;
            var end = new EditableRangeEnd(this.Document, start.Id);
            this.InsertInline(end);
            return end;
        }

        /// <summary>Closes the last range opened that is still open.</summary>
        public EditableRangeEnd EndEditableRange()
        {
            var open = this.Document.GetChildNodes(NodeType.EditableRangeStart, true)
                .Cast<EditableRangeStart>()
                .LastOrDefault(s => !s.IsClosed);
            if (open == null)
                throw new InvalidOperationException("No editable range is open.");
            return this.EndEditableRange(open);
        }

        public void PushFont()
        {
            this.fontStack.Push(this.Font.Clone());
        }

        public void PopFont()
        {
            if (this.fontStack.Count > 0)
                this.Font = this.fontStack.Pop();
        }

        /// <summary>Starts a table before the cursor's paragraph; cells follow with InsertCell.</summary>
        public Table StartTable()
        {
            var table = new Table(this.Document);
            this.paragraph.ParentNode.InsertBefore(table, this.paragraph);
            this.tables.Push(new TableState { Table = table, After = this.paragraph });
            return table;
        }

        /// <summary>Adds a cell to the current row (starting a row when none is open) and moves into it.</summary>
        public Cell InsertCell()
        {
            var state = this.CurrentTable();
            if (state.Row == null)
            {
                state.Row = new Row(this.Document);
                CopyRowFormat(this.RowFormat, state.Row.RowFormat);
                state.Table.AppendChild(state.Row);
            }

            var cell = new Cell(this.Document);
            CopyCellFormat(this.CellFormat, cell.CellFormat);
            state.Row.AppendChild(cell);
            var first = (Paragraph)cell.AppendChild(new Paragraph(this.Document));
            this.MoveToEnd(first);
            return cell;
        }

        public Row EndRow()
        {
            var state = this.CurrentTable();
            var row = state.Row;
            if (row == null)
                throw new InvalidOperationException("No row is open.");
            state.Row = null;
            return row;
        }

        /// <summary>Ends the table; the cursor goes to the paragraph after it.</summary>
        public Table EndTable()
        {
            var state = this.CurrentTable();
            this.tables.Pop();
            this.MoveToStart(state.After);
            return state.Table;
        }

        public Shape InsertImage(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            using (var image = Image.FromStream(stream))
            {
                return this.InsertImage(image);
            }
        }

        /// <summary>Inserts a picture inline, sized from its pixels and resolution.</summary>
        public Shape InsertImage(Image image)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            var shape = new Shape(this.Document, ShapeType.Image) { WrapType = WrapType.Inline };
            ImageData.Fill(shape, image);
            this.InsertInline(shape);
            return shape;
        }

        /// <summary>
        /// Inserts HTML: MathML (a math element) becomes an equation; other markup is written as
        /// its text, with paragraph and line breaks where the markup has them.
        /// </summary>
        public void InsertHtml(string html)
        {
            if (html == null)
                throw new ArgumentNullException(nameof(html));
            var math = HtmlText.ReadMath(this.Document, html);
            if (math != null)
            {
                this.InsertInline(math);
                return;
            }

            foreach (var piece in HtmlText.ReadText(html))
            {
                if (piece == "\r")
                    this.InsertParagraphBreak();
                else if (piece == ControlChar.LineBreak)
                    this.InsertBreak(BreakType.LineBreak);
                else
                    this.InsertInline(new Run(this.Document, piece).WithFont(this.Font));
            }
        }

        private TableState CurrentTable()
        {
            if (this.tables.Count == 0)
                throw new InvalidOperationException("No table was started.");
            return this.tables.Peek();
        }

        private Node InsertInline(Node node)
        {
            this.paragraph.InsertBefore(node, this.cursorNode);
            return node;
        }

        private void InsertParagraphBreak()
        {
            var next = new Paragraph(this.Document);
            CopyParagraphFormat(this.paragraph.ParagraphFormat, next.ParagraphFormat);
            next.ParagraphFormat.PageBreakBefore = false;
            this.paragraph.ParentNode.InsertAfter(next, this.paragraph);
            this.MoveTail(this.paragraph, next);
            this.MoveToStart(next);
        }

        private void InsertSectionBreak()
        {
            var section = (Section)this.paragraph.GetAncestor(NodeType.Section);
            if (section == null || this.paragraph.ParentNode != section.Body)
                throw new InvalidOperationException("A section break can only be inserted in the main text.");
            var next = new Section(this.Document);
            var setup = section.PageSetup;
            next.PageSetup.PageWidth = setup.PageWidth;
            next.PageSetup.PageHeight = setup.PageHeight;
            next.PageSetup.SetOrientationOnly(setup.Orientation);
            next.PageSetup.TopMargin = setup.TopMargin;
            next.PageSetup.BottomMargin = setup.BottomMargin;
            next.PageSetup.LeftMargin = setup.LeftMargin;
            next.PageSetup.RightMargin = setup.RightMargin;
            section.ParentNode.InsertAfter(next, section);
            var body = (Body)next.AppendChild(new Body(this.Document));
            var first = (Paragraph)body.AppendChild(new Paragraph(this.Document));
            CopyParagraphFormat(this.paragraph.ParagraphFormat, first.ParagraphFormat);
            this.MoveTail(this.paragraph, first);
            for (var node = this.paragraph.NextSibling; node != null; node = this.paragraph.NextSibling)
                body.AppendChild(node);
            this.MoveToStart(first);
        }

        /// <summary>Moves the nodes from the cursor to the end of the paragraph into target.</summary>
        private void MoveTail(Paragraph from, Paragraph target)
        {
            if (this.cursorNode == null || this.cursorNode.ParentNode != from)
                return;
            var index = from.Children.IndexOf(this.cursorNode);
            foreach (var node in from.Children.Skip(index).ToList())
                target.AppendChild(node);
        }

        private void MoveToStart(Paragraph target)
        {
            this.paragraph = target;
            this.cursorNode = target.FirstChild;
        }

        private void MoveToEnd(Paragraph target)
        {
            this.paragraph = target;
            this.cursorNode = null;
        }

        private static void CopyParagraphFormat(ParagraphFormat from, ParagraphFormat to)
        {
            to.Alignment = from.Alignment;
            to.PageBreakBefore = from.PageBreakBefore;
            to.StyleId = from.StyleId;
        }

        private static void CopyRowFormat(RowFormat from, RowFormat to)
        {
            to.Height = from.Height;
            to.HeightRule = from.HeightRule;
            to.HeadingFormat = from.HeadingFormat;
        }

        private static void CopyCellFormat(CellFormat from, CellFormat to)
        {
            to.TopPadding = from.TopPadding;
            to.BottomPadding = from.BottomPadding;
            to.LeftPadding = from.LeftPadding;
            to.RightPadding = from.RightPadding;
            to.VerticalAlignment = from.VerticalAlignment;
            to.WrapText = from.WrapText;
            to.Orientation = from.Orientation;
            to.Width = from.Width;
            to.PreferredWidth = from.PreferredWidth;
            to.Shading.BackgroundPatternColor = from.Shading.BackgroundPatternColor;
        }

        private sealed class TableState
        {
            public Table Table;
            public Row Row;
            public Paragraph After;
        }
    }

    internal static class RunExtensions
    {
        internal static Run WithFont(this Run run, Font font)
        {
            var copy = font.Clone();
            run.Font.Name = copy.Name;
            run.Font.Size = copy.Size;
            run.Font.Bold = copy.Bold;
            run.Font.Italic = copy.Italic;
            run.Font.Color = copy.Color;
            run.Font.Underline = copy.Underline;
            run.Font.StrikeThrough = copy.StrikeThrough;
            run.Font.StyleIdentifier = copy.StyleIdentifier;
            run.Font.StyleId = copy.StyleId;
            return run;
        }
    }
}
