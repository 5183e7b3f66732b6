// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Aspose.Words.Drawing;
using Aspose.Words.Fields;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using M = DocumentFormat.OpenXml.Math;
using Tables = Aspose.Words.Tables;
using WParagraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using WRun = DocumentFormat.OpenXml.Wordprocessing.Run;
using WTable = DocumentFormat.OpenXml.Wordprocessing.Table;
using WRow = DocumentFormat.OpenXml.Wordprocessing.TableRow;
using WCell = DocumentFormat.OpenXml.Wordprocessing.TableCell;
using WComment = DocumentFormat.OpenXml.Wordprocessing.Comment;
using WHyperlink = DocumentFormat.OpenXml.Wordprocessing.Hyperlink;
using WDrawing = DocumentFormat.OpenXml.Wordprocessing.Drawing;
using WShading = DocumentFormat.OpenXml.Wordprocessing.Shading;
using WColor = DocumentFormat.OpenXml.Wordprocessing.Color;
using WUnderline = DocumentFormat.OpenXml.Wordprocessing.Underline;
using Color = System.Drawing.Color;

namespace Aspose.Words.Internal
{
    /// <summary>
    /// Reads a .docx with DocumentFormat.OpenXml into the node tree: sections (page setup, primary
    /// header and footer), paragraphs, runs with their formatting, fields, hyperlinks, comments,
    /// tables and inline pictures. The styles and numbering parts are kept for saving.
    /// </summary>
    internal static class DocxReader
    {
        internal static void Read(Stream stream, Document doc)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            using (var word = WordprocessingDocument.Open(copy, false))
            {
                var main = word.MainDocumentPart ?? throw new InvalidDataException("The file is not a Word document.");
                doc.StylesXml = main.StyleDefinitionsPart?.Styles?.OuterXml;
                if (main.NumberingDefinitionsPart?.Numbering != null)
                    doc.Numbering = new Lists.NumberingDefinitions(main.NumberingDefinitionsPart.Numbering.OuterXml);
                new Reader(doc, main).Read();
            }
        }

        private sealed class Reader
        {
            private readonly Document doc;
            private readonly MainDocumentPart main;
            private readonly Dictionary<string, WComment> comments = new Dictionary<string, WComment>();

            internal Reader(Document doc, MainDocumentPart main)
            {
                this.doc = doc;
                this.main = main;
                var part = main.WordprocessingCommentsPart;
                if (part?.Comments != null)
                {
                    foreach (var comment in part.Comments.Elements<WComment>())
                    {
                        if (comment.Id?.Value != null)
                            this.comments[comment.Id.Value] = comment;
                    }
                }
            }

            internal void Read()
            {
                var section = this.NewSection();
                var body = this.main.Document?.Body;
                if (body != null)
                {
                    foreach (var element in body.ChildElements)
                    {
                        if (element is SectionProperties last)
                        {
                            this.ApplySection(section, last);
                            continue;
                        }

                        this.ReadBlock(element, section.Body, this.main);
                        var properties = (element as WParagraph)?.ParagraphProperties?.SectionProperties;
                        if (properties != null)
                        {
                            this.ApplySection(section, properties);
                            section = this.NewSection();
                        }
                    }
                }

                foreach (var s in this.doc.Sections)
                {
                    if (!s.Body.HasChildNodes)
                        s.Body.AppendChild(new Paragraph(this.doc));
                }
            }

            private Section NewSection()
            {
                var section = (Section)this.doc.AppendChild(new Section(this.doc));
                section.AppendChild(new Body(this.doc));
                return section;
            }

            private void ApplySection(Section section, SectionProperties properties)
            {
                var setup = section.PageSetup;
                var size = properties.GetFirstChild<PageSize>();
                if (size != null)
                {
                    if (size.Width != null)
                        setup.PageWidth = size.Width.Value / 20.0;
                    if (size.Height != null)
                        setup.PageHeight = size.Height.Value / 20.0;
                    setup.SetOrientationOnly(size.Orient != null && size.Orient.Value == PageOrientationValues.Landscape ? Orientation.Landscape : Orientation.Portrait);
                }

                var margin = properties.GetFirstChild<PageMargin>();
                if (margin != null)
                {
                    if (margin.Top != null)
                        setup.TopMargin = System.Math.Abs(margin.Top.Value) / 20.0;
                    if (margin.Bottom != null)
                        setup.BottomMargin = System.Math.Abs(margin.Bottom.Value) / 20.0;
                    if (margin.Left != null)
                        setup.LeftMargin = margin.Left.Value / 20.0;
                    if (margin.Right != null)
                        setup.RightMargin = margin.Right.Value / 20.0;
                }

                foreach (var reference in properties.Elements<HeaderReference>().Where(r => IsDefault(r.Type)))
                {
                    if (this.main.GetPartById(reference.Id) is HeaderPart part && part.Header != null)
                        this.ReadStory(part.Header, section.AppendChild(new HeaderFooter(this.doc, HeaderFooterType.HeaderPrimary)), part);
                }

                foreach (var reference in properties.Elements<FooterReference>().Where(r => IsDefault(r.Type)))
                {
                    if (this.main.GetPartById(reference.Id) is FooterPart part && part.Footer != null)
                        this.ReadStory(part.Footer, section.AppendChild(new HeaderFooter(this.doc, HeaderFooterType.FooterPrimary)), part);
                }
            }

