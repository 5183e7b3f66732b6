using System.Drawing;
using System.IO;
using Aspose.Words;
using Aspose.Words.Drawing;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    /// Represents a XmlNode for an image.
    /// </summary>
    class ImageReportElementConverter : ElementRenderer
    {
        #region fields

        private readonly string _xmlFilePath;

        #endregion fields

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageReportElementConverter"/> class.
        /// </summary>
        /// <param name="properties">Report properties used during insert.</param>
        /// <param name="document">Document being created from doc xml.</param>
        /// <param name="showAllImages">Flag indicating that all images should be shown during import and conversion. If False only a place holder will be inserted.</param>
        /// <param name="xmlFilePath">The path to the xml file being processed.</param>
        public ImageReportElementConverter(WatermarkSettingsBase properties, Document document, bool showAllImages, string xmlFilePath)
            : base(properties, document, showAllImages)
        {
            _xmlFilePath = xmlFilePath;
        }

        private string XmlFilePath => _xmlFilePath;

        #region overrides

        protected override Node CreateNode(DocumentBuilder builder, BaseReportElement element)
        {
            // The cast throws if this converter is handed anything other than a ReportImage.
            var img = (ReportImage) element;

            // Macros are resolved before the stream is opened, so the image source that gets
            // loaded is the one after macro handling.
            ReportHelpers.HandleMacros(img, XmlFilePath);

            // The stream is disposed when this block exits, so the shape has to be built and
            // returned inside it.
            using (var stream = ReportImageLoader.OpenImageStream(img, XmlFilePath, false))
            {
                var shape = CreateImageShape(stream, builder);

                if (!string.IsNullOrEmpty(img.Link))
                    shape.HRef = img.Link;

                return shape;
            }
        }

        /// <summary>
        /// Sizes the shape from the bitmap's pixel dimensions instead of keeping the size
        /// InsertImage picks.
        /// </summary>
        private Shape CreateImageShape(Stream imgStream, DocumentBuilder builder)
        {
            // The two false arguments skip embedded colour management and image data validation
            // while loading.
            var img = Image.FromStream(imgStream, false, false);

            var shape = builder.InsertImage(img);
            // Pixel dimensions are converted to points because shape sizes are measured in points.
            shape.Width = ConvertUtil.PixelToPoint(img.Width);
            shape.Height = ConvertUtil.PixelToPoint(img.Height);

            return shape;
        }

        #endregion overrides
    }
}
