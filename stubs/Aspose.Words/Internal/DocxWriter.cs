// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Aspose.Words.Drawing;
using Aspose.Words.Fields;
using Aspose.Words.Math;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using M = DocumentFormat.OpenXml.Math;
using WTable = DocumentFormat.OpenXml.Wordprocessing.Table;
using WRow = DocumentFormat.OpenXml.Wordprocessing.TableRow;
using WCell = DocumentFormat.OpenXml.Wordprocessing.TableCell;
using WParagraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using WRun = DocumentFormat.OpenXml.Wordprocessing.Run;
using WComment = DocumentFormat.OpenXml.Wordprocessing.Comment;
using WDocument = DocumentFormat.OpenXml.Wordprocessing.Document;
using WBody = DocumentFormat.OpenXml.Wordprocessing.Body;
using WColor = DocumentFormat.OpenXml.Wordprocessing.Color;
using WUnderline = DocumentFormat.OpenXml.Wordprocessing.Underline;
using WTableCellVerticalAlignment = DocumentFormat.OpenXml.Wordprocessing.TableCellVerticalAlignment;
using Color = System.Drawing.Color;
using WBorderType = DocumentFormat.OpenXml.Wordprocessing.BorderType;
using WShading = DocumentFormat.OpenXml.Wordprocessing.Shading;
using WDrawing = DocumentFormat.OpenXml.Wordprocessing.Drawing;
using Tables = Aspose.Words.Tables;

namespace Aspose.Words.Internal
{
    /// <summary>Writes the node tree as a .docx package with DocumentFormat.OpenXml.</summary>
    internal static class DocxWriter
    {
        private const string DefaultStyles =
            "<w:styles xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\">" +
            "<w:docDefaults><w:rPrDefault><w:rPr><w:rFonts w:ascii=\"Times New Roman\" w:hAnsi=\"Times New Roman\" w:cs=\"Times New Roman\"/><w:sz w:val=\"24\"/></w:rPr></w:rPrDefault><w:pPrDefault/></w:docDefaults>" +
            "<w:style w:type=\"paragraph\" w:default=\"1\" w:styleId=\"Normal\"><w:name w:val=\"Normal\"/></w:style>" +
            "<w:style w:type=\"character\" w:default=\"1\" w:styleId=\"DefaultParagraphFont\"><w:name w:val=\"Default Paragraph Font\"/></w:style>" +
            "<w:style w:type=\"character\" w:styleId=\"Hyperlink\"><w:name w:val=\"Hyperlink\"/><w:basedOn w:val=\"DefaultParagraphFont\"/><w:rPr><w:color w:val=\"0000FF\"/><w:u w:val=\"single\"/></w:rPr></w:style>" +
            "<w:style w:type=\"paragraph\" w:styleId=\"CommentText\"><w:name w:val=\"annotation text\"/><w:basedOn w:val=\"Normal\"/><w:rPr><w:sz w:val=\"20\"/></w:rPr></w:style>" +
            "</w:styles>";

        internal static string Write(Aspose.Words.Document doc, Stream stream, SaveFormat format)
        {
            var flat = format == SaveFormat.FlatOpc || format == SaveFormat.FlatOpcMacroEnabled
                || format == SaveFormat.FlatOpcTemplate || format == SaveFormat.FlatOpcTemplateMacroEnabled;
            var type = WordprocessingDocumentType.Document;
            if (format == SaveFormat.Dotx || format == SaveFormat.FlatOpcTemplate)
                type = WordprocessingDocumentType.Template;
            else if (format == SaveFormat.Docm || format == SaveFormat.FlatOpcMacroEnabled)
                type = WordprocessingDocumentType.MacroEnabledDocument;
            else if (format == SaveFormat.Dotm || format == SaveFormat.FlatOpcTemplateMacroEnabled)
                type = WordprocessingDocumentType.MacroEnabledTemplate;

            using (var package = new MemoryStream())
            {
                string flatXml = null;
                using (var word = WordprocessingDocument.Create(package, type))
                {
                    new Writer(doc, word).Write();
                    if (flat)
                        flatXml = word.ToFlatOpcString();
                }

                if (flat)
                {
                    var bytes = Encoding.UTF8.GetBytes(flatXml);
                    stream.Write(bytes, 0, bytes.Length);
                    return "text/xml";
                }

                package.Position = 0;
                package.CopyTo(stream);
            }

            return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
        }

