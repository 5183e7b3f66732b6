/*
 * Builds a bordered, shaded table around a styled text block in an Aspose document.
 * WriteStyledTable starts the table and applies the report font. For None or Code styles it writes
 * a single text cell; for other styles it first writes a stock icon cell, then the text cell.
 * InsertReportTextRow formats the text through SetTextChunk and writes either plain text or text
 * with a hyperlink spliced in at a "{link}" marker. All helpers share the builder's cursor and
 * font state, so the order of InsertCell, EndRow and EndTable calls decides the table layout.
 */
using System.Linq;
using Aspose.Words;
using Aspose.Words.Drawing;
using Aspose.Words.Fields;
using Aspose.Words.Tables;
using NormeRex.Data.Xml;
using AutoFitBehavior = Aspose.Words.Tables.AutoFitBehavior;
using LineStyle = Aspose.Words.LineStyle;
using System.Drawing;
using System.IO;
using NormeRex.ReportXmlConversion.Helpers;

namespace ReportExport
{
    /// <summary>
    /// Helper Methods Used For converting Xml nodes to Aspose Nodes.
    /// </summary>
    static class ReportTableWriter
    {
        /// <summary>
        /// Creates a text holder with background for text that has a style.
        /// </summary>
        public static Node WriteStyledTable(DocumentBuilder builder, string text, ReportText reportText, WatermarkSettingsBase reportProps)
        {
            Table textHolder = builder.StartTable();
            var style = TextNodeStyleBuilder.Create(reportText.Style);

            FontFormatter.ApplyFont(builder.Font, reportProps);

            if (reportText.Style == ReportTextStyle.None || 
                reportText.Style == ReportTextStyle.Code)
            {
                InsertReportTextRow(builder, style, text, reportText);
            }
            else
            {
                // When IconPosition is Left, the icon cell closes its own row and the text goes in
                // a second row below it. Otherwise the icon and text cells share one row.
                InsertInformationRow(builder, style, reportText.IconPosition == IconPosition.Left);
                InsertReportTextRow(builder, style, text, reportText, false, reportText.IconPosition == IconPosition.Left);
            }

            // InsertReportTextRow never ends its row, so this EndRow closes whichever row holds
            // the text cell.
            Row textRow = builder.EndRow();
            textHolder.AutoFit(AutoFitBehavior.AutoFitToContents);

            return builder.EndTable();
        }

        private static void InsertInformationRow(DocumentBuilder builder, TextNodeStyle textNodeStyle, bool hasIcon)
        {
            Cell cell = builder.InsertCell();
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
            builder.MoveTo(cell.FirstParagraph);

            // load the image from der contents
            using (Stream stream = StockImageLoader.OpenStockImageByName(textNodeStyle.Icon))
            {
                // Rewinds the stream so InsertImage reads the image from its first byte.
                stream.Position = 0;
                Shape img = builder.InsertImage(stream);
            }

            SetInformationRowCellFormatting(cell, textNodeStyle.Background, hasIcon);

            // Ending the row here pushes the next InsertCell into a new row. Without it, the text
            // cell sits to the right of the icon in the same row.
            if (hasIcon)
            {
               Row textRow = builder.EndRow();
            }
        }

        private static void SetInformationRowCellFormatting(Cell cell, Color background, bool hasIcon)
        {
            // This methods just formats the given cell
            cell.CellFormat.TopPadding = 2;
            cell.CellFormat.BottomPadding = 2;
            // The icon cell's borders depend on the layout. If the text is below, the right border
            // is drawn and the bottom border is dropped, so the icon joins the text row
            // underneath. If the text is beside it, the bottom border is drawn instead.
            cell.CellFormat.Borders[BorderType.Right].LineStyle = hasIcon ? LineStyle.Single : LineStyle.None;
            cell.CellFormat.Borders[BorderType.Left].LineStyle = LineStyle.Single;
            cell.CellFormat.Borders[BorderType.Bottom].LineStyle = hasIcon ? LineStyle.None : LineStyle.Single;
            cell.CellFormat.Shading.BackgroundPatternColor = background;
            cell.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
        }

