/*
 * Writes styled advise messages into worksheet cells and then adjusts their layout with
 * Aspose.Cells. AddMessage writes the first text entry, and for styled messages it applies the
 * schema's fill and borders, the optional hyperlink text range and the icon picture, using the
 * worksheet held by the instance. The static AlignAdviseMessages and SetAdviseMessageLocation walk
 * a ReportAssay's AdviseMessagesCollection. They widen single-line messages by merging empty
 * columns to the right, then reposition each icon. SetAdviseMessageLocation finds an icon by the
 * row and column it was anchored to, so it only affects cells that already hold a picture added by
 * AddMessage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Aspose.Cells;
using DrawingPicture = Aspose.Cells.Drawing.Picture;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.Helpers;

namespace NormeRex.ReportXmlConversion.ExcelManager.Helpers
{
    /// <summary>
    /// Instance members work on the worksheet given to the constructor, while the static members
    /// take the worksheet as a parameter.
    /// </summary>
    public class ExcelAdviseMessageManager
    {
        #region private variables

        /// <summary>
        /// Receives every picture and hyperlink added by this instance and holds the row heights
        /// that AddMessage changes.
        /// </summary>
        private readonly Worksheet _worksheet;

        private const int IconTopOffSet = 5; // This is required to position the advise image just under the underline in each row
        private const int IconLeftOffSet = 5; // This is required to position the advise image center to text
        /// <summary>
        /// Used as the icon's size allowance when centring it: half of it is taken off a width or
        /// height, or all of it is taken off a vertical padding.
        /// </summary>
        private const int HyperlinkAllowance = 25; // Hyperlink image wide+height and pading to add extra row gap

        private const int RowHeightPadding = 15; // This is required to increase AutoFitted row height
        private const int RowHeightSingleHyperlinkOffset = 19; // This is required to add larger space to advice message row with single line
        private const int MaxRowHeight = 409; // This is maximum allowed row height
        /// <summary>
        /// Compared with the row height in pixels; a widened message row is raised to this height
        /// when autofit leaves it shorter.
        /// </summary>
        private const int SingleLineRowHeight = 35; // This is minimum allowed row height, if AdviseMessage doesn't allow custom height.

        /// <summary>
        /// Example: a bold value measured at 200 px is treated as 220 px wide.
        /// </summary>
        private const double ExtraPadding = 1.1; // This is to adjust the padding of bold text width 

        #endregion

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="worksheet">Work sheet</param>
        /// <exception cref="ArgumentNullException"></exception>
        public ExcelAdviseMessageManager(Worksheet worksheet)
        {
            if (worksheet == null)
            {
                throw new ArgumentNullException("worksheet");
            }
            _worksheet = worksheet;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Used to Add AdviseMessage.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <param name="textInfo">TextInfo.</param>
        public void AddMessage(Cell cell, ReportText textInfo)
        {
            // A null Text list or a null first entry writes nothing; only the first entry is ever
            // used.
            if (textInfo.Text?.First() == null)
            {
                return;
            }

            var Text = HttpDecoder.DecodeString(textInfo.Text.First());

           // Plain messages get only the value: no fill, borders, icon or link.
           if (textInfo.Style == ReportTextStyle.None)
            {
             cell.Value = Text;
            }
            else
            {
                // Left icon position prefixes two line breaks so the text starts below the icon,
                // while any other position indents by eight spaces; hyperlink style keeps the text
                // unchanged.
                cell.Value = ModifyTextWithIconPos(Text, textInfo.IconPosition == IconPosition.Left, textInfo.Style == ReportTextStyle.excel_hyperlink);
                var advise = AdviseMessageSchemaFactory.Create(textInfo.Style);
                // Styling runs before the link step, because that step reads this style back and
                // reapplies it with the underline cleared; the icon comes last so the row autofit
                // measures the final text.
                StyleAdviseMessageCell(cell, advise);
                GenerateLinkForExcelHyperLinks(cell, textInfo);
                ShowAdviseMessageWithIcon(cell, advise);

            }
        }

        #endregion

        #region private methods

        #region Utitlity Methods

        /// <summary>
        /// Sets a solid fill from the schema, wrapping, and left/centre alignment; borders are
        /// added only when the schema names an icon. The style is a copy until SetStyle writes it
        /// back.
        /// </summary>
        private void StyleAdviseMessageCell(Cell cell, AdviseMessageSchema messageSchema)
        {
            var style = cell.GetStyle();
            style.ForegroundColor = messageSchema.Background;
            style.Pattern = BackgroundType.Solid;            
            style.IsTextWrapped = true;
            style.HorizontalAlignment = TextAlignmentType.Left;
            style.VerticalAlignment = TextAlignmentType.Center;

            if (!String.IsNullOrEmpty(messageSchema.Icon))
            {
                AddTopBottomBorders(cell, style);
            }
            cell.SetStyle(style);
        }

        /// <summary>
        /// Passes the cell's current style to the two-argument overload.
        /// </summary>
        private static void AddTopBottomBorders(Cell cell)
        {
            AddTopBottomBorders(cell, cell.GetStyle());
        }

        /// <summary>
        /// Top, bottom and left borders go on the given style, which the caller must apply. A
        /// merged cell instead gets a thin black outline around the whole range, while a single
        /// cell gets its right border on the style.
        /// </summary>
        private static void AddTopBottomBorders(Cell cell, Style style)
        {
            AddSingleSideBorder(style, BorderType.TopBorder);
            AddSingleSideBorder(style, BorderType.BottomBorder);
            AddSingleSideBorder(style, BorderType.LeftBorder);

            if (cell.IsMerged)
            {
                var range = cell.GetMergedRange();
                range.SetOutlineBorder(BorderType.LeftBorder, CellBorderType.Thin, Color.Black);
                range.SetOutlineBorder(BorderType.RightBorder, CellBorderType.Thin, Color.Black);
                range.SetOutlineBorder(BorderType.TopBorder, CellBorderType.Thin, Color.Black);
                range.SetOutlineBorder(BorderType.BottomBorder, CellBorderType.Thin, Color.Black);
            }
            else
            {
                AddSingleSideBorder(style, BorderType.RightBorder);
            }
        }

        /// <summary>
        /// Does nothing when the schema has no icon.
        /// </summary>
        private void ShowAdviseMessageWithIcon(Cell cell, AdviseMessageSchema advise)
        {
            if (String.IsNullOrEmpty(advise.Icon))
                return;

            // copy alert image with provided color and required size
            var indexImage = _worksheet.Pictures.Add(cell.Row, cell.Column, AdviseMessageImageHelper.GetAdviseMessageImage(advise.Icon.ToString()));
            var img = _worksheet.Pictures[indexImage];
            // Offsets are pixels inside the anchor cell at the message's row and column, the same
            // position that SetAdviseMessageLocation later uses to find the picture.
            img.Left = IconLeftOffSet;
            img.Top = IconTopOffSet;

            // align row height
            _worksheet.Cells.SetRowHeightInch(cell.Row, _worksheet.Cells.GetRowHeightInch(cell.Row));
            // A zero height means autofit plus the 19 px extra whenever the result stays under 409
            // px.
            SetRowHeightBaseOnValues(_worksheet, cell, 0);
        }

        static void AddSingleSideBorder(Style style, Aspose.Cells.BorderType border)
        {
            Aspose.Cells.Border myBorder = style.Borders[border];
            // A missing border entry is left as it is.
            if (myBorder == null) // Border is empty
                return;
            myBorder.LineStyle = CellBorderType.Thin;
            myBorder.Color = Color.Black;
        }

        /// <summary>
        /// Widens a message until its unwrapped text fits. The current column width must reach the
        /// text width plus 15 px. Example: text 300 px and a 100 px cell with 80 px neighbours need
        /// 315 px: 180, 260, 340, so four columns are merged.
        /// </summary>
        static void AddHyperlinkMessage(AdvisMessageInCell advisMessageInCell, Worksheet worksheet, ReportAssay reportAssay, double RowHeight)
        {
            var adviseCell = worksheet.Cells[advisMessageInCell.MessageStartRow, advisMessageInCell.MessageStartColumn];
            var capturedCol = 0;
            var cellPixelWidth = GetSingleLineTextWidth(adviseCell);
            var mergedCellsPixelWidth = ColumnWidthAsPixel(adviseCell, worksheet);

            // merge right side cells when mergedCellsWidth not equal to original cellsWidth
            if (mergedCellsPixelWidth >= cellPixelWidth + RowHeightPadding)
            {
                return;
            }

            Cell lnstdcl;
            if (adviseCell.IsMerged)
            {
                var range = adviseCell.GetMergedRange();
                // For a merged cell, scanning continues from the last column of the existing
                // merge.
                lnstdcl = worksheet.Cells[adviseCell.Row, range.FirstColumn + range.ColumnCount - 1];
            }
            else
            {
                lnstdcl = adviseCell;
            }

            capturedCol = lnstdcl.Column;
            // Charts on this message's row; a chart whose Y equals the column two to the right of
            // the current edge stops the widening.
            var chrtTrs = reportAssay.ChartsLocation.Where(chr => chr.X == adviseCell.Row).ToArray();

            while (mergedCellsPixelWidth < cellPixelWidth + RowHeightPadding)
            {
                // Widening stops at the first neighbour that holds a value.
                if (worksheet.Cells[adviseCell.Row, capturedCol + 1].Type != CellValueType.IsNull)
                    break;

                if (chrtTrs.Any(chr => chr.Y == capturedCol + 2))
                    break;

                capturedCol++;
                mergedCellsPixelWidth = mergedCellsPixelWidth + worksheet.Cells.GetColumnWidthPixel(capturedCol);
            }

            // If the loop stopped at once, this re-merges the same range, or a single column, with
            // no change.
            worksheet.Cells.Merge(adviseCell.Row, adviseCell.Column, 1, capturedCol - adviseCell.Column + 1);

            SetRowHeightBaseOnValues(worksheet, adviseCell, RowHeight);

            // Raises short rows to 35 px so a single-line message keeps a minimum height.
            if (worksheet.Cells.GetRowHeightPixel(adviseCell.Row) < SingleLineRowHeight)
            {
                worksheet.Cells.SetRowHeightPixel(adviseCell.Row, SingleLineRowHeight);
            }
            if (advisMessageInCell.AdviseMessage.Style != ReportTextStyle.excel_hyperlink)
            {
                AddTopBottomBorders(adviseCell);
            }
        }

        /// <summary>
        /// Skips cells without a link. Rebuilds the value from the raw first text entry with the
        /// icon prefix, then colours and underlines only the display text.
        /// </summary>
        private void GenerateLinkForExcelHyperLinks(Cell cell, ReportText cellData)
        {
            if (String.IsNullOrEmpty(cellData.Link))
                return;

            var style = cell.GetStyle();
            var textWithIcon = ModifyTextWithIconPos(cellData.Text[0], cellData.IconPosition == IconPosition.Left, false);

            // The hyperlink covers just this one cell.
            var hyperlink = _worksheet.Hyperlinks.Add(cell.Name, 1, 1, cellData.Link);
            // Falls back to the link address when no display text is given.
            var displayText = !String.IsNullOrEmpty(cellData.LinkDispalyText) ? cellData.LinkDispalyText : cellData.Link;

            var index = 0;            
            if (textWithIcon.Contains(TemplateConstants.AdviseMessageHyperlinkPlaceholder))
            {
                // Only the first placeholder is replaced, and the display text starts at the
                // placeholder's index.
                index = textWithIcon.IndexOf(TemplateConstants.AdviseMessageHyperlinkPlaceholder);
                cell.Value = HttpDecoder.DecodeString(
                    textWithIcon.Remove(index, TemplateConstants.AdviseMessageHyperlinkPlaceholder.Length)
                    ).Insert(index, displayText);
            }
            else
            {
                // With no placeholder the display text is appended after a space. Example:
                // 20-character text gives "text here", with the link range starting at 21.
                index = textWithIcon.Length + 1;
                cell.Value = string.Join(" ", textWithIcon, displayText);
            }

            //Remove default hyperlink feature, Make hyperlink as the text range
            style.Font.Underline = FontUnderlineType.None;
            cell.SetStyle(style);
            //Adding colour to link
            cell.Characters(index, displayText.Length).Font.Color = Color.Blue;
            //adding link
            cell.Characters(index, displayText.Length).Font.Underline = FontUnderlineType.Single;
        }

        #endregion

        #region Text width & height

        /// <summary>
        /// Measures the value with wrapping turned off, then turns wrapping on again whatever its
        /// earlier setting was.
        /// </summary>
        private static double GetSingleLineTextWidth(Cell cell)
        {
            var style = cell.GetStyle();
            style.IsTextWrapped = false;
            cell.SetStyle(style);            
            var length = cell.GetWidthOfValue();

            style.IsTextWrapped = true;               
            cell.SetStyle(style);

            return style.Font.IsBold ? length * ExtraPadding : length;
        }

        /// <summary>
        /// Autofits only this cell's column span, merged cells included. A custom height between 0
        /// and 409 wins and is set in points. Otherwise the autofitted pixel height is raised by 19
        /// px when the sum stays below 409. Example: 40 → 59, while 395 stays at 395.
        /// </summary>
        private static void SetRowHeightBaseOnValues(Worksheet worksheet, Cell cell, double rowHeight)
        {
            worksheet.AutoFitRow(cell.Row, cell.Column, cell.Column, new AutoFitterOptions { AutoFitMergedCells = true });
            if (rowHeight > 0)
            {
                if (rowHeight < MaxRowHeight)
                {
                    //override default row height, if custom height is defined
                    worksheet.Cells.SetRowHeight(cell.Row, rowHeight);
                    return;
                }
            }
            var requiredRowHeight = (worksheet.Cells.GetRowHeightPixel(cell.Row) + RowHeightSingleHyperlinkOffset);
            if (requiredRowHeight < MaxRowHeight)
            {
                worksheet.Cells.SetRowHeightPixel(cell.Row, requiredRowHeight);
            }
        }
        #endregion

        /// <summary>
        /// A merged cell adds up the pixel widths of as many columns as the range spans, starting
        /// at the cell's own column.
        /// </summary>
        private static int ColumnWidthAsPixel(Cell cell, Worksheet worksheet)
        {
            var mergedCellsPixelWidth = 0;
            if (cell.IsMerged)
            {
                var range = cell.GetMergedRange();
                for (var i = 0; i < range.ColumnCount; i++)
                {
                    mergedCellsPixelWidth += worksheet.Cells.GetColumnWidthPixel(cell.Column + i);
                }
            }
            else
            {
                mergedCellsPixelWidth = worksheet.Cells.GetColumnWidthPixel(cell.Column);
            }
            return mergedCellsPixelWidth;
        }

        /// <summary>
        /// Left position aligns the icon horizontally over the text. Example: an unmerged 100 px
        /// column gives (100 − 25) / 2 = 37 px.
        /// </summary>
        private static void PlaceImageInMiddle(DrawingPicture img, Cell cell, Worksheet worksheet, int mergedCellsPixelWidth)
        {
            if (!cell.IsMerged)
            {
                img.Left = (mergedCellsPixelWidth - HyperlinkAllowance) / 2;
            }
            else
            {
                // The icon is re-anchored to the middle column, and an even count puts it near
                // that column's right edge, which is the midpoint of the range.
                var upperLeftColumn = GetColumnOfWidth(cell);
                img.UpperLeftColumn = upperLeftColumn;
                // the value of left property should be less than the width of the column, considering the 12px-width horizontal line
                img.Left = cell.GetMergedRange().ColumnCount % 2 == 0 ?
                    worksheet.Cells.GetColumnWidthPixel(upperLeftColumn) - 12 :
                    (worksheet.Cells.GetColumnWidthPixel(upperLeftColumn) - HyperlinkAllowance) / 2;
            }
            var style = cell.GetStyle();
            // Top alignment keeps the line-break-prefixed text under the icon.
            style.VerticalAlignment = TextAlignmentType.Top;
            cell.SetStyle(style);
        }

        /// <summary>
        /// If the text fits on one line, the icon is centred vertically, e.g. row 59 px → top 17.
        /// Otherwise it is lifted above the text block: row 200 and text 80 give padding 60, so top
        /// is 35. A padding of 25 or less keeps the current top.
        /// </summary>
        private static void PlaceImageWithAdviseMessage(DrawingPicture img, int mergedCellsPixelWidth, int rowHeight, double cellWidth, int msgHeight)
        {
            if (mergedCellsPixelWidth > cellWidth)
            {
                img.Top = (rowHeight - HyperlinkAllowance) / 2;
                return;
            }
            var adjMcPaddingHeight = (rowHeight - msgHeight) / 2;
            if (adjMcPaddingHeight > HyperlinkAllowance)
            {
                img.Top = Convert.ToInt32(adjMcPaddingHeight - HyperlinkAllowance);
            }
        }

        /// <summary>
        /// Middle column of the merge, counted from the cell's column. Example: four columns from
        /// column 2 give column 3, the left of the two middle ones, and five columns give column 4.
        /// </summary>
        private static int GetColumnOfWidth(Cell cell)
        {
            var totalOfMergedColumns = cell.GetMergedRange().ColumnCount;
            return totalOfMergedColumns % 2 == 0
                ? cell.Column + totalOfMergedColumns / 2 - 1
                : cell.Column + totalOfMergedColumns / 2;
        }

        /// <summary>
        /// Hyperlink text is returned unchanged; the other flag picks two leading line breaks or an
        /// eight-space indent.
        /// </summary>
        private static string ModifyTextWithIconPos(string message, bool isTextBelow, bool isHyperLink)
        {
            if (isHyperLink)
            {
                return message;
            }
            if (isTextBelow)
            {
                return $"{"\r\n\r\n"}{message}";
            }
            return $"{new string(' ', 8)}{message}";
        }

        internal static void AlignAdviseMessages(Worksheet worksheet, ReportAssay reportAssay)
        {
            foreach (var item in reportAssay.AdviseMessagesCollection)
            {
                // Messages with MergeColumnsSpecified set are not widened.
                if (item.AdviseMessage.MergeColumnsSpecified)
                {
                    continue;
                }

                // Widens when single-line merging is requested or left unspecified, and passes the
                // custom row height only when one is specified.
                if (item.AdviseMessage.MergeColumnsForSingleLine || !item.AdviseMessage.MergeColumnsForSingleLineSpecified)
                {
                    AddHyperlinkMessage(item, worksheet, reportAssay, item.AdviseMessage.RowHeightSpecified ? item.AdviseMessage.RowHeight : 0);
                }
            }
        }

        internal static void SetAdviseMessageLocation(Worksheet worksheet, ReportAssay reportAssay)
        {
            foreach (var advisMessageInCell in reportAssay.AdviseMessagesCollection)
            {
                // The first picture anchored at the message's start cell; messages without one are
                // skipped.
                var requiredPicture = (from DrawingPicture pic in worksheet.Pictures
                                       where
                                           pic.UpperLeftColumn == advisMessageInCell.MessageStartColumn &&
                                           pic.UpperLeftRow == advisMessageInCell.MessageStartRow
                                       select pic).FirstOrDefault();

                if (requiredPicture == null)
                    continue;

                var cell = worksheet.Cells[advisMessageInCell.MessageStartRow, advisMessageInCell.MessageStartColumn];
                // Row height is settled first so the measurements below use the final row.
                SetRowHeightBaseOnValues(worksheet, cell, advisMessageInCell.AdviseMessage.RowHeightSpecified ? advisMessageInCell.AdviseMessage.RowHeight : 0);                

                var cellWidth = GetSingleLineTextWidth(cell);
                var mergedCellsPixelWidth = ColumnWidthAsPixel(cell, worksheet);
                var rowHeight = worksheet.Cells.GetRowHeightPixel(cell.Row);
                var msgHeight = cell.GetHeightOfValue();
                // When Icon position is above, we need to align the picture horizontally center, Otherwise,
                // We need to align the picture in middle
                if (advisMessageInCell.AdviseMessage.IconPosition == IconPosition.Left)
                {
                    PlaceImageInMiddle(requiredPicture, cell, worksheet, mergedCellsPixelWidth);
                }
                else
                {
                    PlaceImageWithAdviseMessage(requiredPicture, mergedCellsPixelWidth, rowHeight, cellWidth, msgHeight);
                }
            }
        }

        #endregion
    }
}