        private sealed class Writer
        {
            private readonly Aspose.Words.Document doc;
            private readonly WordprocessingDocument word;
            private readonly List<WComment> comments = new List<WComment>();
            private uint drawingId = 1;
            private int commentId;

            internal Writer(Aspose.Words.Document doc, WordprocessingDocument word)
            {
                this.doc = doc;
                this.word = word;
            }

            internal void Write()
            {
                var main = this.word.AddMainDocumentPart();
                var body = new WBody();
                main.Document = new WDocument(body);
                main.AddNewPart<StyleDefinitionsPart>().Styles = new Styles(this.doc.StylesXml ?? DefaultStyles);
                if (this.doc.Numbering != null)
                    main.AddNewPart<NumberingDefinitionsPart>().Numbering = new Numbering(this.doc.Numbering.Xml);

                var sections = this.doc.Sections.ToList();
                for (var i = 0; i < sections.Count; i++)
                {
                    var section = sections[i];
                    var sectionProperties = this.SectionProperties(section, main);
                    var first = body.ChildElements.Count;
                    if (section.Body != null)
                        this.WriteBlocks(section.Body, body, main);
                    if (i == sections.Count - 1)
                    {
                        body.Append(sectionProperties);
                        break;
                    }

                    // A section that is not the last ends with the paragraph that holds its properties.
                    var last = body.ChildElements.Count > first ? body.LastChild as WParagraph : null;
                    if (last == null)
                    {
                        last = new WParagraph();
                        body.Append(last);
                    }

                    var properties = last.ParagraphProperties ?? last.PrependChild(new ParagraphProperties());
                    properties.Append(sectionProperties);
                }

                if (this.comments.Count > 0)
                    main.AddNewPart<WordprocessingCommentsPart>().Comments = new Comments(this.comments);
                this.WriteSettings(main);
                main.Document.Save();
            }

            private void WriteSettings(MainDocumentPart main)
            {
                var settings = new DocumentFormat.OpenXml.Wordprocessing.Settings();
                if (this.doc.ProtectionType == ProtectionType.ReadOnly)
                {
                    var salt = new byte[16];
                    using (var random = RandomNumberGenerator.Create())
                        random.GetBytes(salt);
                    const uint spinCount = 100000;
                    settings.Append(new DocumentProtection
                    {
                        Edit = DocumentProtectionValues.ReadOnly,
                        Enforcement = OnOffValue.FromBoolean(true),
                        CryptographicProviderType = CryptProviderValues.RsaAdvancedEncryptionStandard,
                        CryptographicAlgorithmClass = CryptAlgorithmClassValues.Hash,
                        CryptographicAlgorithmType = CryptAlgorithmValues.TypeAny,
                        CryptographicAlgorithmSid = 14,
                        CryptographicSpinCount = spinCount,
                        Salt = Convert.ToBase64String(salt),
                        Hash = Convert.ToBase64String(PasswordHash.Compute(this.doc.ProtectionPassword ?? string.Empty, salt, spinCount)),
                    });
                }

                if (this.doc.CompatibilityOptions.OptimizedFor != null)
                {
                    settings.Append(new Compatibility(new CompatibilitySetting
                    {
                        Name = CompatSettingNameValues.CompatibilityMode,
                        Uri = "http://schemas.microsoft.com/office/word",
                        Val = "11",
                    }));
                }

                main.AddNewPart<DocumentSettingsPart>().Settings = settings;
            }

