namespace Charting
{
    using System.Globalization;
    using System.Xml;
    using Aspose.Cells.Drawing;
    using XmlToExcel;
    using XmlToExcel.ObjectModel;

    /// <summary>
    /// Parses an XML node of type "Watermark" into an object containing all the information necessary for creating an
    /// Excel element representing the XML node.
    /// </summary>
    internal class WatermarkElementConverter : ElementRenderer
    {
        /// <summary>
        /// The attribute containing the watermark text.
        /// </summary>
        protected const string TextName = "Text";

        /// <summary>
        /// The attribute containing the transparency of the watermark.
        /// </summary>
        protected const string TransparencyName = "Transparency";

        /// <summary>
        /// Parses an XML node into an object containing all the information necessary for creating an Excel element.
        /// </summary>
        /// <param name="node">The node to parse.</param>
        /// <returns>The corresponding element information.</returns>
        internal override ElementInfo CreateElementInfo(XmlNode node)
        {
            HelperUtilities.ValidateNotNull(node, "node");
            WatermarkInfo watermarkInfo = new WatermarkInfo(node.Attributes[XmlConstants.NameAttribute].Value);

            // Sheet is read with an empty namespace, unlike Text and Transparency, which use the
            // unqualified indexer.
            if (node.Attributes[XmlConstants.SheetAttribute, XmlConstants.EmptyString] != null)
            {
                watermarkInfo.SheetName = node.Attributes[XmlConstants.SheetAttribute, XmlConstants.EmptyString].Value;
            }

            if (node.Attributes[TextName] != null)
            {
                watermarkInfo.Text = node.Attributes[TextName].Value;
            }

            if (node.Attributes[TransparencyName] != null)
            {
                // The value is parsed with the invariant culture, so a dot decimal separator is
                // expected; no range check is applied.
                watermarkInfo.Transparency = double.Parse(node.Attributes[TransparencyName].Value, CultureInfo.InvariantCulture);
            }
            else
            {
                // Default used when no Transparency attribute is given, leaving the watermark
                // mostly see-through.
                watermarkInfo.Transparency = 0.88;
            }

            return watermarkInfo;
        }

        /// <summary>
        /// Executes parsed element information in Excel.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the element.</param>
        /// <param name="elementPosition">Holds the current position in the worksheet.</param>
        /// <param name="elementInfo">The element information.</param>
        internal override void RenderElement(
            Aspose.Cells.Worksheet worksheet,
            SheetLayoutState elementPosition,
            ElementInfo elementInfo)
        {
            // Unlike text elements, the watermark never reads or changes the sheet position.
            HelperUtilities.ValidateNotNull(worksheet, Worksheet);
            HelperUtilities.ValidateNotNull(elementPosition, ElementPosition);
            HelperUtilities.ValidateNotNull(elementInfo, "elementInfo");

            WatermarkInfo watermarkInfo = (WatermarkInfo)elementInfo;

            // Text effect in Arial Black at size 36, not bold or italic, anchored at the top-left
            // cell, offset 100 and 30, sized 200 by 100.
            Shape shape = worksheet.Shapes.AddTextEffect(
                MsoPresetTextEffect.TextEffect1,
                watermarkInfo.Text,
                "Arial Black",
                36,
                false,
                false,
                0,
                0,
                100,
                30,
                200,
                100);

            MsoFillFormat fillFormat = shape.FillFormat;
            // Only the fill is made transparent; the outline is hidden separately so no border
            // shows.
            fillFormat.Transparency = watermarkInfo.Transparency;

            MsoLineFormat lineFormat = shape.LineFormat;
            lineFormat.IsVisible = false;
        }
    }
}