            private static bool IsDefault(EnumValue<HeaderFooterValues> type)
            {
                return type == null || type.Value == HeaderFooterValues.Default;
            }

            private void ReadStory(OpenXmlElement source, Node target, OpenXmlPart part)
            {
                foreach (var element in source.ChildElements)
                    this.ReadBlock(element, (CompositeNode)target, part);
            }

            private void ReadBlock(OpenXmlElement element, CompositeNode target, OpenXmlPart part)
            {
                switch (element)
                {
                    case WParagraph paragraph:
                        target.AppendChild(this.ReadParagraph(paragraph, part));
                        break;
                    case WTable table:
                        target.AppendChild(this.ReadTable(table, part));
                        break;
                    case SdtBlock block:
                        var content = block.SdtContentBlock;
                        if (content != null)
                            this.ReadStory(content, target, part);
                        break;
                }
            }

            private Paragraph ReadParagraph(WParagraph source, OpenXmlPart part)
            {
                var paragraph = new Paragraph(this.doc);
                var properties = source.ParagraphProperties;
                if (properties != null)
                {
                    var format = paragraph.ParagraphFormat;
                    format.StyleId = properties.ParagraphStyleId?.Val?.Value;
                    format.PageBreakBefore = properties.PageBreakBefore != null && (properties.PageBreakBefore.Val == null || properties.PageBreakBefore.Val.Value);
                    var justification = properties.Justification?.Val;
                    if (justification != null)
                    {
                        if (justification.Value == JustificationValues.Center)
                            format.Alignment = ParagraphAlignment.Center;
                        else if (justification.Value == JustificationValues.Right || justification.Value == JustificationValues.End)
                            format.Alignment = ParagraphAlignment.Right;
                    }

                    var numbering = properties.NumberingProperties;
                    if (numbering?.NumberingId?.Val != null)
                    {
                        format.NumberingId = numbering.NumberingId.Val.Value;
                        format.NumberingLevel = numbering.NumberingLevelReference?.Val?.Value ?? 0;
                    }
                }

                this.ReadInline(source, paragraph, part);
                return paragraph;
            }

            private void ReadInline(OpenXmlElement source, Paragraph paragraph, OpenXmlPart part)
            {
                foreach (var element in source.ChildElements)
                {
                    switch (element)
                    {
                        case WRun run:
                            this.ReadRun(run, paragraph, part);
                            break;
                        case WHyperlink link:
                            var address = link.Id?.Value != null
                                ? part.HyperlinkRelationships.FirstOrDefault(r => r.Id == link.Id.Value)?.Uri?.OriginalString
                                : null;
                            var code = address != null
                                ? " HYPERLINK " + Field.Quote(address) + " "
                                : " HYPERLINK \\l " + Field.Quote(link.Anchor?.Value) + " ";
                            paragraph.AppendChild(new FieldStart(this.doc));
                            paragraph.AppendChild(new Run(this.doc, code));
                            paragraph.AppendChild(new FieldSeparator(this.doc));
                            this.ReadInline(link, paragraph, part);
                            paragraph.AppendChild(new FieldEnd(this.doc));
                            break;
                        case SimpleField field:
                            paragraph.AppendChild(new FieldStart(this.doc));
                            paragraph.AppendChild(new Run(this.doc, " " + (field.Instruction?.Value ?? string.Empty).Trim() + " "));
                            paragraph.AppendChild(new FieldSeparator(this.doc));
                            this.ReadInline(field, paragraph, part);
                            paragraph.AppendChild(new FieldEnd(this.doc));
                            break;
                        case M.OfficeMath math:
                            paragraph.AppendChild(new Math.OfficeMath(this.doc, null, math.InnerText));
                            break;
                        case M.Paragraph mathParagraph:
                            paragraph.AppendChild(new Math.OfficeMath(this.doc, null, mathParagraph.InnerText));
                            break;
                        case SdtRun sdt:
                            if (sdt.SdtContentRun != null)
                                this.ReadInline(sdt.SdtContentRun, paragraph, part);
                            break;
                        case InsertedRun inserted:
                            this.ReadInline(inserted, paragraph, part);
                            break;
                        case CustomXmlRun custom:
                            this.ReadInline(custom, paragraph, part);
                            break;
                    }
                }
            }

