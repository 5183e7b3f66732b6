// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Aspose.Words.Drawing;
using Aspose.Words.Fields;
using Aspose.Words.Math;
using Aspose.Words.Tables;
using PdfSharp.Drawing;

namespace Aspose.Words.Internal
{
    /// <summary>
    /// A simple print layout: the text flows line by line (words wrapped with PDFsharp's font
    /// measures) onto pages of each section's size; tables are laid out row by row (a row is not
    /// split), heading rows repeat on each page; headers and footers are placed on every page with
    /// their PAGE and NUMPAGES fields filled in. PdfRenderer draws the result; LayoutCollector and
    /// Document.GetPageInfo read it.
    /// </summary>
    internal sealed class PageLayout
    {
        private const double HeaderDistance = 36;
        private readonly Dictionary<Node, int> startPages = new Dictionary<Node, int>();
        private readonly XGraphics measure;
        private Page page;
        private double y;

        private PageLayout()
        {
            FontFiles.Install();
            this.measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
        }

        internal List<Page> Pages { get; } = new List<Page>();

        internal static PageLayout Run(Document doc)
        {
            var layout = new PageLayout();
            layout.LayOut(doc);
            return layout;
        }

        /// <summary>The 1-based page a node starts on, 0 when it is not in the main text.</summary>
        internal int StartPageOf(Node node)
        {
            return this.startPages.TryGetValue(node, out var index) ? index + 1 : 0;
        }

        private void LayOut(Document doc)
        {
            foreach (var section in doc.Sections)
            {
                this.NewPage(section);
                if (section.Body == null)
                    continue;
                foreach (var block in section.Body.Children)
                    this.FlowBlock(block, section);
            }

            if (this.Pages.Count == 0)
                this.NewPage(doc.FirstSection);
            this.PlaceHeadersAndFooters();
            this.measure.Dispose();
        }

        private void NewPage(Section section)
        {
            this.page = new Page(section, this.Pages.Count);
            this.Pages.Add(this.page);
            this.y = section.PageSetup.TopMargin;
        }

        private double Bottom
        {
            get { return this.page.Height - this.page.Section.PageSetup.BottomMargin; }
        }

        private double Left
        {
            get { return this.page.Section.PageSetup.LeftMargin; }
        }

        private double TextWidth
        {
            get { return this.page.Width - this.page.Section.PageSetup.LeftMargin - this.page.Section.PageSetup.RightMargin; }
        }

        private bool AtPageTop
        {
            get { return this.y <= this.page.Section.PageSetup.TopMargin + 0.01; }
        }

        private void FlowBlock(Node block, Section section)
        {
            if (block is Paragraph paragraph)
            {
                if (paragraph.ParagraphFormat.PageBreakBefore && !this.AtPageTop)
                    this.NewPage(section);
                var first = true;
                foreach (var line in this.LayOutLines(paragraph, this.TextWidth, null))
                {
                    if (this.y + line.Height > this.Bottom && !this.AtPageTop)
                        this.NewPage(section);
                    if (first)
                        this.MarkNodes(paragraph);
                    first = false;
                    this.page.Place(line.Box, this.Left, this.y);
                    this.y += line.Height;
                    if (line.PageBreakAfter)
                        this.NewPage(section);
                }
            }
            else if (block is Table table)
            {
                var heading = new List<RowBox>();
                var rows = this.LayOutTable(table, this.TextWidth);
                var started = false;
                foreach (var row in rows)
                {
                    if (this.y + row.Box.Height > this.Bottom && !this.AtPageTop)
                    {
                        this.NewPage(section);
                        foreach (var repeat in heading)
                        {
                            this.page.Place(repeat.Box.Copy(), this.Left, this.y);
                            this.y += repeat.Box.Height;
                        }
                    }

                    if (!started)
                        this.startPages[table] = this.page.Index;
                    started = true;
                    foreach (var node in row.Nodes)
                        this.startPages[node] = this.page.Index;
                    if (row.Heading)
                        heading.Add(row);
                    this.page.Place(row.Box.Copy(), this.Left, this.y);
                    this.y += row.Box.Height;
                }
            }
        }

