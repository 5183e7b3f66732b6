// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Aspose.Slides.Charts;
using Aspose.Slides.Export;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using D = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;
using C = DocumentFormat.OpenXml.Drawing.Charts;

namespace Aspose.Slides.Internal
{
    /// <summary>
    /// Saves a presentation into a copy of the package it was read from (or the blank one):
    /// masters, layouts and theme stay; slides are written from the model, a slide that was read
    /// keeping its part (and what its shapes refer to); slides no longer there are dropped.
    /// </summary>
    internal static class PptxWriter
    {
        internal static void Write(Presentation presentation, Stream output, SaveFormat format)
        {
            using (var stream = new MemoryStream())
            {
                stream.Write(presentation.Package, 0, presentation.Package.Length);
                stream.Position = 0;
                using (var document = PresentationDocument.Open(stream, true))
                {
                    var type = DocumentType(format);
                    if (document.DocumentType != type)
                        document.ChangeDocumentType(type);
                    new Writer(presentation, document.PresentationPart).Write();
                }

                stream.Position = 0;
                stream.CopyTo(output);
            }
        }

        private static PresentationDocumentType DocumentType(SaveFormat format)
        {
            switch (format)
            {
                case SaveFormat.Pptm:
                    return PresentationDocumentType.MacroEnabledPresentation;
                case SaveFormat.Ppsx:
                    return PresentationDocumentType.Slideshow;
                case SaveFormat.Ppsm:
                    return PresentationDocumentType.MacroEnabledSlideshow;
                case SaveFormat.Potx:
                    return PresentationDocumentType.Template;
                case SaveFormat.Potm:
                    return PresentationDocumentType.MacroEnabledTemplate;
                default:
                    return PresentationDocumentType.Presentation;
            }
        }

        private sealed class Writer
        {
            private readonly Presentation presentation;
            private readonly PresentationPart part;
            private uint nextId;

            internal Writer(Presentation presentation, PresentationPart part)
            {
                this.presentation = presentation;
                this.part = part;
            }

            internal void Write()
            {
                var existing = this.part.SlideParts.ToDictionary(p => p.Uri.OriginalString);
                var layouts = this.part.SlideMasterParts.SelectMany(m => m.SlideLayoutParts).ToList();
                var used = new List<SlidePart>();
                foreach (var slide in this.presentation.SlideList.List)
                {
                    SlidePart slidePart = null;
                    if (slide.SourceUri != null && existing.TryGetValue(slide.SourceUri.OriginalString, out var source) && !used.Contains(source))
                        slidePart = source;
                    if (slidePart == null)
                    {
                        slidePart = this.part.AddNewPart<SlidePart>();
                        slidePart.Slide = new P.Slide("<p:sld " + Xml.Ns + "><p:cSld><p:spTree><p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr>" +
                            "<p:grpSpPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"0\" cy=\"0\"/><a:chOff x=\"0\" y=\"0\"/><a:chExt cx=\"0\" cy=\"0\"/></a:xfrm></p:grpSpPr></p:spTree></p:cSld>" +
                            "<p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sld>");
                    }

                    used.Add(slidePart);
                    var layout = layouts.FirstOrDefault(l => l.Uri == slide.Layout?.PartUri) ?? layouts.FirstOrDefault();
                    if (layout != null && slidePart.SlideLayoutPart != layout)
                    {
                        if (slidePart.SlideLayoutPart != null)
                            slidePart.DeletePart(slidePart.GetIdOfPart(slidePart.SlideLayoutPart));
                        slidePart.AddPart(layout);
                    }

                    this.WriteShapes(slide, slidePart);
                }

                foreach (var unused in existing.Values.Where(p => !used.Contains(p)).ToList())
                    this.part.DeletePart(unused);

                var root = this.part.Presentation;
                var list = root.SlideIdList ?? root.InsertAfter(new P.SlideIdList(), root.SlideMasterIdList);
                list.RemoveAllChildren();
                uint id = 256;
                foreach (var slidePart in used)
                    list.Append(new P.SlideId { Id = id++, RelationshipId = this.part.GetIdOfPart(slidePart) });
                var size = this.presentation.Size.Size;
                if (root.SlideSize == null)
                    root.InsertAfter(new P.SlideSize(), list);
                root.SlideSize.Cx = (int)Xml.Emu(size.Width);
                root.SlideSize.Cy = (int)Xml.Emu(size.Height);
                root.SlideSize.Type = null;
                this.WriteProtection(root);
                root.Save();
            }

