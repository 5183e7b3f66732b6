/*
 * Turns one report text element into the content and look of a single Excel cell. WriteText runs a
 * fixed sequence: it resolves the template text, adds any style prefix, places the link display
 * text, writes the value, and then formats character ranges, merges, sets the cell style, adds an
 * icon, and sets height and borders. The link step returns the start and length of the link text,
 * and the character formatting step uses that range, so the value must be written between those
 * two steps.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using Aspose.Cells;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.ExcelManager.Helpers;
using NormeRex.ReportXmlConversion.Helpers;

namespace ReportExport
{
    /// <summary>
    /// Writes the text of a report text element into an Excel cell
    /// </summary>
    internal class TextCellWriter
    {
        /// <summary>
        /// The text element whose text, style, link, colour and merge settings drive every step
        /// below.
        /// </summary>
        private readonly ReportText _textInfo;
        private readonly Cell _cell;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextCellWriter"/> class.
        /// </summary>
        /// <param name="textInfo">The text information.</param>
        /// <param name="cell">The current cell to apply the text too.</param>
        /// <exception cref="System.ArgumentNullException">
        /// textInfo
        /// or
        /// cell
        /// </exception>
        public TextCellWriter(ReportText textInfo, Cell cell)
        {
            // Both arguments are checked here, so the private helpers can use TextInfo and Cell
            // without null checks.
            _textInfo = textInfo ?? throw new ArgumentNullException("textInfo");
            _cell = cell ?? throw new ArgumentNullException("cell");
        }
        private ReportText TextInfo { get { return _textInfo; } }
        private Cell Cell { get { return _cell; } }

        /// <summary>
        /// Adds the text from the Report Text item in this instance of TextCellWriter to the Excel cell
        /// </summary>
        public void WriteText()
        {
            // Style prefixing runs before link placement, so any link offset is counted after the
            // added prefix.
            var text = GetTextProcessedByStyle(GetTextFromReportText());
            var initCharPositionInfo = SetLinkFormattingOnCell(ref text);
            Cell.PutValue(text);
            // Runs after PutValue because it formats character ranges of Cell.StringValue, which
            // must already hold the final text.
            SetTextSectionFormattingOnCell(initCharPositionInfo);
            MergeColumnsAsSpecified();
            var textnodestyle = TextNodeStyleBuilder.Create(TextInfo.Style);
            SetStyleOfCell(textnodestyle.Background);
            AddIconImage(textnodestyle.Icon);
            TextCellExtensions.AdjustHeight(TextInfo, Cell);
            TextCellExtensions.SetBorders(TextInfo, Cell);
        }

        /// <summary>
        /// Gets the text from report text object attached to this instance.
        /// </summary>
        /// <returns></returns>
        private string GetTextFromReportText()
        {
           // Only the first entry of TextInfo.Text is used; a null or empty list gives an empty
           // string before template tokens are resolved.
           return TemplateTextResolver.ResolveTemplateTokens(TextInfo.Text?.FirstOrDefault() ?? "");
        }


        private string GetTextProcessedByStyle(string textToAddToCell)
        {
            if ((TextInfo.Style == ReportTextStyle.Normal) || (TextInfo.Style == ReportTextStyle.InTableText))
            {
                return textToAddToCell;
            }
            // Styles other than Normal and InTableText get room for the icon: two line breaks when
            // the icon goes on its own line, otherwise eight leading spaces.
            return TextInfo.IconPosition == IconPosition.PutIconOnSeperateLine ? "\r\n\r\n" + textToAddToCell : new string(' ', 8) + textToAddToCell;
        }

        /// <summary>
        /// Returns the position and length of the link display text in the final string, or (0,0)
        /// when there is no link.
        /// </summary>
        private (int start, int length) SetLinkFormattingOnCell(ref string textToAddToCell)
        {
            // Only the Normal style skips links; InTableText and every other style still get the
            // hyperlink when Link is set.
            if ((TextInfo.Style == ReportTextStyle.Normal) || (string.IsNullOrEmpty(TextInfo.Link)))
            {
                return (0,0);
            }
            AddHyperlinkKeepingStyle(TextInfo.Link);
            var linkdisplayText = (!string.IsNullOrEmpty(TextInfo.LinkDisplayText)) ? TextInfo.LinkDisplayText : TextInfo.Link;
            var match = "{link}";
            // The match ignores case, and only the first "{link}" is replaced by the display text.
            var idx = textToAddToCell.IndexOf(match, StringComparison.OrdinalIgnoreCase);
            if (idx > -1)
            {
                var sb = new StringBuilder(textToAddToCell);
                sb = sb.Remove(idx, match.Length).Insert(idx, linkdisplayText);
                textToAddToCell = sb.ToString();
                textToAddToCell = ReportHelpers.RemoveLinkPlaceholders(textToAddToCell);
            }
            else
            {
                // With no placeholder, the display text is appended after a space. For example,
                // "See" with display text "Docs" becomes "See Docs", giving start 4 and length 4.
                idx = textToAddToCell.Length + 1;
                textToAddToCell = textToAddToCell + " " + linkdisplayText;
            }
            return (idx, linkdisplayText.Length);
        }

        private void AddHyperlinkKeepingStyle(string link)
        {
            var style = Cell.GetStyle();
            // Adding the hyperlink sits between reading and restoring the style, so the cell keeps
            // the style it had before the link was added.
            var hyperlinkIndex = Cell.Worksheet.Hyperlinks.Add(Cell.Name, 1, 1, link);
            Cell.SetStyle(style);
        }

        private void SetTextSectionFormattingOnCell((int start, int length) linkInfo)
        {
            var cellTextString = Cell.StringValue;

            // Bold and italic, when specified, are applied to the whole text before any link or
            // default formatting.
            ApplyCharacterConditionsIfAny(0, cellTextString.Length);

            if (linkInfo.length < 1)
            {
                ResetCharactersToDefaultFormatting(0, cellTextString.Length);
                return;
            }
            // For "See Docs" with link (4,4): characters 0 to 3 are reset, 4 to 7 become blue and
            // underlined, and the final reset starts at 8 with length 0.
            ResetCharactersToDefaultFormatting(0, linkInfo.start);
            FormatTextSectionForLink(linkInfo.start, linkInfo.length);
            var endOfLinkTextIndex = linkInfo.start + linkInfo.length;
            ResetCharactersToDefaultFormatting(endOfLinkTextIndex, cellTextString.Length - endOfLinkTextIndex);
        }

        private void FormatTextSectionForLink(int startIndexInclusive, int legth)
        {
            var characters = Cell.Characters(startIndexInclusive, legth);
            characters.Font.Color = Color.Blue;
            characters.Font.Underline = FontUnderlineType.Single;
        }


        private void ApplyCharacterConditionsIfAny(int startIndexInclusive, int legth)
        {
            var characters = Cell.Characters(startIndexInclusive, legth);
            if (TextInfo.BoldSpecified)
            {
                characters.Font.IsBold = TextInfo.Bold;
            }
            if (TextInfo.ItalicsSpecified)
            {
                characters.Font.IsItalic = TextInfo.Italics;
            }

        }

        private void ResetCharactersToDefaultFormatting(int startIndexInclusive, int legth)
        {
            var characters = Cell.Characters(startIndexInclusive, legth);
            characters.Font.Underline = FontUnderlineType.None;
            // The text colour is set only when a colour is given; otherwise the existing font
            // colour stays.
            if (!string.IsNullOrEmpty(TextInfo.Colour))
            {
                characters.Font.Color = ReportHelpers.ParseColor(TextInfo.Colour);
            }
        }

        private void MergeColumnsAsSpecified()
        {
            if (!TextInfo.MergeColumnsSpecified)
            {
                return;
            }
            // Merges one row across MergeColumns columns, starting at this cell.
            Cell.Worksheet.Cells.Merge(Cell.Row, Cell.Column, 1, (int)TextInfo.MergeColumns );
            
        }

        private void SetStyleOfCell(Color background)
        {
            Aspose.Cells.Style cs = Cell.GetStyle(true);
            // Text wraps for every style except Normal; Normal wraps only when WrapText is
            // specified and true.
            cs.IsTextWrapped = TextInfo.Style != ReportTextStyle.Normal || (TextInfo.WrapTextSpecified && TextInfo.WrapText);
            cs.ForegroundColor = background;
            // An empty background colour leaves the fill pattern unchanged, so no solid fill is
            // added.
            if (!background.IsEmpty)
            {
                cs.Pattern = BackgroundType.Solid;
            }
            cs.HorizontalAlignment = GetTextAlignment();
            cs.VerticalAlignment = TextAlignmentType.Center;

            // Table headings and heading units get no indent and black borders.
            if (TextInfo.Style == ReportTextStyle.InTableHeadingUnit || TextInfo.Style == ReportTextStyle.InTableHeading)
            {
                cs.IndentLevel = 0;
                cs.Borders.SetColor(Color.Black);
            }
            Cell.SetStyle(cs);
        }

        private TextAlignmentType GetTextAlignment()
        {
            switch (TextInfo.Alignment)
            {
                case ReportTextAlignment.Centre:
                    return TextAlignmentType.Center;
                case ReportTextAlignment.Right:
                    return TextAlignmentType.Right;
                // Any alignment other than Centre or Right falls back to Left.
                default:
                    return TextAlignmentType.Left;
            }
        }

        private void AddIconImage(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
            {
                return;
            }
            var worksheet = Cell.Worksheet;
            var pictureIndex = worksheet.Pictures.Add(Cell.Row, Cell.Column, StockImageLoader.OpenStockImageByName(imagePath));
            var picture = worksheet.Pictures[pictureIndex];
            // Offsets the icon 4 units from the top left corner of the cell, inside the room made
            // by the prefix added in GetTextProcessedByStyle.
            picture.Left = 4;
            picture.Top = 4;
            // Sets the row height again to its current value.
            worksheet.Cells.SetRowHeightInch(Cell.Row, worksheet.Cells.GetRowHeightInch(Cell.Row));
        }
    }
}
