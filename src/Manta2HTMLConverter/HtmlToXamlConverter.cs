using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using HtmlAgilityPack;
using Manta2Integration;

namespace Manta2HTMLConverter
{
    /// <summary>
    /// Converts the HTML of a Manta report into the XAML of a FlowDocument: headings, paragraphs and divisions become
    /// paragraphs, tables become tables (a paragraph a cell), bold, italic and underlined text keep their style, line breaks
    /// stay, and images (their links read from the folder the report's images were built to) become images. Scripts, styles
    /// and the head are left out.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        public static string ConvertHtmlToXaml(Manta2ReportConversionOptions options, string html)
        {
            var htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html ?? "");
            HtmlNode body = htmlDocument.DocumentNode.SelectSingleNode("//body") ?? htmlDocument.DocumentNode;

            var sb = new StringBuilder();
            using (XmlWriter xmlWriter = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                xmlWriter.WriteStartElement("FlowDocument", XamlNamespace);
                WriteBlocks(xmlWriter, body, options);
                xmlWriter.WriteEndElement();
            }
            return sb.ToString();
        }

        static bool IsBlock(HtmlNode node)
        {
            switch (node.Name.ToLowerInvariant())
            {
                case "p": case "div": case "table": case "center": case "ul": case "ol": case "li": case "hr":
                case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                    return true;
                default:
                    return false;
            }
        }

        static bool IsSkipped(HtmlNode node)
        {
            string name = node.Name.ToLowerInvariant();
            return name == "script" || name == "style" || name == "head" || name == "title" || node.NodeType == HtmlNodeType.Comment;
        }

        /// <summary>
        /// Writes the children of an element as blocks: block elements as their blocks, runs of inline content as one
        /// paragraph each.
        /// </summary>
        static void WriteBlocks(XmlWriter xmlWriter, HtmlNode parent, Manta2ReportConversionOptions options)
        {
            var inlines = new List<HtmlNode>();
            foreach (HtmlNode node in parent.ChildNodes)
            {
                if (IsSkipped(node))
                    continue;
                if (IsBlock(node))
                {
                    WriteParagraph(xmlWriter, inlines, options, null);
                    inlines.Clear();
                    WriteBlock(xmlWriter, node, options);
                }
                else
                {
                    inlines.Add(node);
                }
            }
            WriteParagraph(xmlWriter, inlines, options, null);
        }

        static void WriteBlock(XmlWriter xmlWriter, HtmlNode node, Manta2ReportConversionOptions options)
        {
            string name = node.Name.ToLowerInvariant();
            if (name == "table")
            {
                WriteTable(xmlWriter, node, options);
            }
            else if (name.Length == 2 && name[0] == 'h' && char.IsDigit(name[1]))
            {
                WriteParagraph(xmlWriter, node.ChildNodes.ToList(), options, 28 - 3 * (name[1] - '0'));
            }
            else if (name == "hr")
            {
                xmlWriter.WriteStartElement("Paragraph", XamlNamespace);
                xmlWriter.WriteEndElement();
            }
            else if (node.ChildNodes.Any(IsBlock))
            {
                WriteBlocks(xmlWriter, node, options);
            }
            else
            {
                WriteParagraph(xmlWriter, node.ChildNodes.ToList(), options, null);
            }
        }

        static void WriteParagraph(XmlWriter xmlWriter, List<HtmlNode> inlines, Manta2ReportConversionOptions options, int? headingFontSize)
        {
            if (inlines.All(n => n.NodeType == HtmlNodeType.Text && string.IsNullOrWhiteSpace(HtmlEntity.DeEntitize(n.InnerText))))
                return;
            xmlWriter.WriteStartElement("Paragraph", XamlNamespace);
            if (headingFontSize.HasValue)
            {
                xmlWriter.WriteAttributeString("FontSize", headingFontSize.Value.ToString());
                xmlWriter.WriteAttributeString("FontWeight", "Bold");
            }
            foreach (HtmlNode node in inlines)
                WriteInline(xmlWriter, node, options);
            xmlWriter.WriteEndElement();
        }

        static void WriteInline(XmlWriter xmlWriter, HtmlNode node, Manta2ReportConversionOptions options)
        {
            if (IsSkipped(node))
                return;
            if (node.NodeType == HtmlNodeType.Text)
            {
                string text = HtmlEntity.DeEntitize(node.InnerText);
                if (text.Length > 0)
                {
                    xmlWriter.WriteStartElement("Run", XamlNamespace);
                    xmlWriter.WriteString(text);
                    xmlWriter.WriteEndElement();
                }
                return;
            }
            switch (node.Name.ToLowerInvariant())
            {
                case "br":
                    xmlWriter.WriteStartElement("LineBreak", XamlNamespace);
                    xmlWriter.WriteEndElement();
                    return;
                case "img":
                    WriteImage(xmlWriter, node, options);
                    return;
                case "b": case "strong":
                    xmlWriter.WriteStartElement("Bold", XamlNamespace);
                    break;
                case "i": case "em":
                    xmlWriter.WriteStartElement("Italic", XamlNamespace);
                    break;
                case "u":
                    xmlWriter.WriteStartElement("Underline", XamlNamespace);
                    break;
                default:
                    xmlWriter.WriteStartElement("Span", XamlNamespace);
                    break;
            }
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (IsBlock(child))
                    foreach (HtmlNode grandChild in child.ChildNodes)
                        WriteInline(xmlWriter, grandChild, options);
                else
                    WriteInline(xmlWriter, child, options);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// An image of the report: a relative link is read from the folder its images were built to.
        /// </summary>
        static void WriteImage(XmlWriter xmlWriter, HtmlNode node, Manta2ReportConversionOptions options)
        {
            string source = node.GetAttributeValue("src", "");
            if (source.Length == 0)
                return;
            if (!Path.IsPathRooted(source) && !source.Contains("://") && !string.IsNullOrEmpty(options?.BuiltImagesFolder))
                source = Path.Combine(options.BuiltImagesFolder, Path.GetFileName(source));
            xmlWriter.WriteStartElement("InlineUIContainer", XamlNamespace);
            xmlWriter.WriteStartElement("Image", XamlNamespace);
            xmlWriter.WriteAttributeString("Source", source);
            xmlWriter.WriteAttributeString("Stretch", "None");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        static void WriteTable(XmlWriter xmlWriter, HtmlNode table, Manta2ReportConversionOptions options)
        {
            xmlWriter.WriteStartElement("Table", XamlNamespace);
            xmlWriter.WriteAttributeString("CellSpacing", "0");
            xmlWriter.WriteStartElement("TableRowGroup", XamlNamespace);
            foreach (HtmlNode row in table.Descendants("tr").Where(r => r.Ancestors("table").FirstOrDefault() == table))
            {
                xmlWriter.WriteStartElement("TableRow", XamlNamespace);
                foreach (HtmlNode cell in row.ChildNodes.Where(c => c.Name == "td" || c.Name == "th"))
                {
                    xmlWriter.WriteStartElement("TableCell", XamlNamespace);
                    int span = cell.GetAttributeValue("colspan", 1);
                    if (span > 1)
                        xmlWriter.WriteAttributeString("ColumnSpan", span.ToString());
                    if (cell.Name == "th")
                        xmlWriter.WriteAttributeString("FontWeight", "Bold");
                    xmlWriter.WriteStartElement("Paragraph", XamlNamespace);
                    foreach (HtmlNode child in cell.ChildNodes)
                        WriteInline(xmlWriter, child, options);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }
    }
}