            private SectionProperties SectionProperties(Section section, MainDocumentPart main)
            {
                var properties = new SectionProperties();
                foreach (var story in section.Children.OfType<HeaderFooter>())
                {
                    if (story.IsHeader)
                    {
                        var part = main.AddNewPart<HeaderPart>();
                        var header = new Header();
                        this.WriteBlocks(story, header, part);
                        EnsureParagraph(header);
                        part.Header = header;
                        properties.Append(new HeaderReference { Type = HeaderFooterValues.Default, Id = main.GetIdOfPart(part) });
                    }
                    else
                    {
                        var part = main.AddNewPart<FooterPart>();
                        var footer = new Footer();
                        this.WriteBlocks(story, footer, part);
                        EnsureParagraph(footer);
                        part.Footer = footer;
                        properties.Append(new FooterReference { Type = HeaderFooterValues.Default, Id = main.GetIdOfPart(part) });
                    }
                }

                var setup = section.PageSetup;
                var size = new PageSize { Width = (UInt32Value)(uint)Twips(setup.PageWidth), Height = (UInt32Value)(uint)Twips(setup.PageHeight) };
                if (setup.Orientation == Orientation.Landscape)
                    size.Orient = PageOrientationValues.Landscape;
                properties.Append(size);
                properties.Append(new PageMargin
                {
                    Top = Twips(setup.TopMargin),
                    Bottom = Twips(setup.BottomMargin),
                    Left = (UInt32Value)(uint)Twips(setup.LeftMargin),
                    Right = (UInt32Value)(uint)Twips(setup.RightMargin),
                    Header = 720U,
                    Footer = 720U,
                    Gutter = 0U,
                });
                return properties;
            }

            private void WriteBlocks(CompositeNode story, OpenXmlElement target, OpenXmlPart part)
            {
                foreach (var child in story.Children)
                {
                    if (child is Aspose.Words.Paragraph paragraph)
                        target.Append(this.Paragraph(paragraph, part));
                    else if (child is Tables.Table table)
                        target.Append(this.Table(table, part));
                }
            }

            private WParagraph Paragraph(Aspose.Words.Paragraph paragraph, OpenXmlPart part)
            {
                var result = new WParagraph();
                var format = paragraph.ParagraphFormat;
                var properties = new ParagraphProperties();
                if (!string.IsNullOrEmpty(format.StyleId))
                    properties.Append(new ParagraphStyleId { Val = format.StyleId });
                if (format.PageBreakBefore)
                    properties.Append(new PageBreakBefore());
                if (format.NumberingId != null)
                    properties.Append(new NumberingProperties(new NumberingLevelReference { Val = format.NumberingLevel }, new NumberingId { Val = format.NumberingId.Value }));
                if (format.Alignment != ParagraphAlignment.Left)
                    properties.Append(new Justification { Val = format.Alignment == ParagraphAlignment.Center ? JustificationValues.Center : JustificationValues.Right });
                if (properties.HasChildren)
                    result.Append(properties);

                var inCode = false;
                foreach (var child in paragraph.Children)
                {
                    switch (child)
                    {
                        case Aspose.Words.Run run:
                            result.Append(inCode ? this.CodeRun(run) : this.TextRun(run));
                            break;
                        case FieldStart _:
                            inCode = true;
                            result.Append(new WRun(new FieldChar { FieldCharType = FieldCharValues.Begin }));
                            break;
                        case FieldSeparator _:
                            inCode = false;
                            result.Append(new WRun(new FieldChar { FieldCharType = FieldCharValues.Separate }));
                            break;
                        case FieldEnd _:
                            inCode = false;
                            result.Append(new WRun(new FieldChar { FieldCharType = FieldCharValues.End }));
                            break;
                        case Aspose.Words.Comment comment:
                            result.Append(this.CommentReference(comment, part));
                            break;
                        case Shape shape:
                            result.Append(new WRun(shape.ShapeType == ShapeType.Image ? (OpenXmlElement)this.Picture(shape, part) : VmlShape(shape)));
                            break;
                        case Aspose.Words.Math.OfficeMath math:
                            result.Append(new M.OfficeMath(new M.Run(new M.Text(math.LinearText))));
                            break;
                        case EditableRangeStart start:
                            result.Append(new PermStart { Id = start.Id, EditorGroup = RangePermissionEditingGroupValues.Everyone });
                            break;
                        case EditableRangeEnd end:
                            result.Append(new PermEnd { Id = end.Id });
                            break;
                    }
                }

                return result;
            }

