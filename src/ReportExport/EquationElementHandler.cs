/*
 * Renders a MathML equation element as a picture on a slide. With a template, Render has the base
 * class find placeholder shapes tagged with the equation's Id, and UpdateShape draws the picture
 * at each placeholder's X and Y and asks for the placeholder to be removed. Without a template, it
 * appends a blank slide and draws at (10, 10). MakeNewSlide turns the element's XML into a bitmap,
 * adds it to the presentation's images and frames it on the given slide.
 */
using System;
using System.Drawing;

using NormeRex.Data.Xml;

using Asp = Aspose;

namespace ReportExport
{
    internal class EquationElementHandler : SlideElementHandler
    {
        /// <summary>
        /// Top-left position used when no template placeholder supplies one.
        /// </summary>
        internal const float DefaultLeft = 10.0F;
        internal const float DefaultTop = 10.0F;

        /// <summary>
        /// Required by the new() constraint in ElementDispatcher.Get.
        /// </summary>
        public EquationElementHandler() { }

        internal override void Render(Asp.Slides.Presentation presentation, BaseReportElement elementInfo, bool useTemplate)
        {
            ReportHelpers.RequireNotNull(presentation, "presentation");
            ReportHelpers.RequireNotNull(elementInfo, "elementInfo");

            ReportEquation reportEquation = (ReportEquation)elementInfo;

            if (useTemplate)
            {
                this.RemoveTaggedShapes(presentation, reportEquation);
            }
            else
            {
                this.MakeNewSlide(AddBlankSlide(presentation), reportEquation, DefaultLeft, DefaultTop);
            }
        }

        protected override void UpdateShape(BaseReportElement elementInfo, Asp.Slides.ISlide slide, Asp.Slides.AutoShape autoshape, out bool remove)
        {
            // Always asks for removal so the tag text does not stay beside the picture; the
            // picture keeps its own size and takes only the placeholder's top-left corner.
            remove = true;
            this.MakeNewSlide(slide, (ReportEquation)elementInfo, autoshape.X, autoshape.Y);
        }

        /// <summary>
        /// Draws onto the slide it is given and does not create one; left and top set the frame's
        /// top-left corner.
        /// </summary>
        private void MakeNewSlide(Asp.Slides.ISlide slide, ReportEquation equation, float left, float top)
        {
            string innerText;
            // A null equation or a null Any element gives an empty string, and then nothing is
            // drawn.
            if (equation == null)
                innerText = string.Empty;
            else
            {
                System.Xml.XmlElement element = equation.Any;
                if (element == null)
                    innerText = String.Empty;
                else
                    innerText = element.OuterXml;
            }

            string innerMathML = innerText;

            if (!String.IsNullOrEmpty(innerMathML))
            {
                // The using block disposes the bitmap once it has been added and framed.
                using (Bitmap equationBitmap = NormeRex.ReportXmlConversion.MathMLConverter.ToBitmap(innerMathML))
                {
                    Asp.Slides.IPPImage ippEquationImage = slide.Presentation.Images.AddImage(equationBitmap);
                    // The frame's width and height are taken from the added image.
                    Asp.Slides.IPictureFrame equationFrame = slide.Shapes.AddPictureFrame(Asp.Slides.ShapeType.Rectangle,
                                    left, top, ippEquationImage.Width, ippEquationImage.Height, ippEquationImage);

                    // A scale of 1.0 keeps the frame at the width and height just given.
                    equationFrame.RelativeScaleHeight = 1.0f;
                    equationFrame.RelativeScaleWidth = 1.0f;
                }
            }
        }
    }
}
