using System.Drawing;
using System.IO;
using Aspose.Cells.Drawing;

namespace ReportExport
{

    /// <summary>
    /// Implements element/element export logic for image elements
    /// </summary>
    internal class ReportImageElement : IWorksheetPictureProvider
    {

        private readonly NormeRex.Data.Xml.ReportImage _reportImage;
        private readonly SheetLayoutState _exportContext;
        private readonly int _currentCellRow;
        private readonly int _currentCellColumn;
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportImageElement"/> class.
        /// </summary>
        /// <param name="reportImage">The report image.</param>
        /// <param name="exportContext">The export context.</param>
        /// <param name="currentCellRow">Current cell row.</param>
        /// <param name="currentCellColumn">Current cell column.</param>
        public ReportImageElement(NormeRex.Data.Xml.ReportImage reportImage, SheetLayoutState exportContext, int currentCellRow, int currentCellColumn)
        {
            _reportImage = reportImage;
            _exportContext = exportContext;
            _currentCellRow = currentCellRow;
            _currentCellColumn = currentCellColumn;
        }
        private NormeRex.Data.Xml.ReportImage ReportImage { get { return _reportImage; } }
        private SheetLayoutState ExportContext { get { return _exportContext; } }
        private int CurrentCellRow { get { return _currentCellRow; } }
        private int CurrentCellColumn { get { return _currentCellColumn; } }
        /// <summary>
        /// Adds the image to specified cell position and returns the interal Excel id of the picture
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <returns></returns>
        public int FindSheetIndex(Aspose.Cells.Worksheet worksheet)
        {
            Size actualImageSize;

            var pictureIndex = 0;
            
            // The opened stream is disposed inside CreateAndAddImage, so it must not be used after
            // this call.
            actualImageSize = CreateAndAddImage(ReportImageLoader.OpenImageStream(ReportImage, ExportContext.XmlFilePath, ExportContext.RenderThumbPlotsAsBitmap), worksheet, CurrentCellRow, CurrentCellColumn, out pictureIndex);

            var picture = worksheet.Pictures[pictureIndex];
            // Auto sizing is turned off first so the explicit width and height below are not
            // overridden.
            picture.IsAutoSize = false;
            picture.Width = actualImageSize.Width;
            picture.Height = actualImageSize.Height;
            // Locking the aspect ratio after setting both dimensions keeps the measured size
            // exactly while keeping later resizes proportional.
            picture.IsLockAspectRatio = true;


            // A link is added only when one is given; an empty link leaves the picture plain.
            if (!string.IsNullOrEmpty(ReportImage.Link))
            {
                var hyperlink = picture.AddHyperlink(ReportImage.Link);
            }

            picture.IsLocked = ReportImage.Lock;
            return pictureIndex;
        }

        /// <summary>
        /// Adds the image to specified cell position and removes the image before returning it
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <returns></returns>
        public Picture GetPicture(Aspose.Cells.Worksheet worksheet)
        {
            // The picture is added and then removed, so the sheet is left without it and the
            // caller gets the detached picture.
            var pictureId = FindSheetIndex(worksheet);
            var picture = worksheet.Pictures[pictureId];
            worksheet.Pictures.RemoveAt(pictureId);
            return picture;
        }

        /// <summary>
        /// Adds the image from the stream to the worksheet and returns its size.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="worksheet">The worksheet.</param>
        /// <param name="cellRow">The cell row.</param>
        /// <param name="cellColumn">The cell column.</param>
        /// <param name="returnPictureIndex">Index of the return picture.</param>
        /// <returns></returns>
        private Size CreateAndAddImage(Stream image, Aspose.Cells.Worksheet worksheet, int cellRow, int cellColumn, out int returnPictureIndex)
        {
            try
            {
                // Adding the picture reads the stream to its end.
                returnPictureIndex = worksheet.Pictures.Add(cellRow, cellColumn, image);
                // Rewind so the size is measured from the start of the image rather than from the
                // end of the stream.
                var r = image.Seek(0, SeekOrigin.Begin);
                return ReportImageLoader.GetImageSize(image);
            }
            finally
            {
                // The stream is disposed even when adding or measuring fails; a null stream is
                // tolerated here.
                image?.Dispose();
            }
        }
    }
}
