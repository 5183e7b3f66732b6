using Aspose.Slides;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    ///     Converts a <see cref="ReportHyperlink"/> into Powerpoint using the Aspose library
    /// </summary>
    internal class HyperlinkReportRenderer : SlideElementHandler
    {
        #region Class

        // Margin offset values for the default position of the element
        private const int OffsetX = 150;
        /// <summary>
        /// Same default offset as text boxes, so hyperlinks and text land at the same spot on a new
        /// slide.
        /// </summary>
        private const int OffsetY = 75;

        // Default size of the element in pixels when adding a textbox
        private const int DefWidth = 350;
        /// <summary>
        /// Same fixed 350 by 350 box size used for plain text elements.
        /// </summary>
        private const int DefHeight = 350;

        #endregion

        #region Methods - Protected

        /// <summary>
        ///     Generates a hyperlink on a powerpoint slide
        /// </summary>
        /// <param name="presentation">Powerpoint presentation</param>
        /// <param name="element">Report element to base generation on</param>
        /// <param name="generatingTableArea">Generating hyperlink in a table area</param>     
        internal override void Render(Presentation presentation, BaseReportElement element, bool generatingTableArea)
        {
            // Get Element (hyperlink)
            ReportHelpers.RequireNotNull(presentation, "presentation");
            // The following cast throws if the element is not a ReportHyperlink.
            ReportHelpers.RequireNotNull(element, "elementInfo");
            ReportHyperlink hyperlink = (ReportHyperlink)element;

            // In table areas only the tagged shapes are removed; nothing is added.
            if (generatingTableArea)
            {
                RemoveTaggedShapes(presentation, hyperlink);
                return;
            }
            // Insert text with hyperlink as textbox shape onto slide using default position and size
            GenerateTextInBox(presentation, hyperlink);
        }

        /// <summary>
        ///     Sets the properties of a hyperlink on a slide
        /// </summary>
        /// <param name="elementInfo">Report element to base properties on</param>
        /// <param name="targetSlide">Powerpoint slide to set properties on</param>
        /// <param name="target">Text object</param>
        /// <param name="setPosition">Flag to determine whether the position of the text should be updated.</param>
        protected override void UpdateShape(
            BaseReportElement elementInfo,
            ISlide targetSlide,
            AutoShape target,
            out bool setPosition)
        {
            // Flag for setting position
            setPosition = false;

            // Get Element (hyperlink)
            ReportHyperlink hyperlink = (ReportHyperlink)elementInfo;

            // Add text to target object shape
            target.TextFrame.Text = TemplateTextResolver.ResolveTemplateTokens(ReportHelpers.GetHyperlinkText(hyperlink));

            // Add the URI link to the text
            IHyperlink link = target.HyperlinkManager.SetExternalHyperlinkClick(hyperlink.Link);
        }

        #endregion

        #region Methods - Private

        /// <summary>
        ///     Generates a text box on a slide with the new text
        /// </summary>
        /// <param name="presentation">Powerpoint presentation</param>
        /// <param name="text">Text details</param>
        private void GenerateTextInBox(Presentation presentation, BaseReportElement text)
        {
            // The link itself is passed on as a BaseReportElement, so the shared text filler
            // receives it without its hyperlink-specific type.
            TextShapes.FillShapeFromElement(AddBlankSlide(presentation).Shapes.AddAutoShape(ShapeType.Rectangle, HyperlinkReportRenderer.OffsetX, HyperlinkReportRenderer.OffsetY, HyperlinkReportRenderer.DefWidth, HyperlinkReportRenderer.DefHeight), text, ReportProperies);
        }

        #endregion
    }
}
