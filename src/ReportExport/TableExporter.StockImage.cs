using Aspose.Cells;
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal partial class TableExporter
    {
        /// <summary>
        /// Places a stock image at the cell, with the same sizing rules as InsertHeatmap. As an icon next to a value
        /// (a replicate's or a cell's icon), the value is indented by the image's width so both can be read.
        /// </summary>
        private void InsertStockImage(Cell targetCell, TableCell tableCell, StockImageType type, bool autoFitColumns, bool asIcon)
        {
            var cells = targetCell.Worksheet.Cells;

            int pictureIndex;
            using (var imageStream = StockImageLoader.OpenStockImage(type))
            {
                pictureIndex = targetCell.Worksheet.Pictures.Add(targetCell.Row, targetCell.Column, ReportImageLoader.ConvertToPng(imageStream));
            }
            var picture = targetCell.Worksheet.Pictures[pictureIndex];

            if (asIcon)
            {
                var text = targetCell.StringValue;
                if (!string.IsNullOrEmpty(text))
                {
                    ReportWorkbookHelpers.SetTextValue(targetCell, StockImageLoader.GetIndentation(type) + text);
                }
            }

            if (cells.GetRowHeightInch(targetCell.Row) < picture.HeightInch)
            {
                cells.SetRowHeightInch(targetCell.Row, picture.HeightInch);
            }

            if (cells.GetColumnWidthInch(targetCell.Column) < picture.WidthInch ||
                (autoFitColumns && !fittedColumnWidths.ContainsKey(targetCell.Column)))
            {
                cells.SetColumnWidthInch(targetCell.Column, picture.WidthInch);
                fittedColumnWidths[targetCell.Column] = picture.WidthInch;
            }
        }
    }
}