            private void ReadRun(WRun source, Paragraph paragraph, OpenXmlPart part)
            {
                var font = ReadFont(source.RunProperties);
                Run current = null;

                void AddText(string text)
                {
                    if (current == null)
                    {
                        current = new Run(this.doc);
                        CopyFont(font, current.Font);
                        paragraph.AppendChild(current);
                    }

                    current.Text += text;
                }

                foreach (var element in source.ChildElements)
                {
                    switch (element)
                    {
                        case Text text:
                            AddText(text.Text);
                            break;
                        case FieldCode code:
                            AddText(code.Text);
                            break;
                        case TabChar _:
                            AddText("\t");
                            break;
                        case Break lineBreak:
                            AddText(lineBreak.Type != null && lineBreak.Type.Value == BreakValues.Page ? ControlChar.PageBreak : ControlChar.LineBreak);
                            break;
                        case CarriageReturn _:
                            AddText(ControlChar.LineBreak);
                            break;
                        case FieldChar fieldChar:
                            current = null;
                            var type = fieldChar.FieldCharType?.Value;
                            if (type == FieldCharValues.Begin)
                                paragraph.AppendChild(new FieldStart(this.doc));
                            else if (type == FieldCharValues.Separate)
                                paragraph.AppendChild(new FieldSeparator(this.doc));
                            else if (type == FieldCharValues.End)
                                paragraph.AppendChild(new FieldEnd(this.doc));
                            break;
                        case CommentReference reference:
                            current = null;
                            if (reference.Id?.Value != null && this.comments.TryGetValue(reference.Id.Value, out var comment))
                                paragraph.AppendChild(this.ReadComment(comment));
                            break;
                        case WDrawing drawing:
                            current = null;
                            var shape = this.ReadPicture(drawing, part);
                            if (shape != null)
                                paragraph.AppendChild(shape);
                            break;
                    }
                }
            }

            private Comment ReadComment(WComment source)
            {
                var comment = new Comment(this.doc, source.Author?.Value, source.Initials?.Value, source.Date?.Value ?? DateTime.Now);
                foreach (var paragraph in source.Elements<WParagraph>())
                    comment.AppendChild(this.ReadParagraph(paragraph, this.main.WordprocessingCommentsPart));
                return comment;
            }

            private Shape ReadPicture(WDrawing drawing, OpenXmlPart part)
            {
                var blip = drawing.Descendants<A.Blip>().FirstOrDefault();
                if (blip?.Embed?.Value == null || !(part.GetPartById(blip.Embed.Value) is ImagePart image))
                    return null;
                var shape = new Shape(this.doc, ShapeType.Image) { WrapType = drawing.Inline != null ? WrapType.Inline : WrapType.None };
                using (var stream = image.GetStream())
                using (var picture = Image.FromStream(stream))
                    ImageData.Fill(shape, picture);
                var extent = drawing.Descendants<DW.Extent>().FirstOrDefault();
                if (extent?.Cx != null && extent.Cy != null)
                {
                    shape.Width = extent.Cx.Value / 12700.0;
                    shape.Height = extent.Cy.Value / 12700.0;
                }

                shape.Name = drawing.Descendants<DW.DocProperties>().FirstOrDefault()?.Name?.Value;
                return shape;
            }