            private WRun TextRun(Aspose.Words.Run run)
            {
                var result = new WRun();
                var properties = RunProperties(run.Font);
                if (properties.HasChildren)
                    result.Append(properties);
                var text = new StringBuilder();
                foreach (var c in run.Text)
                {
                    if (c != '\v' && c != '\r' && c != '\n' && c != '\f' && c != '\t')
                    {
                        text.Append(c);
                        continue;
                    }

                    FlushText(result, text);
                    if (c == '\t')
                        result.Append(new TabChar());
                    else if (c == '\f')
                        result.Append(new Break { Type = BreakValues.Page });
                    else
                        result.Append(new Break());
                }

                FlushText(result, text);
                return result;
            }

            private WRun CodeRun(Aspose.Words.Run run)
            {
                var result = new WRun();
                var properties = RunProperties(run.Font);
                if (properties.HasChildren)
                    result.Append(properties);
                result.Append(new FieldCode(run.Text) { Space = SpaceProcessingModeValues.Preserve });
                return result;
            }

            private static void FlushText(WRun run, StringBuilder text)
            {
                if (text.Length == 0)
                    return;
                run.Append(new Text(text.ToString()) { Space = SpaceProcessingModeValues.Preserve });
                text.Clear();
            }

            private static RunProperties RunProperties(Font font)
            {
                var properties = new RunProperties();
                if (!string.IsNullOrEmpty(font.StyleId))
                    properties.Append(new RunStyle { Val = font.StyleId });
                else if (font.StyleIdentifier == StyleIdentifier.Hyperlink)
                    properties.Append(new RunStyle { Val = "Hyperlink" });
                if (!string.IsNullOrEmpty(font.Name))
                    properties.Append(new RunFonts { Ascii = font.Name, HighAnsi = font.Name, ComplexScript = font.Name, EastAsia = font.Name });
                if (font.Bold)
                    properties.Append(new Bold());
                if (font.Italic)
                    properties.Append(new Italic());
                if (font.StrikeThrough)
                    properties.Append(new Strike());
                var color = font.ShownColor;
                if (!font.Color.IsEmpty || font.StyleIdentifier == StyleIdentifier.Hyperlink)
                    properties.Append(new WColor { Val = Hex(color) });
                if (font.Size > 0)
                    properties.Append(new FontSize { Val = ((int)System.Math.Round(font.Size * 2)).ToString() });
                if (font.ShownUnderline)
                    properties.Append(new WUnderline { Val = UnderlineValues.Single });
                return properties;
            }

            private WRun CommentReference(Aspose.Words.Comment comment, OpenXmlPart part)
            {
                var id = (this.commentId++).ToString();
                var result = new WComment { Id = id, Author = comment.Author, Initials = comment.Initial, Date = comment.DateTime };
                foreach (var paragraph in comment.Children.OfType<Aspose.Words.Paragraph>())
                    result.Append(this.Paragraph(paragraph, part));
                EnsureParagraph(result);
                this.comments.Add(result);
                return new WRun(new CommentReference { Id = id });
            }

            private WTable Table(Tables.Table table, OpenXmlPart part)
            {
                var result = new WTable();
                var properties = new TableProperties();
                properties.Append(table.AutoFitBehavior == Tables.AutoFitBehavior.AutoFitToWindow
                    ? new TableWidth { Type = TableWidthUnitValues.Pct, Width = "5000" }
                    : new TableWidth { Type = TableWidthUnitValues.Auto, Width = "0" });
                if (!table.BordersCleared)
                {
                    properties.Append(new TableBorders(
                        new TopBorder { Val = BorderValues.Single, Size = 4U },
                        new LeftBorder { Val = BorderValues.Single, Size = 4U },
                        new BottomBorder { Val = BorderValues.Single, Size = 4U },
                        new RightBorder { Val = BorderValues.Single, Size = 4U },
                        new InsideHorizontalBorder { Val = BorderValues.Single, Size = 4U },
                        new InsideVerticalBorder { Val = BorderValues.Single, Size = 4U }));
                }

                properties.Append(new TableLayout { Type = table.AutoFitBehavior == Tables.AutoFitBehavior.FixedColumnWidths ? TableLayoutValues.Fixed : TableLayoutValues.Autofit });
                result.Append(properties);

                var widths = TableGrid(table);
                result.Append(new TableGrid(widths.Select(w => new GridColumn { Width = Twips(w).ToString() })));
                foreach (var row in table.Rows)
                    result.Append(this.Row(row, widths, part));
                return result;
            }