            private void WriteProtection(P.Presentation root)
            {
                root.RemoveAllChildren<P.ModificationVerifier>();
                var password = this.presentation.Protection.WritePassword;
                if (string.IsNullOrEmpty(password))
                    return;
                var salt = new byte[16];
                using (var random = RandomNumberGenerator.Create())
                    random.GetBytes(salt);
                const uint spinCount = 100000;
                byte[] hash;
                using (var sha = SHA512.Create())
                {
                    hash = sha.ComputeHash(salt.Concat(Encoding.Unicode.GetBytes(password)).ToArray());
                    for (uint i = 0; i < spinCount; i++)
                        hash = sha.ComputeHash(hash.Concat(BitConverter.GetBytes(i)).ToArray());
                }

                var verifier = new P.ModificationVerifier
                {
                    CryptographicProviderType = P.CryptProviderValues.RsaAES,
                    CryptographicAlgorithmClass = P.CryptAlgorithmClassValues.Hash,
                    CryptographicAlgorithmType = P.CryptAlgorithmValues.TypeAny,
                    CryptographicAlgorithmSid = 14,
                    SpinCount = spinCount,
                    SaltData = Convert.ToBase64String(salt),
                    HashData = Convert.ToBase64String(hash),
                };
                var extensions = root.GetFirstChild<P.PresentationExtensionList>();
                if (extensions != null)
                    root.InsertBefore(verifier, extensions);
                else
                    root.Append(verifier);
            }

            private void WriteShapes(Slide slide, SlidePart slidePart)
            {
                var tree = slidePart.Slide.CommonSlideData.ShapeTree;
                foreach (var child in tree.ChildElements.Skip(2).ToList())
                    child.Remove();
                this.nextId = 2;
                foreach (var shape in slide.ShapeList.List.Where(s => s.Source != null))
                {
                    var id = shape.Source.Descendants<P.NonVisualDrawingProperties>().FirstOrDefault()?.Id?.Value ?? 0;
                    this.nextId = Math.Max(this.nextId, id + 1);
                }

                foreach (var shape in slide.ShapeList.List)
                {
                    tree.Append(this.ShapeElement(shape, slidePart, 0, 0));
                    if (shape is Chart chart)
                    {
                        foreach (var user in chart.User.List.List)
                            tree.Append(this.ShapeElement(user, slidePart, chart.X, chart.Y));
                    }
                }

                slidePart.Slide.Save();
            }

