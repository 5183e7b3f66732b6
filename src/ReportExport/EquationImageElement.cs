using Aspose.Cells.Drawing;
using System.Drawing;
using System.IO;

namespace ReportExport
{
    /// <summary>
    /// Places a prepared equation image stream at a fixed cell, optionally shifting it
    /// horizontally.
    /// </summary>
    internal class EquationImageElement : IWorksheetPictureProvider
    {
        private readonly MemoryStream _fixImageStreamSize;
        private readonly int _currentCellRow;
        private readonly int _currentCellColumn;
        /// <summary>
        /// Initializes a new instance of the <see cref="EquationImageElement"/> class.
        /// </summary>
        /// <param name="currentCellRow">Current cell row.</param>
        /// <param name="currentCellColumn">Current cell column.</param>
        /// <param name="fixImageStreamSize">Size of the fix image stream.</param>
        public EquationImageElement(int currentCellRow, int currentCellColumn, MemoryStream fixImageStreamSize)
        {
            _currentCellRow = currentCellRow;
            _currentCellColumn = currentCellColumn;
            _fixImageStreamSize = fixImageStreamSize;
        }

        /// <summary>
        /// Gets or sets the equation picture coordinates.
        /// </summary>
        /// <value>
        /// The equation picture coordinates.
        /// </value>
        public PointF? EquationPictureCoordinates { get; set; }

        private int CurrentCellRow { get { return _currentCellRow; } }
        private int CurrentCellColumn { get { return _currentCellColumn; } }

        private MemoryStream FixImageStreamSize { get { return _fixImageStreamSize; } }
        /// <summary>
        /// Adds the image to specified cell position and returns the interal Excel id of the picture
        /// </summary>
        /// <param name="worksheet">The worksheet the image will added to.</param>
        /// <returns></returns>
        public int FindSheetIndex(Aspose.Cells.Worksheet worksheet)
        {

            // The stream is passed as is and is not rewound or disposed here, so it must be
            // positioned at the image data.
            var pictureIndex = worksheet.Pictures.Add(CurrentCellRow, CurrentCellColumn, FixImageStreamSize);
            var picture = worksheet.Pictures[pictureIndex];
            // Only X is applied; the Y of the coordinates has no effect.
            if (EquationPictureCoordinates.HasValue)
            {
                picture.X = (int)EquationPictureCoordinates.Value.X;
            }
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
    }
}