            private Tables.Table ReadTable(WTable source, OpenXmlPart part)
            {
                var table = new Tables.Table(this.doc);
                var layout = source.GetFirstChild<TableProperties>()?.TableLayout?.Type;
                table.AutoFit(layout != null && layout.Value == TableLayoutValues.Fixed ? Tables.AutoFitBehavior.FixedColumnWidths : Tables.AutoFitBehavior.AutoFitToContents);
                foreach (var sourceRow in source.Elements<WRow>())
                {
                    var row = (Tables.Row)table.AppendChild(new Tables.Row(this.doc));
                    var rowProperties = sourceRow.TableRowProperties;
                    var height = rowProperties?.GetFirstChild<TableRowHeight>();
                    if (height?.Val != null)
                    {
                        row.RowFormat.Height = height.Val.Value / 20.0;
                        row.RowFormat.HeightRule = height.HeightType != null && height.HeightType.Value == HeightRuleValues.Exact ? HeightRule.Exactly : HeightRule.AtLeast;
                    }

                    row.RowFormat.HeadingFormat = rowProperties?.GetFirstChild<TableHeader>() != null;
                    foreach (var sourceCell in sourceRow.Elements<WCell>())
                    {
                        var cell = (Tables.Cell)row.AppendChild(new Tables.Cell(this.doc));
                        var span = this.ReadCellFormat(sourceCell.TableCellProperties, cell.CellFormat);
                        this.ReadStory(sourceCell, cell, part);
                        if (!cell.HasChildNodes)
                            cell.AppendChild(new Paragraph(this.doc));
                        if (span > 1)
                        {
                            cell.CellFormat.HorizontalMerge = Tables.CellMerge.First;
                            for (var i = 1; i < span; i++)
                            {
                                var merged = (Tables.Cell)row.AppendChild(new Tables.Cell(this.doc));
                                merged.CellFormat.HorizontalMerge = Tables.CellMerge.Previous;
                                merged.AppendChild(new Paragraph(this.doc));
                            }
                        }
                    }
                }

                return table;
            }

            /// <summary>Reads a cell's formatting and returns how many grid columns it spans.</summary>
            private int ReadCellFormat(TableCellProperties properties, Tables.CellFormat format)
            {
                if (properties == null)
                    return 1;
                var width = properties.TableCellWidth;
                if (width?.Width?.Value != null && double.TryParse(width.Width.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                {
                    if (width.Type != null && width.Type.Value == TableWidthUnitValues.Pct)
                        format.PreferredWidth = Tables.PreferredWidth.FromPercent(value / 50.0);
                    else if (width.Type == null || width.Type.Value == TableWidthUnitValues.Dxa)
                        format.Width = value / 20.0;
                }

                var merge = properties.HorizontalMerge?.Val;
                if (properties.HorizontalMerge != null)
                    format.HorizontalMerge = merge != null && merge.Value == MergedCellValues.Restart ? Tables.CellMerge.First : Tables.CellMerge.Previous;
                var fill = properties.Shading?.Fill?.Value;
                if (fill != null && fill != "auto" && fill.Length == 6 && int.TryParse(fill, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb))
                    format.Shading.BackgroundPatternColor = Color.FromArgb(255, Color.FromArgb(rgb));
                var align = properties.TableCellVerticalAlignment?.Val;
                if (align != null)
                {
                    if (align.Value == TableVerticalAlignmentValues.Center)
                        format.VerticalAlignment = Tables.CellVerticalAlignment.Center;
                    else if (align.Value == TableVerticalAlignmentValues.Bottom)
                        format.VerticalAlignment = Tables.CellVerticalAlignment.Bottom;
                }

                return properties.GridSpan?.Val?.Value ?? 1;
            }

            private static Font ReadFont(RunProperties properties)
            {
                var font = new Font();
                if (properties == null)
                    return font;
                font.StyleId = properties.RunStyle?.Val?.Value;
                if (font.StyleId == "Hyperlink")
                    font.StyleIdentifier = StyleIdentifier.Hyperlink;
                var name = properties.RunFonts?.Ascii?.Value ?? properties.RunFonts?.HighAnsi?.Value;
                if (!string.IsNullOrEmpty(name))
                    font.Name = name;
                if (properties.FontSize?.Val?.Value != null && double.TryParse(properties.FontSize.Val.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var size))
                    font.Size = size / 2;
                font.Bold = IsOn(properties.Bold);
                font.Italic = IsOn(properties.Italic);
                font.StrikeThrough = IsOn(properties.Strike);
                var underline = properties.Underline?.Val;
                if (properties.Underline != null && (underline == null || underline.Value != UnderlineValues.None))
                    font.Underline = Underline.Single;
                var color = properties.Color?.Val?.Value;
                if (color != null && color.Length == 6 && int.TryParse(color, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb))
                    font.Color = Color.FromArgb(255, Color.FromArgb(rgb));
                return font;
            }

            private static bool IsOn(OnOffType value)
            {
                return value != null && (value.Val == null || value.Val.Value);
            }

            private static void CopyFont(Font from, Font to)
            {
                to.Name = from.Name;
                to.Size = from.Size;
                to.Bold = from.Bold;
                to.Italic = from.Italic;
                to.Color = from.Color;
                to.Underline = from.Underline;
                to.StrikeThrough = from.StrikeThrough;
                to.StyleIdentifier = from.StyleIdentifier;
                to.StyleId = from.StyleId;
            }
        }
    }
}