            private WRow Row(Tables.Row row, double[] widths, OpenXmlPart part)
            {
                var result = new WRow();
                var properties = new TableRowProperties();
                if (row.RowFormat.HeadingFormat)
                    properties.Append(new TableHeader());
                if (row.RowFormat.Height > 0 && row.RowFormat.HeightRule != HeightRule.Auto)
                {
                    properties.Append(new TableRowHeight
                    {
                        Val = (UInt32Value)(uint)Twips(row.RowFormat.Height),
                        HeightType = row.RowFormat.HeightRule == HeightRule.Exactly ? HeightRuleValues.Exact : HeightRuleValues.AtLeast,
                    });
                }

                if (properties.HasChildren)
                    result.Append(properties);
                var column = 0;
                foreach (var cell in row.Cells)
                {
                    result.Append(this.Cell(cell, column < widths.Length ? widths[column] : 0, part));
                    column++;
                }

                return result;
            }

            private WCell Cell(Tables.Cell cell, double gridWidth, OpenXmlPart part)
            {
                var format = cell.CellFormat;
                var properties = new TableCellProperties();
                if (format.PreferredWidth.Kind == Tables.PreferredWidthKind.Percent)
                    properties.Append(new TableCellWidth { Type = TableWidthUnitValues.Pct, Width = ((int)(format.PreferredWidth.Value * 50)).ToString() });
                else
                    properties.Append(new TableCellWidth { Type = TableWidthUnitValues.Dxa, Width = Twips(CellWidth(format, gridWidth)).ToString() });
                if (format.HorizontalMerge != Tables.CellMerge.None)
                    properties.Append(new HorizontalMerge { Val = format.HorizontalMerge == Tables.CellMerge.First ? MergedCellValues.Restart : MergedCellValues.Continue });
                var borders = new TableCellBorders();
                AppendBorder(borders, new TopBorder(), format.Borders.Top);
                AppendBorder(borders, new LeftBorder(), format.Borders.Left);
                AppendBorder(borders, new BottomBorder(), format.Borders.Bottom);
                AppendBorder(borders, new RightBorder(), format.Borders.Right);
                if (borders.HasChildren)
                    properties.Append(borders);
                if (!format.Shading.BackgroundPatternColor.IsEmpty)
                    properties.Append(new WShading { Val = ShadingPatternValues.Clear, Color = "auto", Fill = Hex(format.Shading.BackgroundPatternColor) });
                if (!format.WrapText)
                    properties.Append(new NoWrap());
                properties.Append(new TableCellMargin(
                    new TopMargin { Width = Twips(format.TopPadding).ToString(), Type = TableWidthUnitValues.Dxa },
                    new LeftMargin { Width = Twips(format.LeftPadding).ToString(), Type = TableWidthUnitValues.Dxa },
                    new BottomMargin { Width = Twips(format.BottomPadding).ToString(), Type = TableWidthUnitValues.Dxa },
                    new RightMargin { Width = Twips(format.RightPadding).ToString(), Type = TableWidthUnitValues.Dxa }));
                if (format.Orientation == TextOrientation.Downward)
                    properties.Append(new TextDirection { Val = TextDirectionValues.TopToBottomRightToLeft });
                properties.Append(new WTableCellVerticalAlignment
                {
                    Val = format.VerticalAlignment == Tables.CellVerticalAlignment.Center ? TableVerticalAlignmentValues.Center
                        : format.VerticalAlignment == Tables.CellVerticalAlignment.Bottom ? TableVerticalAlignmentValues.Bottom
                        : TableVerticalAlignmentValues.Top,
                });

                var result = new WCell(properties);
                this.WriteBlocks(cell, result, part);
                if (!(result.LastChild is WParagraph))
                    result.Append(new WParagraph());
                return result;
            }

