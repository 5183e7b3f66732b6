// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Aspose.Words.Drawing;
using Aspose.Words.Fields;
using Aspose.Words.Tables;

namespace Aspose.Words.Internal
{
    /// <summary>Writes the document as plain HTML: paragraphs, tables, text formatting and pictures (inline data).</summary>
    internal static class HtmlWriter
    {
        internal static void Write(Document doc, Stream stream)
        {
            var html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body>\n");
            foreach (var section in doc.Sections)
            {
                if (section.Body != null)
                    WriteBlocks(section.Body, html);
            }

            html.Append("</body></html>\n");
            var bytes = Encoding.UTF8.GetBytes(html.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteBlocks(CompositeNode story, StringBuilder html)
        {
            foreach (var child in story.Children)
            {
                if (child is Paragraph paragraph)
                    WriteParagraph(paragraph, html);
                else if (child is Table table)
                    WriteTable(table, html);
            }
        }

        private static void WriteTable(Table table, StringBuilder html)
        {
            html.Append(table.BordersCleared ? "<table>" : "<table border=\"1\" style=\"border-collapse:collapse\">");
            foreach (var row in table.Rows)
            {
                html.Append("<tr>");
                foreach (var cell in row.Cells)
                {
                    if (cell.CellFormat.HorizontalMerge == CellMerge.Previous)
                        continue;
                    var span = 1;
                    for (var next = cell.NextSibling as Cell; next != null && next.CellFormat.HorizontalMerge == CellMerge.Previous; next = next.NextSibling as Cell)
                        span++;
                    html.Append(span > 1 ? "<td colspan=\"" + span + "\"" : "<td");
                    if (!cell.CellFormat.Shading.BackgroundPatternColor.IsEmpty)
                        html.Append(" style=\"background-color:#").Append(DocxWriter.Hex(cell.CellFormat.Shading.BackgroundPatternColor)).Append('"');
                    html.Append('>');
                    WriteBlocks(cell, html);
                    html.Append("</td>");
                }

                html.Append("</tr>\n");
            }

            html.Append("</table>\n");
        }

        private static void WriteParagraph(Paragraph paragraph, StringBuilder html)
        {
            var align = paragraph.ParagraphFormat.Alignment.ToString().ToLowerInvariant();
            html.Append("<p style=\"text-align:").Append(align).Append("\">");
            var inCode = false;
            foreach (var child in paragraph.Children)
            {
                if (child is FieldStart)
                    inCode = true;
                else if (child is FieldSeparator || child is FieldEnd)
                    inCode = false;
                else if (child is Run run && !inCode)
                    WriteRun(run, html);
                else if (child is Shape shape && shape.ImageBytes != null)
                    html.Append("<img width=\"").Append((int)(shape.Width * 96 / 72)).Append("\" src=\"data:").Append(shape.ImageContentType)
                        .Append(";base64,").Append(System.Convert.ToBase64String(shape.ImageBytes)).Append("\"/>");
                else if (child is Math.OfficeMath math)
                    html.Append(WebUtility.HtmlEncode(math.LinearText));
            }

            html.Append("</p>\n");
        }

        private static void WriteRun(Run run, StringBuilder html)
        {
            var font = run.Font;
            html.Append("<span style=\"font-family:'").Append(WebUtility.HtmlEncode(font.Name)).Append("';font-size:").Append(font.Size.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append("pt");
            if (font.Bold)
                html.Append(";font-weight:bold");
            if (font.Italic)
                html.Append(";font-style:italic");
            if (font.ShownUnderline || font.StrikeThrough)
                html.Append(";text-decoration:").Append(font.ShownUnderline ? "underline " : string.Empty).Append(font.StrikeThrough ? "line-through" : string.Empty);
            html.Append(";color:#").Append(DocxWriter.Hex(font.ShownColor)).Append("\">");
            html.Append(WebUtility.HtmlEncode(run.Text).Replace("\v", "<br/>").Replace("\r", "<br/>").Replace("\n", "<br/>").Replace("\f", "<br/>"));
            html.Append("</span>");
        }
    }
}