            private OpenXmlElement ShapeElement(Shape shape, SlidePart slidePart, float dx, float dy)
            {
                OpenXmlElement element;
                if (shape.Source != null)
                {
                    element = shape.Source.CloneNode(true);
                    if (shape is AutoShape auto && element is P.Shape sp)
                    {
                        var body = new P.TextBody(Wrap(Xml.TextBody(auto.Frame, "p")));
                        var oldBody = sp.TextBody;
                        var bodyProperties = oldBody?.GetFirstChild<D.BodyProperties>();
                        var listStyle = oldBody?.GetFirstChild<D.ListStyle>();
                        if (bodyProperties != null)
                            body.ReplaceChild(bodyProperties.CloneNode(true), body.GetFirstChild<D.BodyProperties>());
                        if (listStyle != null)
                            body.ReplaceChild(listStyle.CloneNode(true), body.GetFirstChild<D.ListStyle>());
                        if (oldBody != null)
                            sp.ReplaceChild(body, oldBody);
                        else
                            sp.Append(body);
                        var transform = sp.ShapeProperties?.Transform2D;
                        if (transform?.Offset != null && transform.Extents != null)
                        {
                            transform.Offset.X = Xml.Emu(shape.X + dx);
                            transform.Offset.Y = Xml.Emu(shape.Y + dy);
                            transform.Extents.Cx = Xml.Emu(shape.Width);
                            transform.Extents.Cy = Xml.Emu(shape.Height);
                        }
                    }
                }
                else
                {
                    element = this.NewElement(shape, slidePart, dx, dy);
                }

                if (shape.Source != null && !string.IsNullOrEmpty(shape.ClickUrl))
                {
                    var properties = element.Descendants<P.NonVisualDrawingProperties>().FirstOrDefault();
                    if (properties != null)
                    {
                        properties.RemoveAllChildren<D.HyperlinkOnClick>();
                        var relationship = slidePart.AddHyperlinkRelationship(new Uri(shape.ClickUrl, UriKind.RelativeOrAbsolute), true);
                        properties.PrependChild(new D.HyperlinkOnClick { Id = relationship.Id });
                    }
                }

                this.ApplyLocks(shape, element);
                return element;
            }

            private static string Wrap(string xml)
            {
                return xml.Replace("<p:txBody>", "<p:txBody " + Xml.Ns + ">");
            }

            private string NonVisual(Shape shape, SlidePart slidePart, string kind)
            {
                var id = this.nextId++;
                var name = Xml.Escape(shape.Name ?? kind + " " + id);
                var link = string.Empty;
                if (!string.IsNullOrEmpty(shape.ClickUrl))
                {
                    var relationship = slidePart.AddHyperlinkRelationship(new Uri(shape.ClickUrl, UriKind.RelativeOrAbsolute), true);
                    link = "<a:hlinkClick r:id=\"" + relationship.Id + "\"/>";
                }

                return "<p:cNvPr id=\"" + id + "\" name=\"" + name + "\">" + link + "</p:cNvPr>";
            }

            private static string Transform(Shape shape, float dx, float dy, string prefix = "a")
            {
                return "<" + prefix + ":xfrm><a:off x=\"" + Xml.Emu(shape.X + dx) + "\" y=\"" + Xml.Emu(shape.Y + dy) + "\"/><a:ext cx=\"" + Xml.Emu(shape.Width) + "\" cy=\"" + Xml.Emu(shape.Height) + "\"/></" + prefix + ":xfrm>";
            }