        private void MarkNodes(CompositeNode node)
        {
            this.startPages[node] = this.page.Index;
            foreach (var child in node.Children)
                this.startPages[child] = this.page.Index;
        }

        private void PlaceHeadersAndFooters()
        {
            var total = this.Pages.Count;
            foreach (var p in this.Pages)
            {
                var fields = new FieldValues(p.Index + 1, total);
                var width = p.Width - p.Section.PageSetup.LeftMargin - p.Section.PageSetup.RightMargin;
                var header = FindStory(p.Section, HeaderFooterType.HeaderPrimary);
                if (header != null)
                    p.Place(this.LayOutStory(header, width, fields, null), p.Section.PageSetup.LeftMargin, HeaderDistance);
                var footer = FindStory(p.Section, HeaderFooterType.FooterPrimary);
                if (footer != null)
                {
                    var box = this.LayOutStory(footer, width, fields, null);
                    p.Place(box, p.Section.PageSetup.LeftMargin, p.Height - HeaderDistance - box.Height);
                }
            }
        }

        /// <summary>The section's own header or footer, else that of the nearest section before it.</summary>
        private static HeaderFooter FindStory(Section section, HeaderFooterType type)
        {
            for (Node node = section; node != null; node = node.PreviousSibling)
            {
                var story = (node as Section)?.GetHeaderFooter(type);
                if (story != null)
                    return story;
            }

            return null;
        }

        /// <summary>Lays out paragraphs and tables one under the other in a box of the given width.</summary>
        private Box LayOutStory(CompositeNode story, double width, FieldValues fields, List<Node> nodes)
        {
            var box = new Box();
            foreach (var child in story.Children)
            {
                if (child is Paragraph paragraph)
                {
                    nodes?.Add(paragraph);
                    foreach (var line in this.LayOutLines(paragraph, width, fields))
                    {
                        box.Add(line.Box, 0, box.Height);
                        box.Height += line.Height;
                    }
                }
                else if (child is Table table)
                {
                    nodes?.Add(table);
                    foreach (var row in this.LayOutTable(table, width))
                    {
                        nodes?.AddRange(row.Nodes);
                        box.Add(row.Box, 0, box.Height);
                        box.Height += row.Box.Height;
                    }
                }
            }

            return box;
        }

        private List<RowBox> LayOutTable(Table table, double width)
        {
            var columns = this.ColumnWidths(table, width);
            var result = new List<RowBox>();
            foreach (var row in table.Rows)
            {
                var rowBox = new RowBox { Heading = row.RowFormat.HeadingFormat };
                rowBox.Nodes.Add(row);
                var cells = row.Cells.ToList();
                var laid = new List<(Cell cell, double x, double width, Box content)>();
                var x = 0.0;
                for (var i = 0; i < cells.Count; i++)
                {
                    var cell = cells[i];
                    if (cell.CellFormat.HorizontalMerge == CellMerge.Previous)
                        continue;
                    var cellWidth = i < columns.Length ? columns[i] : columns.LastOrDefault();
                    for (var j = i + 1; j < cells.Count && cells[j].CellFormat.HorizontalMerge == CellMerge.Previous; j++)
                        cellWidth += j < columns.Length ? columns[j] : 0;
                    var format = cell.CellFormat;
                    rowBox.Nodes.Add(cell);
                    var content = this.LayOutStory(cell, System.Math.Max(1, cellWidth - format.LeftPadding - format.RightPadding), null, rowBox.Nodes);
                    laid.Add((cell, x, cellWidth, content));
                    x += cellWidth;
                }

                var height = laid.Select(l => l.content.Height + l.cell.CellFormat.TopPadding + l.cell.CellFormat.BottomPadding).DefaultIfEmpty(0).Max();
                if (row.RowFormat.HeightRule == HeightRule.Exactly && row.RowFormat.Height > 0)
                    height = row.RowFormat.Height;
                else if (row.RowFormat.HeightRule == HeightRule.AtLeast)
                    height = System.Math.Max(height, row.RowFormat.Height);
                var box = rowBox.Box;
                box.Height = height;
                foreach (var (cell, cx, cw, content) in laid)
                {
                    var format = cell.CellFormat;
                    if (!format.Shading.BackgroundPatternColor.IsEmpty)
                        box.Ops.Add(new FillOp { X = cx, Y = 0, Width = cw, Height = height, Color = format.Shading.BackgroundPatternColor });
                    var free = height - format.TopPadding - format.BottomPadding - content.Height;
                    var offset = format.VerticalAlignment == CellVerticalAlignment.Center ? free / 2 : format.VerticalAlignment == CellVerticalAlignment.Bottom ? free : 0;
                    box.Add(content, cx + format.LeftPadding, format.TopPadding + System.Math.Max(0, offset));
                    AddBorder(box, table, format.Borders.Top, cx, 0, cx + cw, 0);
                    AddBorder(box, table, format.Borders.Bottom, cx, height, cx + cw, height);
                    AddBorder(box, table, format.Borders.Left, cx, 0, cx, height);
                    AddBorder(box, table, format.Borders.Right, cx + cw, 0, cx + cw, height);
                }

                result.Add(rowBox);
            }

            return result;
        }

