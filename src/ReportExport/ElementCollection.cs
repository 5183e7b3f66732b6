using System.Collections.Generic;
using Aspose.Cells;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    /// Holds picture providers so they can all be placed on a worksheet in one pass, in the order
    /// they were added.
    /// </summary>
    internal class ElementCollection
    {
        private readonly List<IWorksheetPictureProvider> _images = new List<IWorksheetPictureProvider>();

        /// <summary>
        /// Adds an image to the bundle
        /// </summary>
        /// <param name="image">The image.</param>
        public void AddElement(IWorksheetPictureProvider image)
        {
            _images.Add(image);
        }

        /// <summary>
        /// Adds all the images in the bundle to the worksheet
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        public void InsertAllPictures(Worksheet worksheet)
        {
            // FindSheetIndex adds each picture to the sheet; the returned index is not kept.
            _images.ForEach(x =>
            {
                int p = x.FindSheetIndex(worksheet);
            });
        }
    }
}