        private static void InsertReportTextRow(DocumentBuilder builder, TextNodeStyle textNodeStyle, string text, ReportText reportText, bool isLastRow = true, bool hasIcon = false)
        {
            // Start Row contents
            Cell cell = builder.InsertCell();

            // SetTextChunk changes the builder font with no PushFont, so its bold, italic and
            // colour settings carry over to the rest of the table.
            SetTextChunk(builder, reportText);

            if (string.IsNullOrEmpty(reportText.Link))
            {
                builder.Write(text);
            }
            else
            {
                InsertLink(builder, reportText);
            }
            
            // Change cell border based on parameter and text style
            if (!isLastRow)
            {
                // These borders mirror the icon cell's settings. With the icon above, the top
                // border is removed. With the icon beside, the left border is removed, so the two
                // cells read as one box.
                cell.CellFormat.Borders[BorderType.Left].LineStyle = hasIcon ? LineStyle.Single : LineStyle.None;
                cell.CellFormat.Borders[BorderType.Right].LineStyle = LineStyle.Single;
                cell.CellFormat.Borders[BorderType.Top].LineStyle = hasIcon ? LineStyle.None : LineStyle.Single;
                cell.CellFormat.Borders[BorderType.Bottom].LineStyle = LineStyle.Single;
            }
            else
            {
                // Default border is set by table, override and remove extra border
                cell.CellFormat.Borders[BorderType.Left].LineStyle = LineStyle.Single;
            }

            // Formatting changes to cell
            cell.CellFormat.WrapText = true;
            cell.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
            cell.CellFormat.Shading.BackgroundPatternColor = textNodeStyle.Background;
        }

        /// <summary>
        /// Sets the link in the cell by concatenating the left and right of the string around the link marker.
        /// </summary>
        private static void InsertLink(DocumentBuilder builder, ReportText reportText)
        {
            // Reads the first Text entry directly instead of the text argument. First() throws if
            // Text is empty.
            string fullText = reportText.Text.First();
            // Example: "See {link} now" gives linkPos 4, so "See " is written, then the link. With
            // no marker, linkPos is the full length, the whole text is written first and the link
            // is appended at the end.
            int linkPos = fullText.Contains("{link}") ? fullText.IndexOf("{link}") : fullText.Length;

            string linkText = string.IsNullOrEmpty(reportText.LinkDisplayText) ? reportText.Link : reportText.LinkDisplayText;

            builder.Write(fullText.Substring(0, linkPos));
            // Pushing and popping the font keeps the underline and blue colour on the link only,
            // not on the remainder.
            builder.PushFont();
            builder.Font.Underline = Underline.Single;
            builder.Font.Color = Color.Blue;
            Field field = builder.InsertHyperlink(linkText, reportText.Link, false);
            builder.PopFont();

            int linkEnd = fullText.IndexOf("{link}");
            if (linkEnd > -1)
            {
                // remove the link tag end marker
                string remainder = ReportHelpers.RemoveLinkPlaceholders(fullText.Substring((linkEnd + "{link}".Length)));

                builder.Write(remainder);
            }
        }

        /// <summary>
        /// Sets the text alignment, colour, and bold/italicized properties for a given text chunk.
        /// </summary>
        private static void SetTextChunk(DocumentBuilder builder, ReportText reportText)
        {
            builder.ParagraphFormat.Alignment = ReportWriter.ToParagraphAlignment(reportText.Alignment);

            // Bold is only ever switched on. A false or unspecified value leaves the builder's
            // current bold setting as it is; italics work the same way.
            if (reportText.BoldSpecified)
                if (reportText.Bold)
                    builder.Font.Bold = reportText.Bold;

            if (reportText.ItalicsSpecified)
                if (reportText.Italics)
                    builder.Font.Italic = reportText.Italics;

            if (!string.IsNullOrEmpty(reportText.Colour))
                builder.Font.Color = ReportHelpers.ParseColor(reportText.Colour);
        }
    }
}
