/*
 * Declares two operations on an Aspose.Cells worksheet, one giving an int index and one giving a
 * Picture.
 */
namespace ReportExport
{
    internal interface IWorksheetPictureProvider
    {
        int FindSheetIndex(Aspose.Cells.Worksheet worksheet);
        Aspose.Cells.Drawing.Picture GetPicture(Aspose.Cells.Worksheet worksheet);
    }
}
