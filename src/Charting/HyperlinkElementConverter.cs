namespace Charting
{
    using System.Xml;

    using XmlToExcel;
    using XmlToExcel.ObjectModel;

    /// <summary>
    /// Parses an XML node of type "Hyperlink" into an object containing all the information necessary for creating an
    /// Excel element representing the XML node.
    /// </summary>
    internal class HyperlinkElementConverter : TextElementConverter
    {
        /// <summary>
        /// The attribute indicating a URI link.
        /// </summary>
        protected const string LinkName = "Link";

        /// <summary>
        /// The attribute indicating text to display when hovering over the link.
        /// </summary>
        protected const string ScreenTipName = "ScreenTip";

        /// <summary>
        /// Initializes a new instance of the hyperlink element converter class.
        /// </summary>
        public HyperlinkElementConverter()
        {
        }

        /// <summary>
        /// Parses an XML node into an object containing all the information necessary for creating an Excel element.
        /// </summary>
        /// <param name="node">The node to parse.</param>
        /// <returns>The corresponding element information.</returns>
        internal override ElementInfo CreateElementInfo(XmlNode node)
        {
            HelperUtilities.ValidateNotNull(node, "node");

            HyperlinkInfo hyperlinkInfo = new HyperlinkInfo(node.Attributes[XmlConstants.NameAttribute].Value);
            // Shared text attributes are read first, so Text comes from the node's inner text and
            // becomes the link's display text.
            this.ReadProperties(node, hyperlinkInfo);

            // Link and ScreenTip stay unset when their attributes are absent.
            if (node.Attributes[LinkName] != null)
            {
                hyperlinkInfo.Link = node.Attributes[LinkName].Value;
            }

            if (node.Attributes[ScreenTipName] != null)
            {
                hyperlinkInfo.ScreenTip = node.Attributes[ScreenTipName].Value;
            }

            return hyperlinkInfo;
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
            // An elementInfo that is not a HyperlinkInfo yields null here and fails on the Link
            // access below.
            HyperlinkInfo hyperlinkInfo = elementInfo as HyperlinkInfo;

            // The link is attached before WriteToWorksheet runs, so it uses the position before
            // the column is reset to LastElementEndColumn; the two can differ when they are not
            // already equal.
            Aspose.Cells.Cell cell = worksheet.Cells[
                elementPosition.CurrentCellRow,
                elementPosition.CurrentCellColumn];
            // The link covers one row and one column at the cell's address; a merged range is not
            // covered by the link itself.
            int hyperlinkIndex = worksheet.Hyperlinks.Add(cell.Name, 1, 1, hyperlinkInfo.Link);
            worksheet.Hyperlinks[hyperlinkIndex].TextToDisplay = hyperlinkInfo.Text;
            worksheet.Hyperlinks[hyperlinkIndex].ScreenTip = hyperlinkInfo.ScreenTip;

            // False keeps the cell value from being written over the hyperlink's display text,
            // while height, merge, style and position still update.
            this.WriteToWorksheet(worksheet, elementPosition, elementInfo, false);
        }
    }
}
