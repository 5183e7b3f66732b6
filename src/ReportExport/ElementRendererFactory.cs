/*
 * Picks the renderer for a report element by trying the element-type casts in a fixed order, and
 * the first match wins. Every renderer gets the same report properties, document and template
 * flag. Elements that match none of the casts get null, so callers must be ready for no renderer.
 */
using Aspose.Words.Fields;
using NormeRex.Data.Xml;
using Aspose.Words;

#pragma warning disable 1591
namespace ReportExport
{
	/// <summary>
    /// Creates element renderers.
    /// </summary>
	internal class ElementRendererFactory
    {
	    /// <summary>
	    /// Passed only to the image element converter.
	    /// </summary>
	    private readonly string _password;
        private readonly WatermarkSettingsBase _reportProperties;
        private readonly Document _document;
        private readonly bool _hasTemplate;

        public ElementRendererFactory(string password, WatermarkSettingsBase reportProperties, Document document, bool hasTemplate)
        {
            _password = password;
            _reportProperties = reportProperties;
            _document = document;
            _hasTemplate = hasTemplate;
        }

        public ElementRenderer Create(BaseReportElement element)
        {
            if (ReportTextCast.As(element) != null)
            {
                return new TextReportElementConverter(_reportProperties, _document, _hasTemplate);
            }

            if (ReportChartCaster.AsReportChart(element) != null)
            {
                return new ImageElementRenderer(_reportProperties, _document, _hasTemplate);
            }

            if (GroupTableCaster.AsGroupTable(element) != null)
            {
                return new GroupTableWriter(_reportProperties, _document, _hasTemplate);
            }
            
            if (ReportImageCast.As(element) != null)
            {
                return new ImageReportElementConverter(_reportProperties, _document, _hasTemplate, _password);
            }

            if (ReportEquationCaster.AsReportEquation(element) != null)
            {
                return new EquationElementRenderer(_reportProperties, _document, _hasTemplate);
            }

            if (ReportHyperlinkCaster.AsReportHyperlink(element) != null)
            {
                return new HyperlinkReportElementConverter(_reportProperties, _document, _hasTemplate);
            }

            // No renderer exists for this element type.
            return null;
        }
    }
}
