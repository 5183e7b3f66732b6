using Aspose.Words;
using NormeRex.Data.Xml;

#pragma warning disable 1591
namespace ReportExport
{
	/// <summary>
	/// This class provides methods to create Word document containing an equation.
	/// </summary>
	internal class EquationElementRenderer : ElementRenderer
	{
		/// <summary>
        /// Initializes a new instance of the <see cref="EquationElementRenderer"/> class.
        /// </summary>
        /// <param name="reportProperties">Report properties.</param>
        /// <param name="document">Information about document.</param>
        /// <param name="hasTemplate">The value indicate whether has template.</param>
        public EquationElementRenderer(WatermarkSettingsBase reportProperties, Document document, bool hasTemplate) 
            : base(reportProperties, document, hasTemplate)
        { 
        }

		/// <summary>
		/// Equation markup is inserted as HTML, followed by a line break. Returns null when there
		/// is no markup, so nothing is inserted.
		/// </summary>
		protected override Node CreateNode(DocumentBuilder builder, BaseReportElement element)
        {
            ReportEquation equation = ReportEquationCaster.AsReportEquation(element);
            string htmlContent = equation?.Any?.OuterXml ?? string.Empty;
            if (string.IsNullOrEmpty(htmlContent))
            {
                return null;
            }

            builder.InsertHtml(htmlContent);
            builder.InsertBreak(BreakType.LineBreak);

            // The paragraph the builder is in after the line break is returned as the created
            // node.
            return builder.CurrentParagraph;
		}
	}
}
