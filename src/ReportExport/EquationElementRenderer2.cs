/*
 * Renders an equation element's MathML as a picture placed to the right of the previous element.
 * The XML becomes PNG or EMF depending on the export setting, is then converted to PNG, registered
 * with the export options and anchored at the current row. The shared layout state is then moved
 * on, so the next element starts after this picture's columns and the row block grows to the
 * picture's height.
 */
using System.Drawing;
using Aspose.Cells;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion;

namespace ReportExport
{
    internal class EquationElementRenderer2 : ReportElementWriter
    {
        internal override void WriteElement(Worksheet worksheet, SheetLayoutState exportContext, BaseReportElement elementInfo)
        {
            var equationElement = ((ReportEquation)elementInfo);

            // A null element, or one with no XML content, yields an empty string, and nothing is
            // written.
            var xml = equationElement == null
                ? "" 
                : equationElement.Any == null
                    ? ""
                    : equationElement.Any.OuterXml;

            if (string.IsNullOrEmpty(xml))
            {
                return;
            }

            var stream = exportContext.RenderThumbPlotsAsBitmap
                ? MathMLConverter.ToPng(xml)
                : MathMLConverter.ToEmf(xml);

            exportContext.CurrentColumn = exportContext.LastElementEndColumn;

            exportContext.LastElementStartRow = exportContext.CurrentCellRow;

            var equationContext = new EquationImageElement(exportContext.CurrentCellRow, exportContext.CurrentColumn, ReportImageLoader.ConvertToPng(stream));

            exportContext.Options.AddElement(equationContext);

            var equationPicture = equationContext.GetPicture(worksheet);

            // Picture coordinates are recorded only when no earlier element was a floating table.
            if (!exportContext.OneOfPreviousElementsIsFloatTable)
            {
                equationContext.EquationPictureCoordinates = new PointF(equationPicture.X, equationPicture.Y);
            }

            exportContext.CurrentElementSetHeight = ReportWorkbookHelpers.CountRowsForPictureHeight(worksheet, equationPicture, exportContext.CurrentCellRow);
            exportContext.LastElementEndColumn += ReportChartBuilder.ToColumnCountRounded(equationPicture.Width, worksheet.Cells.StandardWidthPixels);
        }
    }
}