        private static void AddBorder(Box box, Table table, Border border, double x1, double y1, double x2, double y2)
        {
            var style = border.IsSet ? border.LineStyle : table.BordersCleared ? LineStyle.None : LineStyle.Single;
            if (style == LineStyle.None)
                return;
            box.Ops.Add(new LineOp
            {
                X = x1, Y = y1, X2 = x2 - x1, Y2 = y2 - y1,
                Width = style == LineStyle.Thick ? 1.5 : 0.5,
                Dotted = style == LineStyle.Dot,
                Color = System.Drawing.Color.Black,
            });
        }

        /// <summary>Column widths: as the cells state them, else shared out (or fitted to the contents).</summary>
        private double[] ColumnWidths(Table table, double width)
        {
            var count = table.Rows.Select(r => r.Cells.Count).DefaultIfEmpty(1).Max();
            count = System.Math.Max(count, 1);
            var widths = new double[count];
            var stated = new bool[count];
            foreach (var row in table.Rows)
            {
                var cells = row.Cells.ToList();
                for (var i = 0; i < cells.Count; i++)
                {
                    if (stated[i])
                        continue;
                    var format = cells[i].CellFormat;
                    if (format.Width > 0)
                        widths[i] = format.Width;
                    else if (format.PreferredWidth.Kind == PreferredWidthKind.Points)
                        widths[i] = format.PreferredWidth.Value;
                    else if (format.PreferredWidth.Kind == PreferredWidthKind.Percent)
                        widths[i] = width * format.PreferredWidth.Value / 100;
                    else
                        continue;
                    stated[i] = true;
                }
            }

            if (table.AutoFitBehavior == AutoFitBehavior.AutoFitToContents)
            {
                for (var i = 0; i < count; i++)
                {
                    if (!stated[i])
                        widths[i] = this.ContentWidth(table, i);
                }
            }
            else
            {
                var free = System.Math.Max(0, width - widths.Where((w, i) => stated[i]).Sum());
                var open = stated.Count(s => !s);
                for (var i = 0; i < count; i++)
                {
                    if (!stated[i])
                        widths[i] = open > 0 ? free / open : 0;
                }
            }

            var total = widths.Sum();
            var target = table.AutoFitBehavior == AutoFitBehavior.AutoFitToWindow ? width : System.Math.Min(total, width);
            if (total > 0 && System.Math.Abs(total - target) > 0.01)
            {
                for (var i = 0; i < count; i++)
                    widths[i] *= target / total;
            }

            return widths;
        }

