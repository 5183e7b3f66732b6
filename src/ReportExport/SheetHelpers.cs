/*
 * Static helpers for exporting report data to spreadsheets with Aspose.Cells. They map report
 * alignments to cell alignments, turn column numbers into letter names, add up how many columns a
 * worksheet section's elements take on the left and right, cut a string at its first '!', and
 * measure the widest line of a multiline cell. The helpers share no state. GetMultilineWidth
 * briefly changes the cell's value and puts it back before returning.
 */
using System;
using System.Linq;
using Aspose.Cells;
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal static class SheetHelpers
    {
        #region Helper Methods

        internal static TextAlignmentType MapAlignment(Alignment textAlignment)
        {
            switch (textAlignment)
            {
                case Alignment.Centre:
                    return TextAlignmentType.Center;
                case Alignment.Right:
                    return TextAlignmentType.Right;
                case Alignment.Left:
                // Left and any unlisted value fall through to left alignment.
                default:
                    return TextAlignmentType.Left;
            }
        }

        /// <summary>
        /// Expects a 1-based index. For 28: modulo 1 gives 'B' and dividend becomes 1, then modulo
        /// 0 gives 'A', so the result is "AB". Zero or negative input returns an empty string.
        /// </summary>
        internal static string ColumnLetter(int collumnIndex)
        {
            int dividend = collumnIndex;
            string columnName = string.Empty;
            
            while (dividend > 0)
            {
                int modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo) + columnName;
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }

        /// <summary>
        /// Returns a column count, not a row count: the widest left-side run plus the widest
        /// right-side run, which are also returned through the out parameters.
        /// </summary>
        internal static int MeasureElementHeight(WorksheetSection sheetTable, out int leftTotalColumnCount, out int rightTotalColumnCount)
        {
            leftTotalColumnCount = 0;
            rightTotalColumnCount = 0;
            int currentColumnCount = 0;
            
            foreach (BaseReportElementWithId re in sheetTable.Elements.OfType<BaseReportElementWithId>())
            {
                // A non-floating element starts a new run, while a floating one adds its spacing
                // to the current run. For example, a text merged over 3 columns, then a floating
                // text with FloatSpacing 1 merged over 2, gives 3 + 1 + 2 = 6.
                if (!re.Float)
                {
                    currentColumnCount = 0;
                }
                else
                {
                    currentColumnCount += (int)re.FloatSpacing;
                }

                bool elementIsRightAligned = re.ElementAlignmentSpecified &&
                                             re.ElementAlignment == BaseReportElementWithIdElementAlignment.Right;
                // Right-aligned elements always start their own run, measured separately from the
                // left side.
                if (elementIsRightAligned)
                {
                    currentColumnCount = 0;
                }

                currentColumnCount += re.ColSpacingBefore;
                
                GroupTable subGroup = re as GroupTable;
                ReportChart reportChart;
                ReportText reportText;
                if (subGroup != null)
                {
                    currentColumnCount += ReportHelpers.ComputeTotalColumns(subGroup);
                }
                else if ((reportChart = re as ReportChart) != null)
                {
                    currentColumnCount += ReportHelpers.ComputeChartRows(reportChart);
                }
                else if ((reportText = re as ReportText) != null)
                {
                    // Text without MergeColumns counts as one column.
                    currentColumnCount += reportText.MergeColumnsSpecified ? (int)reportText.MergeColumns : 1;
                }

                if (elementIsRightAligned)
                {
                    if (currentColumnCount > rightTotalColumnCount)
                    {
                        rightTotalColumnCount = currentColumnCount;
                    }
                }
                else
                {
                    if (currentColumnCount > leftTotalColumnCount)
                    {
                        leftTotalColumnCount = currentColumnCount;
                    }
                }
            }

            return leftTotalColumnCount + rightTotalColumnCount;
        }

        internal static string TextBeforeMarker(string valueString)
        {
            // "abc!def" gives "abc", and a leading '!' gives an empty string. With no '!' the
            // result is null, not the input.
            if (valueString.IndexOf('!') >= 0)
            {
                return valueString.Substring(0, valueString.IndexOf('!'));
            }
            
            return null;
        }

        internal static double GetMultilineWidth(Cell cell)
        {
            // Ensure linebreaks are normalized
            string multilineString = cell.StringValue;
            // Splits on the platform newline and on bare "\n" so both line-ending styles break
            // lines. Empty lines are dropped.
            var lines = multilineString.Split(new string[] { System.Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            if (lines.Count <= 1)
            {
                return cell.GetWidthOfValue();
            }


            // Plug in each line as cell content and find the biggest line width
            object originalContent = cell.Value;
            int maxWidth = 0;

            foreach (var l in lines)
            {
                // Each line is measured by putting it into the cell, so the original value must be
                // restored afterwards.
                cell.Value = l + " "; // Add a whitespace to try to account for no autofit on align cells
                if (cell.GetWidthOfValue() > maxWidth)
                {
                    maxWidth = cell.GetWidthOfValue();
                }
            }

            cell.Value = originalContent;

            return maxWidth;
        }
        #endregion
    }
}
