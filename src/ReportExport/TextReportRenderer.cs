using Aspose.Slides;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    ///     Converts a <see cref="ReportText"/> Powerpoint using the Aspose library
    /// </summary>
    internal class TextReportRenderer : SlideElementHandler
    {
        #region Class

        // Margin offset values for the default position of the element
        private const int OffsetX = 150;
        /// <summary>
        /// Text boxes start 150 points from the left and 75 from the top of a new blank slide.
        /// </summary>
        private const int OffsetY = 75;

        // Default size of the element in pixels when adding a textbox
        private const int DefWidth = 350;
        /// <summary>
        /// Every new text box gets this fixed 350 by 350 size whatever the length of its text.
        /// </summary>
        private const int DefHeight = 350;

        #endregion

        #region Methods - Protected

        /// <summary>
        ///     Generates a text on a powerpoint slide
        /// </summary>
        /// <param name="presentation">Powerpoint presentation</param>
        /// <param name="element">Report element to base generation on</param>
        /// <param name="generatingTableArea">Generating text in a table area</param>     
        internal override void Render(Presentation presentation, BaseReportElement element, bool generatingTableArea)
        {
            // Get presentation and element
            ReportHelpers.RequireNotNull(presentation, "presentation");
            // The cast throws if the element is not a ReportText, so callers must pair elements
            // with their own renderer.
            ReportHelpers.RequireNotNull(element, "elementInfo");
            ReportText reportText = (ReportText)element;

            // For table areas, existing tagged shapes are removed and no slide or text box is
            // created.
            if (generatingTableArea)
            {
                RemoveTaggedShapes(presentation, reportText);
                return;
            }
            // Each text element gets its own new blank slide.
            GenerateTextInBox(presentation, reportText);
        }

        /// <summary>
        ///     Sets the properties of a text on a slide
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

            // Get Element (text)
            ReportText text = (ReportText)elementInfo;

            // Add text to target object shape
            target.TextFrame.Text = (text.Text != null) ? TemplateTextResolver.ResolveTemplateTokens(text.Text[0]) : string.Empty;
        }

        #endregion

        #region Methods - Private

        /// <summary>
        ///     Generates a text box on a slide with the new text
        /// </summary>
        /// <param name="presentation">Powerpoint presentation</param>
        /// <param name="text">Text details</param>
        private void GenerateTextInBox(Presentation presentation, ReportText text)
        {
            // Insert text as textbox shape onto slide using default position and size
            TextShapes.FillShapeFromElement(
                AddBlankSlide(presentation).Shapes.AddAutoShape(
                    ShapeType.Rectangle,
                    TextReportRenderer.OffsetX,
                    TextReportRenderer.OffsetY,
                    TextReportRenderer.DefWidth,
                    TextReportRenderer.DefHeight),
                text,
                ReportProperies);
        }

        #endregion
    }
}
