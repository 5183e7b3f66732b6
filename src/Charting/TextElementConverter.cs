namespace Charting
{
    using System.Xml;

    using XmlToExcel;
    using XmlToExcel.ObjectModel;

    /// <summary>
    /// Base class for element parsers that parse elements which contain text into a TextInfo object.
    /// </summary>
    internal class TextElementConverter : ElementRenderer
    {
        protected const string WrapTextName = "WrapText";
        protected const string BoldName = "Bold";

        /// <summary>
        /// Parses an XmlNode into an element object containing all the relevant information
        /// for creating and populating the element in Excel.
        /// </summary>
        /// <param name="node">The node to parse.</param>
        /// <returns>The resulting element object.</returns>
        internal override ElementInfo CreateElementInfo(XmlNode node)
        {
            HelperUtilities.ValidateNotNull(node, "node");

            // A missing Name attribute makes this indexer return null and throws on Value.
            TextInfo info = new TextInfo(node.Attributes[XmlConstants.NameAttribute].Value);

            this.ReadProperties(node, info);
            return info;
        }

        /// <summary>
        /// Parses an XmlNode into an element object containing all the relevant information
        /// for creating and populating the element in Excel.
        /// </summary>
        /// <param name="node">The node to parse.</param>
        /// <param name="textInfo">A container for holding element information.</param>
        protected internal void ReadProperties(XmlNode node, TextInfo textInfo)
        {
            this.ReadCommonAttributes(node, textInfo);
            textInfo.Text = node.InnerText;

            // Height and Merge are parsed with TryParseNumericValue; the merge value is truncated
            // toward zero by the int cast.
            if (node.Attributes[XmlConstants.HeightAttribute, XmlConstants.EmptyString] != null)
            {
                textInfo.Height = HelperUtilities.TryParseNumericValue(
                    node.Attributes[XmlConstants.HeightAttribute, XmlConstants.EmptyString].Value);
            }

            if (node.Attributes[XmlConstants.MergeAttribute, XmlConstants.EmptyString] != null)
            {
                textInfo.MergeColumns = (int)HelperUtilities.TryParseNumericValue(
                    node.Attributes[XmlConstants.MergeAttribute, XmlConstants.EmptyString].Value);
            }

            // WrapText and Bold use bool.Parse, so any value other than "true" or "false"
            // (case-insensitive) throws.
            if (node.Attributes[WrapTextName, XmlConstants.EmptyString] != null)
            {
                textInfo.WrapText = bool.Parse(
                    node.Attributes[WrapTextName, XmlConstants.EmptyString].Value);
            }

            if (node.Attributes[BoldName] != null)
            {
                textInfo.IsBold = bool.Parse(node.Attributes[BoldName].Value);
            }
        }

        /// <summary>
        /// Writes the element information to the worksheet.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the element.</param>
        /// <param name="elementPosition">Holds the current position in the worksheet.</param>
        /// <param name="elementInfo">The element information.</param>
        internal override void RenderElement(
            Aspose.Cells.Worksheet worksheet,
            SheetLayoutState elementPosition,
            ElementInfo elementInfo)
        {
            this.WriteToWorksheet(worksheet, elementPosition, elementInfo, true);
        }

        /// <summary>
        /// Writes the element information to the worksheet.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the element.</param>
        /// <param name="elementPosition">Holds the current position in the worksheet.</param>
        /// <param name="elementInfo">The element information.</param>
        /// <param name="setHeight">Whether to write the element text into the cell.</param>
        protected internal void WriteToWorksheet(
            Aspose.Cells.Worksheet worksheet,
            SheetLayoutState elementPosition,
            ElementInfo elementInfo,
            bool setHeight)
        {
            // The row and column advance below is shared state; each text element starts at the
            // column where the previous one ended and moves the row down by one.
            HelperUtilities.ValidateNotNull(worksheet, Worksheet);
            HelperUtilities.ValidateNotNull(elementPosition, ElementPosition);
            HelperUtilities.ValidateNotNull(elementInfo, "elementInfo");

            TextInfo textInfo = (TextInfo)elementInfo;

            elementPosition.LastElementStartRow = elementPosition.CurrentCellRow;
            // Columns accumulate across calls: after a merge of 3 starting at column 2, the next
            // element starts at column 5, while the row is reset only by the caller.
            elementPosition.CurrentCellColumn = elementPosition.LastElementEndColumn;
            
            Aspose.Cells.Cell cell = worksheet.Cells[elementPosition.CurrentCellRow, elementPosition.CurrentCellColumn];

            // Despite its name, this flag controls whether the text is written into the cell; the
            // hyperlink converter passes false because the hyperlink supplies the display text.
            if (setHeight)
            {
                cell.PutValue(textInfo.Text);
            }

            if (textInfo.Height.HasValue)
            {
                // A missing Height leaves the row at its current height rather than resetting it.
                worksheet.Cells.Rows[elementPosition.CurrentCellRow].Height = textInfo.Height.Value;
            }

            if (textInfo.MergeColumns.HasValue)
            {
                // Merges one row by MergeColumns columns starting at the current cell; the merge
                // count is a width, not an end column.
                worksheet.Cells.Merge(
                    elementPosition.CurrentCellRow,
                    elementPosition.CurrentCellColumn,
                    1,
                    textInfo.MergeColumns.Value);
            }

            // Style is read, changed and written back so other formatting already on the cell is
            // kept; both flags are always written, so absent attributes clear wrap and bold.
            Aspose.Cells.Style style = cell.GetStyle();
            style.IsTextWrapped = textInfo.WrapText;
            style.Font.IsBold = textInfo.IsBold;
            cell.SetStyle(style);

            elementPosition.CurrentCellRow += 1;

            // Marks that the current element set occupies at least one row; a larger value set
            // elsewhere is left unchanged.
            if (elementPosition.CurrentElementSetHeight == 0)
            {
                elementPosition.CurrentElementSetHeight = 1;
            }

            // Advances by the merged width so the next element lands just past the merged block;
            // otherwise by one column.
            if (textInfo.MergeColumns.HasValue)
            {
                elementPosition.LastElementEndColumn += textInfo.MergeColumns.Value;
            }
            else
            {
                elementPosition.LastElementEndColumn += 1;
            }
        }
    }
}
