using NormeRex.Data.Xml;
using System.IO;
using Aspose.Words;

#pragma warning disable 1591
namespace ReportExport
{
	/// <summary>
	/// This class provides methods to write a chart image to Word document.
	/// </summary>
	internal class ImageElementRenderer : ElementRenderer
	{
		/// <summary>
        /// Initializes a new instance of the <see cref="ImageElementRenderer"/> class.
        /// </summary>
        /// <param name="reportProperties">Report properties.</param>
        /// <param name="document">Information about document.</param>
        /// <param name="hasTemplate">The value indicate whether has template.</param>
        public ImageElementRenderer(WatermarkSettingsBase reportProperties, Document document, bool hasTemplate)
            : base(reportProperties, document, hasTemplate)
        {
        }

		/// <summary>
		/// The chart is rendered to an image stream and inserted as a picture. The stream is
		/// disposed once the image has been inserted.
		/// </summary>
		protected override Node CreateNode(DocumentBuilder builder, BaseReportElement element)
		{
			using (MemoryStream ms = ReportWorkbookExporter.RenderChartToStream(ReportChartCastHelper.CastToReportChart(element), this.ReportProperties))
            {
                return builder.InsertImage(ms);
            }
		}
	}
}
