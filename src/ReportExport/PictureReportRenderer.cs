using System.IO;
using Aspose.Slides;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    ///     Converts a <see cref="ReportImage"/> into powerpoint using the Aspose library
    /// </summary>
    internal class PictureReportRenderer : SlideElementHandler
    {
        /// <summary>
        ///     Offset values for the image element to prevent the image touching the edge of the slide
        /// </summary>
        internal const float ImageLeft = 10f;
        /// <summary>
        /// Both offsets are in slide points and are applied only when the image gets a fresh blank
        /// slide; UpdateShape keeps the existing shape's position instead.
        /// </summary>
        internal const float ImageTop = 10f;
        
        #region Methods - Protected

        /// <summary>
        ///     Generates an image on a powerpoint slide
        /// </summary>
        /// <param name="presentation">Powerpoint presentation</param>
        /// <param name="element">Report element to base generation on</param>
        /// <param name="generatingTableArea">Generating image in a table area</param>        
        internal override void Render(Presentation presentation, BaseReportElement element, bool generatingTableArea)
        {
            // Get presentation and element
            ReportHelpers.RequireNotNull(presentation, "presentation");
            // The cast that follows throws InvalidCastException if the element is not a
            // ReportImage, so a renderer must only be handed its own element type.
            ReportHelpers.RequireNotNull(element, "elementInfo");
            ReportImage image = (ReportImage)element;

            // In a table area no new shape is created; tagged shapes for this element are removed
            // and the method returns before any slide is added.
            if (generatingTableArea)
            {
                RemoveTaggedShapes(presentation, image);
                return;
            }
            // Generate the image at the correct position and size on the slide
            GenerateReportImage(AddBlankSlide(presentation), image, PictureReportRenderer.ImageLeft, PictureReportRenderer.ImageTop);
        }

        /// <summary>
        ///     Sets the properties of an image on a slide
        /// </summary>
        /// <param name="elementInfo">Report element to base properties on</param>
        /// <param name="targetSlide">Powerpoint slide to set properties on</param>
        /// <param name="target">Image object</param>
        /// <param name="setPosition">Flag to determine whether the position of the image should be updated.</param>
        protected override void UpdateShape(
            BaseReportElement elementInfo,
            ISlide targetSlide,
            AutoShape target,
            out bool setPosition)
        {
            // Flag for setting position
            setPosition = true;
            
            // Set size
            GenerateReportImage(
                targetSlide,
                (ReportImage)elementInfo,
                target.X,
                target.Y);
        }

        #endregion

        #region Methods - Private

        /// <summary>
        ///     Generate report image as powerpoint slide image
        /// </summary>
        /// <param name="targetSlide">Slide to add image object to</param>
        /// <param name="reportImage">Details of report image</param>
        /// <param name="x">Offset in the x axis to place the shape</param>
        /// <param name="y">Offset in the y axis to place the shape</param>
        private void GenerateReportImage(
            ISlide targetSlide,
            ReportImage reportImage,
            float x,
            float y)
        {
            // Get the full path of the file to import
            reportImage.BuildFileName(base.XmlFilePath);

            // Get the stream of the image file
            Stream reportImageStream = ReportImageLoader.OpenImageStream(reportImage, base.XmlFilePath, false);
            // The image is added to the presentation-wide image collection, so each call adds an
            // entry even when the same file is rendered again.
            IPPImage powerpointImage = targetSlide.Presentation.Images.AddImage(reportImageStream);

            // Add the image to the slide
            IPictureFrame shape = targetSlide.Shapes.AddPictureFrame(
                ShapeType.Rectangle,
                x,
                y,
                powerpointImage.Width,
                powerpointImage.Height,
                powerpointImage);
            // Add the picture frame to the slide
            shape.RelativeScaleHeight = 1;
            // A scale of 1 on both axes keeps the frame at the image's own pixel size, so large
            // images can extend past the slide edge.
            shape.RelativeScaleWidth = 1;

            // Add hyperlink if defined
            if (!string.IsNullOrEmpty(reportImage.Link))
            {
                // Add a URI path
                IHyperlink link = shape.HyperlinkManager.SetExternalHyperlinkClick(reportImage.Link);
            }

            // Add picture lock if defined
            if (reportImage.Lock == true)
            {
                // Lock is compared with true so that a null or false value leaves the shape
                // unlocked.
                LockShape(shape);
            }

            // Dispose of the file stream
            reportImageStream.Dispose();
        }

        /// <summary>
        ///     Lock aspects of an image shape on a powerpoint slide
        /// </summary>
        /// <param name="shape">Shape to lock</param>
        private void LockShape(IPictureFrame shape)
        {
            // All four locks are set together; the frame can then be neither moved, rotated,
            // selected nor resized in PowerPoint.
            shape.ShapeLock.PositionLocked = true;
            shape.ShapeLock.RotationLocked = true;
            shape.ShapeLock.SelectLocked = true;
            shape.ShapeLock.SizeLocked = true;
        }

        #endregion
      
    }
}