            private OpenXmlElement NewElement(Shape shape, SlidePart slidePart, float dx, float dy)
            {
                switch (shape)
                {
                    case AutoShape auto:
                        var geometry = auto.ShapeType == ShapeType.Ellipse ? "ellipse" : auto.ShapeType == ShapeType.Line ? "line" : "rect";
                        return new P.Shape("<p:sp " + Xml.Ns + "><p:nvSpPr>" + this.NonVisual(shape, slidePart, "Shape") + "<p:cNvSpPr/><p:nvPr/></p:nvSpPr>" +
                            "<p:spPr>" + Transform(shape, dx, dy) + "<a:prstGeom prst=\"" + geometry + "\"><a:avLst/></a:prstGeom>" + Xml.Fill(shape.Fill) + Xml.Line(shape.Line) + "</p:spPr>" +
                            Xml.TextBody(auto.Frame, "p", "t") + "</p:sp>");
                    case PictureFrame picture:
                        var image = picture.Image;
                        var imagePart = slidePart.AddImagePart(image.ContentType == "image/jpeg" ? ImagePartType.Jpeg : ImagePartType.Png);
                        using (var data = new MemoryStream(image.Bytes))
                            imagePart.FeedData(data);
                        return new P.Picture("<p:pic " + Xml.Ns + "><p:nvPicPr>" + this.NonVisual(shape, slidePart, "Picture") + "<p:cNvPicPr><a:picLocks noChangeAspect=\"1\"/></p:cNvPicPr><p:nvPr/></p:nvPicPr>" +
                            "<p:blipFill><a:blip r:embed=\"" + slidePart.GetIdOfPart(imagePart) + "\"/><a:stretch><a:fillRect/></a:stretch></p:blipFill>" +
                            "<p:spPr>" + Transform(shape, dx, dy) + "<a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom>" + Xml.Fill(shape.Fill) + Xml.Line(shape.Line) + "</p:spPr></p:pic>");
                    case Table table:
                        return new P.GraphicFrame("<p:graphicFrame " + Xml.Ns + "><p:nvGraphicFramePr>" + this.NonVisual(shape, slidePart, "Table") + "<p:cNvGraphicFramePr><a:graphicFrameLocks noGrp=\"1\"/></p:cNvGraphicFramePr><p:nvPr/></p:nvGraphicFramePr>" +
                            Transform(shape, dx, dy, "p") + "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/table\">" + TableXml(table) + "</a:graphicData></a:graphic></p:graphicFrame>");
                    case Chart chart:
                        var chartPart = slidePart.AddNewPart<ChartPart>();
                        chartPart.ChartSpace = new C.ChartSpace(ChartXml.Write(chart));
                        return new P.GraphicFrame("<p:graphicFrame " + Xml.Ns + "><p:nvGraphicFramePr>" + this.NonVisual(shape, slidePart, "Chart") + "<p:cNvGraphicFramePr/><p:nvPr/></p:nvGraphicFramePr>" +
                            Transform(shape, dx, dy, "p") + "<a:graphic><a:graphicData uri=\"" + Xml.C + "\"><c:chart xmlns:c=\"" + Xml.C + "\" r:id=\"" + slidePart.GetIdOfPart(chartPart) + "\"/></a:graphicData></a:graphic></p:graphicFrame>");
                    default:
                        throw new NotSupportedException("This kind of shape can only be kept from the file it was read from.");
                }
            }

            private static string TableXml(Table table)
            {
                var xml = new StringBuilder("<a:tbl><a:tblPr").Append(table.FirstRow ? " firstRow=\"1\"" : string.Empty).Append(" bandRow=\"1\"/><a:tblGrid>");
                foreach (var column in table.ColumnList)
                    xml.Append("<a:gridCol w=\"").Append(Xml.Emu(column.Width)).Append("\"/>");
                xml.Append("</a:tblGrid>");
                for (var r = 0; r < table.RowList.Length; r++)
                {
                    xml.Append("<a:tr h=\"").Append(Xml.Emu(table.RowList[r].MinimalHeight)).Append("\">");
                    for (var c = 0; c < table.ColumnList.Length; c++)
                    {
                        var cell = table.Cells[c, r];
                        var master = cell.Master;
                        xml.Append("<a:tc");
                        if (master == cell)
                        {
                            if (cell.ColSpan > 1)
                                xml.Append(" gridSpan=\"").Append(cell.ColSpan).Append('"');
                            if (cell.RowSpan > 1)
                                xml.Append(" rowSpan=\"").Append(cell.RowSpan).Append('"');
                        }
                        else
                        {
                            if (c > master.Column)
                                xml.Append(" hMerge=\"1\"");
                            if (r > master.RowIndex)
                                xml.Append(" vMerge=\"1\"");
                        }

                        xml.Append('>').Append(Xml.TextBody(cell.Frame, "a")).Append("<a:tcPr anchor=\"t\">");
                        xml.Append(Xml.Line(cell.Format.Left, "lnL")).Append(Xml.Line(cell.Format.Right, "lnR")).Append(Xml.Line(cell.Format.Top, "lnT")).Append(Xml.Line(cell.Format.Bottom, "lnB"));
                        xml.Append(Xml.Fill(cell.Format.Fill)).Append("</a:tcPr></a:tc>");
                    }

                    xml.Append("</a:tr>");
                }

                return xml.Append("</a:tbl>").ToString();
            }

