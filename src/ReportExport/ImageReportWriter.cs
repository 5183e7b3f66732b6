/*
 * Places one report image on the worksheet. It advances the layout cursor and takes an explicit
 * row and column if the image sets either one, otherwise the cursor position. It then registers a
 * picture element with the layout options and stores the picture's height, counted in rows, as the
 * current element height.
 */
#region namespaces

using Aspose.Cells;
using Aspose.Cells.Drawing;

using NormeRex.Data.Xml;
#endregion
    
namespace ReportExport
{
    class ImageReportWriter : ReportElementWriter
    {
        public ImageReportWriter() {}

        internal override void WriteElement(Worksheet xlWorksheet, SheetLayoutState xlReportDocument, BaseReportElement baseReportElement)
        {
            ReportImage pImage = (ReportImage)baseReportElement;

            ReportHelpers.MoveToNextCell(pImage, xlReportDocument);

            // The column is reset only after MoveToNextCell has run, so it uses whatever end
            // column that call leaves behind.
            xlReportDocument.CurrentColumn = xlReportDocument.LastElementEndColumn;
            xlReportDocument.LastElementStartRow = xlReportDocument.CurrentCellRow;
            int pPictureRow;
            int pPictureCol;
            // If either flag is set, both Row and Col are taken from the image, so an unflagged
            // one keeps its default value.
            if (pImage.RowSpecified || pImage.ColSpecified)
            {
                pPictureRow = pImage.Row;
                pPictureCol = pImage.Col;
            }
            else
            {
                pPictureRow = xlReportDocument.CurrentCellRow;
                pPictureCol = xlReportDocument.CurrentColumn;
            }
            ReportImageElement pPictureElement = new ReportImageElement(pImage, xlReportDocument, pPictureRow, pPictureCol);
            xlReportDocument.Options.AddElement(pPictureElement);

            Picture pInsertPicture = pPictureElement.GetPicture(xlWorksheet);
            // The row count is measured from the current row, using the picture just obtained from
            // the worksheet.
            xlReportDocument.CurrentElementSetHeight = ReportWorkbookHelpers.CountRowsForPictureHeight(xlWorksheet, pInsertPicture, xlReportDocument.CurrentCellRow);
        }
    }
}