        /// <summary>The widest unwrapped paragraph of a column's cells, with the cell paddings.</summary>
        private double ContentWidth(Table table, int column)
        {
            var widest = 12.0;
            foreach (var row in table.Rows)
            {
                if (column >= row.Cells.Count)
                    continue;
                var cell = row.Cells[column];
                if (cell.CellFormat.HorizontalMerge != CellMerge.None)
                    continue;
                foreach (var paragraph in cell.Children.OfType<Paragraph>())
                {
                    var lines = this.LayOutLines(paragraph, 100000, null);
                    var lineWidth = lines.Select(l => l.Width).DefaultIfEmpty(0).Max();
                    widest = System.Math.Max(widest, lineWidth + cell.CellFormat.LeftPadding + cell.CellFormat.RightPadding + 1);
                }

                foreach (var inner in cell.Children.OfType<Table>())
                    widest = System.Math.Max(widest, this.ColumnWidths(inner, 100000).Sum() + cell.CellFormat.LeftPadding + cell.CellFormat.RightPadding);
            }

            return widest;
        }

        /// <summary>Breaks a paragraph into lines of at most the given width.</summary>
        private List<Line> LayOutLines(Paragraph paragraph, double width, FieldValues fields)
        {
            var items = this.Items(paragraph, fields);
            var lines = new List<Line>();
            var current = new Line();
            var defaultFont = paragraph.Children.OfType<Run>().Select(r => r.Font).FirstOrDefault() ?? new Font();

            void Finish(bool pageBreak)
            {
                if (current.Items.Count == 0)
                    current.Height = this.XFontOf(defaultFont).GetHeight();
                current.PageBreakAfter = pageBreak;
                lines.Add(current);
                current = new Line();
            }

            foreach (var item in items)
            {
                if (item.Break != null)
                {
                    Finish(item.Break == "\f");
                    continue;
                }

                if (item.Floating != null)
                {
                    current.Floating.Add(item.Floating);
                    continue;
                }

                if (current.Width + item.Width > width && current.Items.Count > 0 && !item.IsSpace)
                {
                    current.TrimTrailingSpace();
                    Finish(false);
                }

                if (item.Width > width && item.Text != null && item.Text.Length > 1)
                {
                    foreach (var piece in this.SplitWide(item, width))
                    {
                        if (current.Width + piece.Width > width && current.Items.Count > 0)
                            Finish(false);
                        current.Add(piece);
                    }

                    continue;
                }

                if (item.IsSpace && current.Items.Count == 0 && lines.Count > 0)
                    continue;
                current.Add(item);
            }

            current.TrimTrailingSpace();
            Finish(false);
            foreach (var line in lines)
                line.Arrange(paragraph.ParagraphFormat.Alignment, width, this);
            return lines;
        }

        private IEnumerable<Item> SplitWide(Item item, double width)
        {
            var start = 0;
            while (start < item.Text.Length)
            {
                var length = 1;
                while (start + length < item.Text.Length && this.Measure(item.Text.Substring(start, length + 1), item.Font) <= width)
                    length++;
                var text = item.Text.Substring(start, length);
                yield return new Item { Text = text, Font = item.Font, Width = this.Measure(text, item.Font), Height = item.Height };
                start += length;
            }
        }