            /// <summary>Writes the shape's locks into its non-visual properties.</summary>
            private void ApplyLocks(Shape shape, OpenXmlElement element)
            {
                string name;
                var attributes = new List<string>();
                void Lock(bool on, string attribute)
                {
                    if (on)
                        attributes.Add(attribute);
                }

                switch (shape)
                {
                    case AutoShape auto:
                        name = "spLocks";
                        Lock(auto.Locks.PositionLocked, "noMove");
                        Lock(auto.Locks.SelectLocked, "noSelect");
                        Lock(auto.Locks.SizeLocked, "noResize");
                        break;
                    case PictureFrame picture:
                        name = "picLocks";
                        attributes.Add("noChangeAspect");
                        Lock(picture.Locks.PositionLocked, "noMove");
                        Lock(picture.Locks.RotationLocked, "noRot");
                        Lock(picture.Locks.SelectLocked, "noSelect");
                        Lock(picture.Locks.SizeLocked, "noResize");
                        break;
                    case GroupShape group:
                        name = "grpSpLocks";
                        Lock(group.Locks.GroupingLocked, "noGrp");
                        Lock(group.Locks.PositionLocked, "noMove");
                        Lock(group.Locks.SelectLocked, "noSelect");
                        Lock(group.Locks.SizeLocked, "noResize");
                        break;
                    case Connector connector:
                        name = "cxnSpLocks";
                        Lock(connector.Locks.PositionMove, "noMove");
                        Lock(connector.Locks.SelectLocked, "noSelect");
                        Lock(connector.Locks.SizeLocked, "noResize");
                        break;
                    default:
                        var locks = (shape as Table)?.Locks ?? (shape as Chart)?.Locks ?? (shape as GraphicFrame)?.Locks;
                        if (locks == null)
                            return;
                        name = "graphicFrameLocks";
                        Lock(locks.AspectRatioLocked, "noChangeAspect");
                        Lock(locks.DrilldownLocked, "noDrilldown");
                        Lock(locks.GroupingLocked || shape is Table, "noGrp");
                        Lock(locks.PositionLocked, "noMove");
                        Lock(locks.SelectLocked, "noSelect");
                        Lock(locks.SizeLocked, "noResize");
                        break;
                }

                var holder = element.Descendants().FirstOrDefault(e => e.LocalName == "cNvSpPr" || e.LocalName == "cNvPicPr" || e.LocalName == "cNvGrpSpPr" || e.LocalName == "cNvCxnSpPr" || e.LocalName == "cNvGraphicFramePr");
                if (holder == null || attributes.Count == 0)
                    return;
                var existing = holder.ChildElements.FirstOrDefault(e => e.LocalName == name);
                var xml = "<a:" + name + " xmlns:a=\"" + Xml.A + "\" " + string.Join(" ", attributes.Distinct().Select(a => a + "=\"1\"")) + "/>";
                var replacement = new OpenXmlUnknownElement("a", name, Xml.A);
                foreach (var attribute in attributes.Distinct())
                    replacement.SetAttribute(new OpenXmlAttribute(attribute, string.Empty, "1"));
                var typed = holder is P.NonVisualShapeDrawingProperties ? (OpenXmlElement)new D.ShapeLocks(xml)
                    : holder is P.NonVisualPictureDrawingProperties ? new D.PictureLocks(xml)
                    : holder is P.NonVisualGroupShapeDrawingProperties ? new D.GroupShapeLocks(xml)
                    : holder is P.NonVisualConnectorShapeDrawingProperties ? new D.ConnectionShapeLocks(xml)
                    : holder is P.NonVisualGraphicFrameDrawingProperties ? (OpenXmlElement)new D.GraphicFrameLocks(xml)
                    : replacement;
                if (existing != null)
                    existing.Remove();
                holder.PrependChild(typed);
            }
        }
    }
}
