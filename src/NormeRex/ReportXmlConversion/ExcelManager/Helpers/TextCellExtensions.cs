/*
 * Sizes rows and draws borders for Aspose.Cells cells that hold ReportText. AdjustHeight first
 * tries an explicit row height, then skips unwrapped Default-style text, and otherwise auto-fits
 * the row before padding and clamping it in pixels. SetBorders draws thin black edges for any
 * style except Default and Plain, outlining the whole merged range when the cell is merged.
 */
using Aspose.Cells;
using NormeRex.Data.Xml;
using System;
using System.Drawing;

namespace NormeRex.ReportXmlConversion.ExcelManager.Helpers
{
    public static class TextCellExtensions
    {
        /// <summary>
        /// Lower and upper pixel bounds applied after auto-fit; the upper one also limits explicit
        /// heights in TrySetAutoRowHeight.
        /// </summary>
        private const int MinimumHeightPixels = 35;

        private const int MaximumHeightPixels = 409;

        public static void AdjustHeight(this ReportText nodeData, Cell cell)
        {
            // Each check returns early, so auto-fit and padding run only when there is no usable
            // explicit height and the text is styled or wrapped.
            if (TrySetAutoRowHeight(nodeData, cell))
                return;

            if (IsDefaultStyleWithoutWrap(nodeData))
                return;

            // Fits only this cell's column, and fits merged cells line by line as set in
            // GetAutoFitOptions.
            cell.Worksheet.AutoFitRow(
                cell.Row,
                cell.Column,
                cell.Column,
                GetAutoFitOptions());

            AdjustHeightForPaddingAndMinMax(nodeData, cell);
        }

        private static bool TrySetAutoRowHeight(ReportText nodeData, Cell cell)
        {
            var worksheet = cell.Worksheet;

            double height =
                nodeData.RowHeightSpecified ? nodeData.RowHeight : 0;

            // Only a height strictly between 0 and 409 is applied; an unspecified height becomes 0
            // and, like 409 or more, returns false.
            if ((height > 0) && (height < MaximumHeightPixels))
            {
                worksheet.Cells.SetRowHeight(cell.Row, height);

                return true;
            }

            return false;
        }

        private static bool IsDefaultStyleWithoutWrap(ReportText nodeData)
        {
            return nodeData.Style == ReportTextStyle.Default
                && !nodeData.WrapText;
        }

        private static AutoFitterOptions GetAutoFitOptions()
        {
            return new AutoFitterOptions
            {
                AutoFitMergedCellsType = AutoFitMergedCellsType.EachLine
            };
        }

        private static void AdjustHeightForPaddingAndMinMax(
            ReportText nodeData,
            Cell cell)
        {
            var worksheet = cell.Worksheet;
            // Padding is added before clamping: 20 px fitted plus 64 for Control gives 84, 10 plus
            // 16 gives 26 and is raised to 35, and 400 plus 16 gives 416 and is cut to 409.
            int rowHeight = worksheet.Cells.GetRowHeightPixel(cell.Row) + GetPadding(nodeData);

            rowHeight = Math.Min(Math.Max(MinimumHeightPixels, rowHeight), MaximumHeightPixels);

            worksheet.Cells.SetRowHeightPixel(cell.Row, rowHeight);
        }

        private static int GetPadding(ReportText nodeData)
        {
            return nodeData.Style == ReportTextStyle.Control ? 64 : 16;
        }        

        public static void SetBorders(
            this ReportText nodeData,
            Cell cell)
        {
            if (!IsBorderedStyle(nodeData))
                return;

            var style = cell.GetStyle();

            SafeSetBorder(style, BorderType.TopBorder);

            SafeSetBorder(style, BorderType.BottomBorder);

            SafeSetBorder(style, BorderType.LeftBorder);

            // A merged cell gets all four outline edges across its merged range, while an unmerged
            // cell gets its right edge on its own style.
            if (cell.IsMerged)
            {
                var range = cell.GetMergedRange();

                range.SetOutlineBorder(
                    BorderType.LeftBorder,
                    CellBorderType.Thin,
                    Color.Black);

                range.SetOutlineBorder(
                    BorderType.RightBorder,
                    CellBorderType.Thin,
                    Color.Black);

                range.SetOutlineBorder(
                    BorderType.TopBorder,
                    CellBorderType.Thin,
                    Color.Black);

                range.SetOutlineBorder(
                    BorderType.BottomBorder,
                    CellBorderType.Thin,
                    Color.Black);
            }
            else
            {
                SafeSetBorder(style, BorderType.RightBorder);
            }

            cell.SetStyle(style);
        }

        private static void SafeSetBorder(
            Style style,
            BorderType borderType)
        {
            // A null border taken from the collection is left unchanged.
            var border = style.Borders[borderType];

            if (border == null)
                return;

            border.LineStyle = CellBorderType.Thin;
            border.Color = Color.Black;
        }

        public static bool IsBorderedStyle(this ReportText textInfo)
        {
            return textInfo.Style != ReportTextStyle.Default
                && textInfo.Style != ReportTextStyle.Plain;
        }
    }
}