        /// <summary>The pieces a paragraph is made of: words, spaces, breaks, pictures and shapes.</summary>
        private List<Item> Items(Paragraph paragraph, FieldValues fields)
        {
            var items = new List<Item>();
            var depth = 0;
            var inCode = false;
            var code = new System.Text.StringBuilder();
            var skipResult = false;
            foreach (var child in paragraph.Children)
            {
                switch (child)
                {
                    case FieldStart _:
                        depth++;
                        inCode = true;
                        code.Clear();
                        break;
                    case FieldSeparator _:
                        inCode = false;
                        var value = fields?.ValueOf(code.ToString());
                        skipResult = value != null;
                        if (value != null)
                            this.AddText(items, value, (child.PreviousSibling as Run)?.Font ?? new Font());
                        break;
                    case FieldEnd _:
                        depth = System.Math.Max(0, depth - 1);
                        inCode = false;
                        skipResult = false;
                        break;
                    case Run run:
                        if (inCode)
                            code.Append(run.Text);
                        else if (!skipResult)
                            this.AddText(items, run.Text, run.Font);
                        break;
                    case OfficeMath math:
                        this.AddText(items, math.LinearText, (child.PreviousSibling as Run)?.Font ?? new Font());
                        break;
                    case Shape shape:
                        if (shape.IsInline)
                            items.Add(new Item { Shape = shape, Width = shape.Width, Height = shape.Height });
                        else
                            items.Add(new Item { Floating = shape });
                        break;
                }
            }

            return items;
        }

        private void AddText(List<Item> items, string text, Font font)
        {
            var word = new System.Text.StringBuilder();

            void Flush()
            {
                if (word.Length == 0)
                    return;
                var piece = word.ToString();
                items.Add(new Item { Text = piece, Font = font, Width = this.Measure(piece, font), Height = this.XFontOf(font).GetHeight() });
                word.Clear();
            }

            foreach (var c in text)
            {
                switch (c)
                {
                    case '\v':
                    case '\r':
                    case '\n':
                    case '\f':
                        Flush();
                        items.Add(new Item { Break = c == '\f' ? "\f" : "\n" });
                        break;
                    case ' ':
                    case '\t':
                        Flush();
                        var space = c == '\t' ? "    " : " ";
                        items.Add(new Item { Text = space, Font = font, IsSpace = true, Width = this.Measure(space, font), Height = this.XFontOf(font).GetHeight() });
                        break;
                    default:
                        word.Append(c);
                        break;
                }
            }

            Flush();
        }

        private readonly Dictionary<string, XFont> fonts = new Dictionary<string, XFont>();

