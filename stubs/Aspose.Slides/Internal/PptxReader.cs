// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using D = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Aspose.Slides.Internal
{
    /// <summary>
    /// Reads a .pptx with DocumentFormat.OpenXml: slide size, layouts, slides and their shapes
    /// (position, text with its formatting, solid fills and lines, pictures). Each shape keeps
    /// its element, so that saving keeps what is not modelled.
    /// </summary>
    internal static class PptxReader
    {
        internal static void Read(byte[] package, Presentation presentation)
        {
            presentation.Package = package;
            using (var stream = new MemoryStream(package, false))
            using (var document = PresentationDocument.Open(stream, false))
            {
                var part = document.PresentationPart ?? throw new InvalidDataException("The file is not a presentation.");
                var root = part.Presentation;
                var size = root?.SlideSize;
                if (size?.Cx != null && size.Cy != null)
                    presentation.Size.Size = new SizeF(size.Cx.Value / 12700f, size.Cy.Value / 12700f);

                foreach (var masterId in root?.SlideMasterIdList?.Elements<P.SlideMasterId>() ?? Enumerable.Empty<P.SlideMasterId>())
                {
                    if (!(part.GetPartById(masterId.RelationshipId) is SlideMasterPart master))
                        continue;
                    foreach (var layoutId in master.SlideMaster?.SlideLayoutIdList?.Elements<P.SlideLayoutId>() ?? Enumerable.Empty<P.SlideLayoutId>())
                    {
                        if (master.GetPartById(layoutId.RelationshipId) is SlideLayoutPart layout)
                            presentation.Layouts.Add(new LayoutSlide(LayoutType(layout), layout.Uri));
                    }
                }

                foreach (var slideId in root?.SlideIdList?.Elements<P.SlideId>() ?? Enumerable.Empty<P.SlideId>())
                {
                    if (!(part.GetPartById(slideId.RelationshipId) is SlidePart slidePart))
                        continue;
                    var layoutUri = slidePart.SlideLayoutPart?.Uri;
                    var layout = presentation.Layouts.FirstOrDefault(l => l.PartUri == layoutUri) ?? presentation.Layouts.FirstOrDefault();
                    var slide = new Slide(layout) { SourceUri = slidePart.Uri };
                    presentation.AddSlide(slide);
                    var tree = slidePart.Slide?.CommonSlideData?.ShapeTree;
                    if (tree == null)
                        continue;
                    foreach (var element in tree.ChildElements.Skip(2))
                    {
                        var shape = ReadShape(element, slidePart);
                        if (shape != null)
                            slide.ShapeList.Add(shape, shape.X, shape.Y, shape.Width, shape.Height);
                    }
                }
            }
        }

        private static SlideLayoutType LayoutType(SlideLayoutPart layout)
        {
            var type = layout.SlideLayout?.Type;
            if (type == null)
                return SlideLayoutType.Custom;
            if (type.Value == P.SlideLayoutValues.Blank)
                return SlideLayoutType.Blank;
            if (type.Value == P.SlideLayoutValues.Title)
                return SlideLayoutType.Title;
            return SlideLayoutType.Custom;
        }

        private static Shape ReadShape(OpenXmlElement element, SlidePart part)
        {
            Shape shape;
            D.Transform2D transform = null;
            switch (element)
            {
                case P.Shape sp:
                    var auto = new AutoShape(GeometryOf(sp.ShapeProperties));
                    auto.Frame = ReadText(sp.TextBody);
                    ReadFill(sp.ShapeProperties, auto.Fill);
                    ReadLine(sp.ShapeProperties?.GetFirstChild<D.Outline>(), auto.Line);
                    transform = sp.ShapeProperties?.Transform2D ?? PlaceholderTransform(sp, part);
                    auto.Name = sp.NonVisualShapeProperties?.NonVisualDrawingProperties?.Name?.Value;
                    shape = auto;
                    break;
                case P.Picture pic:
                    var blip = pic.BlipFill?.Blip?.Embed?.Value;
                    PPImage image = null;
                    if (blip != null && part.GetPartById(blip) is ImagePart imagePart)
                    {
                        using (var data = imagePart.GetStream())
                        using (var picture = Image.FromStream(data))
                            image = PPImage.From(picture);
                    }

                    shape = new PictureFrame(image);
                    transform = pic.ShapeProperties?.Transform2D;
                    break;
                case P.GroupShape group:
                    shape = new GroupShape();
                    var groupTransform = group.GroupShapeProperties?.TransformGroup;
                    if (groupTransform?.Offset != null && groupTransform.Extents != null)
                        SetBounds(shape, groupTransform.Offset.X, groupTransform.Offset.Y, groupTransform.Extents.Cx, groupTransform.Extents.Cy);
                    break;
                case P.ConnectionShape connector:
                    shape = new Connector();
                    transform = connector.ShapeProperties?.Transform2D;
                    break;
                case P.GraphicFrame frame:
                    shape = new GraphicFrame();
                    if (frame.Transform?.Offset != null && frame.Transform.Extents != null)
                        SetBounds(shape, frame.Transform.Offset.X, frame.Transform.Offset.Y, frame.Transform.Extents.Cx, frame.Transform.Extents.Cy);
                    break;
                case P.ContentPart _:
                case AlternateContent _:
                    shape = new GraphicFrame();
                    break;
                default:
                    return null;
            }

            if (transform?.Offset != null && transform.Extents != null)
                SetBounds(shape, transform.Offset.X, transform.Offset.Y, transform.Extents.Cx, transform.Extents.Cy);
            shape.Source = element.CloneNode(true);
            return shape;
        }

        private static void SetBounds(Shape shape, Int64Value x, Int64Value y, Int64Value cx, Int64Value cy)
        {
            shape.X = (x?.Value ?? 0) / 12700f;
            shape.Y = (y?.Value ?? 0) / 12700f;
            shape.Width = (cx?.Value ?? 0) / 12700f;
            shape.Height = (cy?.Value ?? 0) / 12700f;
        }

        /// <summary>The position a placeholder takes from its layout (or the master) when it states none.</summary>
        private static D.Transform2D PlaceholderTransform(P.Shape shape, SlidePart part)
        {
            var placeholder = shape.NonVisualShapeProperties?.ApplicationNonVisualDrawingProperties?.PlaceholderShape;
            if (placeholder == null)
                return null;
            var trees = new[]
            {
                part.SlideLayoutPart?.SlideLayout?.CommonSlideData?.ShapeTree,
                part.SlideLayoutPart?.SlideMasterPart?.SlideMaster?.CommonSlideData?.ShapeTree,
            };
            foreach (var tree in trees.Where(t => t != null))
            {
                foreach (var candidate in tree.Elements<P.Shape>())
                {
                    var other = candidate.NonVisualShapeProperties?.ApplicationNonVisualDrawingProperties?.PlaceholderShape;
                    if (other == null || candidate.ShapeProperties?.Transform2D == null)
                        continue;
                    var sameIndex = placeholder.Index != null && other.Index != null && placeholder.Index.Value == other.Index.Value;
                    var sameType = placeholder.Index == null && (placeholder.Type?.Value ?? P.PlaceholderValues.Body) == (other.Type?.Value ?? P.PlaceholderValues.Body);
                    if (sameIndex || sameType)
                        return candidate.ShapeProperties.Transform2D;
                }
            }

            return null;
        }

        private static ShapeType GeometryOf(P.ShapeProperties properties)
        {
            var preset = properties?.GetFirstChild<D.PresetGeometry>()?.Preset;
            if (preset == null)
                return ShapeType.Rectangle;
            if (preset.Value == D.ShapeTypeValues.Ellipse)
                return ShapeType.Ellipse;
            if (preset.Value == D.ShapeTypeValues.Line)
                return ShapeType.Line;
            return ShapeType.Rectangle;
        }

        internal static TextFrame ReadText(OpenXmlElement body)
        {
            var frame = new TextFrame();
            if (body == null)
                return frame;
            var bodyProperties = body.GetFirstChild<D.BodyProperties>();
            if (bodyProperties?.Wrap != null)
                frame.Format.WrapText = bodyProperties.Wrap.Value == D.TextWrappingValues.None ? NullableBool.False : NullableBool.True;
            var paragraphs = body.Elements<D.Paragraph>().ToList();
            if (paragraphs.Count == 0)
                return frame;
            frame.ParagraphList.Clear();
            foreach (var source in paragraphs)
            {
                var paragraph = new Paragraph();
                paragraph.PortionList.Clear();
                var properties = source.ParagraphProperties;
                if (properties != null)
                {
                    paragraph.SourceProperties = properties.CloneNode(true);
                    var align = properties.Alignment;
                    if (align != null)
                    {
                        if (align.Value == D.TextAlignmentTypeValues.Center)
                            paragraph.Format.Alignment = TextAlignment.Center;
                        else if (align.Value == D.TextAlignmentTypeValues.Right)
                            paragraph.Format.Alignment = TextAlignment.Right;
                        else if (align.Value == D.TextAlignmentTypeValues.Left)
                            paragraph.Format.Alignment = TextAlignment.Left;
                    }
                }

                foreach (var child in source.ChildElements)
                {
                    switch (child)
                    {
                        case D.Run run:
                            paragraph.PortionList.Add(ReadPortion(run.RunProperties, run.Text?.Text));
                            break;
                        case D.Field field:
                            paragraph.PortionList.Add(ReadPortion(field.RunProperties, field.Text?.Text));
                            break;
                        case D.Break lineBreak:
                            paragraph.PortionList.Add(ReadPortion(lineBreak.RunProperties, "\v"));
                            break;
                    }
                }

                if (paragraph.PortionList.Count == 0)
                    paragraph.PortionList.Add(ReadPortion(source.GetFirstChild<D.EndParagraphRunProperties>(), string.Empty));
                frame.ParagraphList.Add(paragraph);
            }

            return frame;
        }

        private static Portion ReadPortion(OpenXmlElement properties, string text)
        {
            var portion = new Portion { Text = text ?? string.Empty };
            if (!(properties is D.TextCharacterPropertiesType character))
                return portion;
            var format = portion.Format;
            format.SourceProperties = properties.CloneNode(true);
            if (character.FontSize != null)
                format.FontHeight = character.FontSize.Value / 100f;
            if (character.Bold != null)
                format.FontBold = character.Bold.Value ? NullableBool.True : NullableBool.False;
            if (character.Strike != null && character.Strike.Value != D.TextStrikeValues.NoStrike)
                format.StrikethroughType = TextStrikethroughType.Single;
            var latin = character.GetFirstChild<D.LatinFont>()?.Typeface?.Value;
            if (!string.IsNullOrEmpty(latin))
                format.LatinFont = new FontData(latin);
            ReadFill(character, format.Fill);
            return portion;
        }

        internal static void ReadFill(OpenXmlElement properties, FillFormat fill)
        {
            if (properties == null)
                return;
            if (properties.GetFirstChild<D.NoFill>() != null)
            {
                fill.FillType = FillType.NoFill;
                return;
            }

            var solid = properties.GetFirstChild<D.SolidFill>();
            var rgb = solid?.RgbColorModelHex?.Val?.Value;
            if (rgb != null && int.TryParse(rgb, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
            {
                fill.FillType = FillType.Solid;
                fill.SolidFillColor.Color = Color.FromArgb(255, Color.FromArgb(value));
            }
            else if (solid != null)
            {
                fill.FillType = FillType.Solid;
            }
        }

        private static void ReadLine(D.Outline outline, LineFormat line)
        {
            if (outline == null)
                return;
            if (outline.Width != null)
                line.Width = outline.Width.Value / 12700.0;
            ReadFill(outline, (FillFormat)line.FillFormat);
        }
    }
}