            private static void AppendBorder(TableCellBorders borders, WBorderType border, Border source)
            {
                if (!source.IsSet)
                    return;
                switch (source.LineStyle)
                {
                    case LineStyle.None:
                        border.Val = BorderValues.Nil;
                        break;
                    case LineStyle.Thick:
                        border.Val = BorderValues.Single;
                        border.Size = 12U;
                        break;
                    case LineStyle.Dot:
                        border.Val = BorderValues.Dotted;
                        border.Size = 4U;
                        break;
                    default:
                        border.Val = BorderValues.Single;
                        border.Size = 4U;
                        break;
                }

                borders.Append(border);
            }

            private WDrawing Picture(Shape shape, OpenXmlPart part)
            {
                var imagePart = AddImagePart(part, shape.ImageContentType);
                using (var data = new MemoryStream(shape.ImageBytes ?? new byte[0]))
                    imagePart.FeedData(data);
                var relationshipId = part.GetIdOfPart(imagePart);
                var id = this.drawingId++;
                var cx = Emu(shape.Width);
                var cy = Emu(shape.Height);
                var properties = new DW.DocProperties { Id = id, Name = shape.Name ?? "Picture " + id };
                if (!string.IsNullOrEmpty(shape.HRef))
                {
                    var link = part.AddHyperlinkRelationship(new Uri(shape.HRef, UriKind.RelativeOrAbsolute), true);
                    properties.Append(new A.HyperlinkOnClick { Id = link.Id });
                }

                var picture = new PIC.Picture(
                    new PIC.NonVisualPictureProperties(
                        new PIC.NonVisualDrawingProperties { Id = 0U, Name = "Picture " + id },
                        new PIC.NonVisualPictureDrawingProperties()),
                    new PIC.BlipFill(new A.Blip { Embed = relationshipId }, new A.Stretch(new A.FillRectangle())),
                    new PIC.ShapeProperties(
                        new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = cx, Cy = cy }),
                        new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle }));
                return new WDrawing(new DW.Inline(
                    new DW.Extent { Cx = cx, Cy = cy },
                    new DW.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                    properties,
                    new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
                    new A.Graphic(new A.GraphicData(picture) { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
                {
                    DistanceFromTop = 0U,
                    DistanceFromBottom = 0U,
                    DistanceFromLeft = 0U,
                    DistanceFromRight = 0U,
                });
            }

            private static ImagePart AddImagePart(OpenXmlPart part, string contentType)
            {
                var type = contentType == "image/jpeg" ? ImagePartType.Jpeg : ImagePartType.Png;
                switch (part)
                {
                    case MainDocumentPart main:
                        return main.AddImagePart(type);
                    case HeaderPart header:
                        return header.AddImagePart(type);
                    case FooterPart footer:
                        return footer.AddImagePart(type);
                    default:
                        throw new NotSupportedException("A picture cannot be placed here.");
                }
            }

            /// <summary>A geometric shape or text effect, written as VML (as Word writes watermarks).</summary>
            private static Picture VmlShape(Shape shape)
            {
                var style = new StringBuilder();
                if (!shape.IsInline)
                {
                    style.Append("position:absolute;margin-left:0;margin-top:").Append(Pt(shape.Top)).Append("pt;");
                    if (shape.HorizontalAlignment == Aspose.Words.Drawing.HorizontalAlignment.Center)
                        style.Append("mso-position-horizontal:center;mso-position-horizontal-relative:margin;");
                    if (shape.VerticalAlignment == Aspose.Words.Drawing.VerticalAlignment.Center)
                        style.Append("mso-position-vertical:center;mso-position-vertical-relative:margin;");
                    style.Append("z-index:-251657216;");
                }

                style.Append("width:").Append(Pt(shape.Width)).Append("pt;height:").Append(Pt(shape.Height)).Append("pt");
                if (shape.Rotation != 0)
                    style.Append(";rotation:").Append(Pt(shape.Rotation));
                var stroke = shape.StrokeColor.A == 0
                    ? "stroked=\"f\""
                    : "strokecolor=\"#" + Hex(shape.StrokeColor) + "\"";
                var fill = "fillcolor=\"#" + Hex(shape.Fill.Color) + "\"";
                var opacity = shape.Fill.Opacity < 1 ? "<v:fill opacity=\"" + Pt(shape.Fill.Opacity) + "\"/>" : string.Empty;
                var name = System.Security.SecurityElement.Escape(string.IsNullOrEmpty(shape.Name) ? "Shape" + shape.GetHashCode().ToString("X") : shape.Name);
                string xml;
                switch (shape.ShapeType)
                {
                    case ShapeType.Ellipse:
                        xml = $"<v:oval id=\"{name}\" style=\"{style}\" {fill} {stroke}>{opacity}</v:oval>";
                        break;
                    case ShapeType.Line:
                        xml = $"<v:line id=\"{name}\" style=\"{style}\" from=\"0,0\" to=\"{Pt(shape.Width)}pt,0\" {stroke}/>";
                        break;
                    case ShapeType.TextPlainText:
                        var text = System.Security.SecurityElement.Escape(shape.TextPath.Text ?? string.Empty);
                        var font = System.Security.SecurityElement.Escape(shape.TextPath.FontFamily ?? "Arial");
                        xml = $"<v:shape id=\"{name}\" style=\"{style}\" coordsize=\"21600,21600\" path=\"m0,10800l21600,10800e\" {fill} {stroke}>{opacity}" +
                              $"<v:path textpathok=\"t\"/><v:textpath on=\"t\" fitshape=\"t\" style=\"font-family:&quot;{font}&quot;\" string=\"{text}\"/></v:shape>";
                        break;
                    default:
                        xml = $"<v:rect id=\"{name}\" style=\"{style}\" {fill} {stroke}>{opacity}</v:rect>";
                        break;
                }

                var picture = new Picture();
                picture.InnerXml = xml.Replace(" id=", " xmlns:v=\"urn:schemas-microsoft-com:vml\" id=");
                return picture;
            }

            private static void EnsureParagraph(OpenXmlElement story)
            {
                if (!(story.LastChild is WParagraph))
                    story.Append(new WParagraph());
            }

            /// <summary>Column widths in points: from the first row's cells, as stated or as an equal share of the text width.</summary>
            private double[] TableGrid(Tables.Table table)
            {
                var columns = table.Rows.Select(r => r.Cells.Count).DefaultIfEmpty(1).Max();
                var section = (Section)table.GetAncestor(NodeType.Section) ?? this.doc.FirstSection;
                var setup = section.PageSetup;
                var available = setup.PageWidth - setup.LeftMargin - setup.RightMargin;
                var widths = new double[System.Math.Max(columns, 1)];
                var row = table.Rows.FirstOrDefault(r => r.Cells.Count == columns);
                for (var i = 0; i < widths.Length; i++)
                {
                    var format = row?.Cells[i].CellFormat;
                    widths[i] = format == null ? available / widths.Length : CellWidth(format, available / widths.Length);
                    if (format != null && format.PreferredWidth.Kind == Tables.PreferredWidthKind.Percent)
                        widths[i] = available * format.PreferredWidth.Value / 100;
                }

                return widths;
            }

            private static double CellWidth(Tables.CellFormat format, double fallback)
            {
                if (format.Width > 0)
                    return format.Width;
                if (format.PreferredWidth.Kind == Tables.PreferredWidthKind.Points)
                    return format.PreferredWidth.Value;
                return fallback;
            }
        }

        internal static int Twips(double points)
        {
            return (int)System.Math.Round(points * 20);
        }

        private static long Emu(double points)
        {
            return (long)System.Math.Round(points * 12700);
        }

        private static string Pt(double value)
        {
            return value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static string Hex(Color color)
        {
            return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }
    }

    /// <summary>
    /// The password hash of document protection: SHA-512 of salt and password (UTF-16), then hashed
    /// again with each iteration number. Word's own older pre-hash of the password is not applied.
    /// </summary>
    internal static class PasswordHash
    {
        internal static byte[] Compute(string password, byte[] salt, uint spinCount)
        {
            using (var sha = SHA512.Create())
            {
                var hash = sha.ComputeHash(salt.Concat(Encoding.Unicode.GetBytes(password)).ToArray());
                for (uint i = 0; i < spinCount; i++)
                    hash = sha.ComputeHash(hash.Concat(BitConverter.GetBytes(i)).ToArray());
                return hash;
            }
        }
    }
}