        internal XFont XFontOf(Font font)
        {
            var size = font.Size > 0 ? font.Size : 12;
            var key = string.Concat(font.Name, "|", size.ToString(CultureInfo.InvariantCulture), "|", font.Bold, "|", font.Italic);
            if (!this.fonts.TryGetValue(key, out var result))
            {
                var style = (font.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (font.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
                result = new XFont(string.IsNullOrEmpty(font.Name) ? "Times New Roman" : font.Name, size, style);
                this.fonts[key] = result;
            }

            return result;
        }

        private double Measure(string text, Font font)
        {
            return this.measure.MeasureString(text, this.XFontOf(font)).Width;
        }

        internal sealed class Page
        {
            internal Page(Section section, int index)
            {
                this.Section = section;
                this.Index = index;
                this.Width = section.PageSetup.PageWidth;
                this.Height = section.PageSetup.PageHeight;
            }

            internal Section Section { get; private set; }

            internal int Index { get; private set; }

            internal double Width { get; private set; }

            internal double Height { get; private set; }

            internal List<Op> Ops { get; } = new List<Op>();

            internal void Place(Box box, double x, double y)
            {
                foreach (var op in box.Ops)
                {
                    op.X += x;
                    op.Y += y;
                    this.Ops.Add(op);
                }
            }
        }

        /// <summary>Drawing operations in the box's own coordinates (points, y downwards).</summary>
        internal sealed class Box
        {
            internal List<Op> Ops { get; } = new List<Op>();

            internal double Height { get; set; }

            internal void Add(Box inner, double x, double y)
            {
                foreach (var op in inner.Ops)
                {
                    op.X += x;
                    op.Y += y;
                    this.Ops.Add(op);
                }
            }

            internal Box Copy()
            {
                var copy = new Box { Height = this.Height };
                copy.Ops.AddRange(this.Ops.Select(o => o.Copy()));
                return copy;
            }
        }

        private sealed class RowBox
        {
            internal Box Box { get; } = new Box();

            internal bool Heading { get; set; }

            internal List<Node> Nodes { get; } = new List<Node>();
        }

        private sealed class Item
        {
            internal string Text;
            internal Font Font;
            internal double Width;
            internal double Height;
            internal bool IsSpace;
            internal string Break;
            internal Shape Shape;
            internal Shape Floating;
        }

        private sealed class Line
        {
            internal List<Item> Items { get; } = new List<Item>();

            internal List<Shape> Floating { get; } = new List<Shape>();

            internal double Width { get; private set; }

            internal double Height { get; set; }

            internal bool PageBreakAfter { get; set; }

            internal Box Box { get; } = new Box();

            internal void Add(Item item)
            {
                this.Items.Add(item);
                this.Width += item.Width;
                this.Height = System.Math.Max(this.Height, item.Height);
            }

            internal void TrimTrailingSpace()
            {
                while (this.Items.Count > 0 && this.Items[this.Items.Count - 1].IsSpace)
                {
                    this.Width -= this.Items[this.Items.Count - 1].Width;
                    this.Items.RemoveAt(this.Items.Count - 1);
                }
            }

            /// <summary>Places the pieces along the line (aligned as the paragraph says), bottoms lined up.</summary>
            internal void Arrange(ParagraphAlignment alignment, double width, PageLayout layout)
            {
                var x = alignment == ParagraphAlignment.Center ? (width - this.Width) / 2 : alignment == ParagraphAlignment.Right ? width - this.Width : 0;
                x = System.Math.Max(0, x);
                this.Box.Height = this.Height;
                foreach (var item in this.Items)
                {
                    var top = this.Height - item.Height;
                    if (item.Shape != null)
                        this.Box.Ops.Add(new ShapeOp { X = x, Y = top, Width = item.Width, Height = item.Height, Shape = item.Shape });
                    else if (!item.IsSpace || item.Font.ShownUnderline || item.Font.StrikeThrough)
                        this.Box.Ops.Add(new TextOp { X = x, Y = top, Text = item.Text, Font = layout.XFontOf(item.Font), Source = item.Font, Width = item.Width, Height = item.Height });
                    x += item.Width;
                }

                foreach (var shape in this.Floating)
                    this.Box.Ops.Add(new FloatingOp { X = 0, Y = 0, Shape = shape });
            }
        }

        /// <summary>Values of the page fields in a header or footer.</summary>
        private sealed class FieldValues
        {
            private readonly int pageNumber;
            private readonly int pageCount;

            internal FieldValues(int pageNumber, int pageCount)
            {
                this.pageNumber = pageNumber;
                this.pageCount = pageCount;
            }

            internal string ValueOf(string code)
            {
                var name = code.Trim().Split(' ').FirstOrDefault()?.ToUpperInvariant();
                if (name == "PAGE")
                    return this.pageNumber.ToString(CultureInfo.InvariantCulture);
                if (name == "NUMPAGES")
                    return this.pageCount.ToString(CultureInfo.InvariantCulture);
                return null;
            }
        }
    }

    internal abstract class Op
    {
        internal double X;
        internal double Y;

        internal Op Copy()
        {
            return (Op)this.MemberwiseClone();
        }
    }

    internal sealed class TextOp : Op
    {
        internal string Text;
        internal XFont Font;
        internal Font Source;
        internal double Width;
        internal double Height;
    }

    internal sealed class LineOp : Op
    {
        internal double X2;
        internal double Y2;
        internal double Width;
        internal bool Dotted;
        internal System.Drawing.Color Color;
    }

    internal sealed class FillOp : Op
    {
        internal double Width;
        internal double Height;
        internal System.Drawing.Color Color;
    }

    internal sealed class ShapeOp : Op
    {
        internal double Width;
        internal double Height;
        internal Shape Shape;
    }

    /// <summary>A shape placed on the page rather than in the line (e.g. a watermark).</summary>
    internal sealed class FloatingOp : Op
    {
        internal Shape Shape;
    }
}
