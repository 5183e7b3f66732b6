/*
 * Turns report elements into output pieces. ElementListBuilder gathers elements into a
 * ReportElementHolder after applying defaults to each one. ElementRenderer2 is the base type the
 * dispatcher builds and fills with settings before calling Render. The chart and equation
 * renderers each save a PNG named after the element's Id in the directory of htmlDataPathFileName,
 * then write an image tag that points to that file. Two elements with the same Id therefore write
 * to the same file path.
 */
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Web.UI;

using NormeRex.Data.Xml;
using NormeRex.Types;
using NormeRex.Macro.Desktop;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.ReportXmlConversion;

namespace ReportExport
{
    /// <summary>
    /// Collects report elements into a ReportElementHolder instead of writing output, applying defaults to
    /// each element on the way in.
    /// </summary>
    internal class ElementListBuilder : ReportExporterBase<ReportElementHolder>
    {
        public ElementListBuilder(ReportExportSettings properties) : base(properties) { }

        protected override ReportElementHolder CreateTarget()
        {
            return new ReportElementHolder();
        }

        protected override void WriteElement(ReportElementHolder outputXmlElement, BaseReportElement inputElement)
        {
            // Defaults are applied to the input element itself before it is added, so the holder
            // keeps the changed instance.
            ReportDefaults2.ApplyElementDefaults(inputElement);

            outputXmlElement.Elements.Add(inputElement);
        }
    }

    internal abstract class ElementRenderer2
    {
        internal abstract void Render(HtmlTextWriter htmlWriter, StringWriter htmlStringWriter, BaseReportElement elementInfo, string htmlDataPathFileName);

        /// <summary>
        /// The dispatcher sets this before Render, and ChartRenderer passes it into chart
        /// rendering.
        /// </summary>
        public WatermarkSettingsBase ReportProperties { get; set; }
    }

    internal class ChartRenderer : ElementRenderer2
    {
        internal override void Render(HtmlTextWriter htmlWriter, StringWriter htmlStringWriter, BaseReportElement elementInfo, string htmlDataPathFileName)
        {
            ReportHelpers.RequireNotNull(htmlWriter, "htmlWriter");
            ReportHelpers.RequireNotNull(elementInfo, "elementInfo");

            // get the chart
            ReportChart chart = (ReportChart)elementInfo;

            // add image file element to HTML document
            var htmlPath_AbsoluteString = Path.Combine(Path.GetDirectoryName(htmlDataPathFileName), chart.Id + ".png");

            // create Bitmap from the xml data
            using (MemoryStream memoryStream = ReportWorkbookExporter.RenderChartToStream(chart, ReportProperties))
            {
                // The rendered stream is decoded into a Bitmap and saved again as PNG. The using
                // blocks release the bitmap and the stream once the file is written.
                using (var bitmap = new Bitmap(memoryStream))
                {
                    bitmap.Save(htmlPath_AbsoluteString, ImageFormat.Png);
                }
            }

            // add as png
            ReportImageHelper.RenderImageTag(htmlWriter, htmlPath_AbsoluteString, false);
        }
    }

    internal class EquationRenderer : ElementRenderer2
    {
        /// <summary>
        /// This is the bitmap resolution used when the equation does not set its own.
        /// </summary>
        const int resolutionDefault = 120;

        internal override void Render(HtmlTextWriter htmlWriter, StringWriter htmlStringWriter, BaseReportElement elementInfo, string htmlDataPathFileName)
        {
            ReportEquation reportEquation = (ReportEquation)elementInfo;

            // The markup is empty when the equation or its Any node is null. An empty string makes
            // Render return without writing a file or a tag.
            string mathML = reportEquation == null ? string.Empty : reportEquation.Any == null ? string.Empty : reportEquation.Any.OuterXml;

            if (string.IsNullOrEmpty(mathML))
            {
                return;
            }

            // add image file element to HTML document
            var htmlPath_AbsoluteString = Path.Combine(Path.GetDirectoryName(htmlDataPathFileName), reportEquation.Id + ".png");

            // The resolution comes from the equation only when the Specified flag is true;
            // otherwise it is 120. For example, a flag that is false gives 120 even if
            // HtmlBitmapResolution holds a value.
            int resolution = reportEquation.HtmlBitmapResolutionSpecified ? (int) reportEquation.HtmlBitmapResolution : resolutionDefault;

            // The MathML is written straight to the PNG path in Aspose.Words' PNG save format at
            // the chosen resolution.
            MathMLConverter.ToFile(mathML, htmlPath_AbsoluteString, Aspose.Words.SaveFormat.Png, resolution);

            // add as png
            ReportImageHelper.RenderImageTag(htmlWriter, htmlPath_AbsoluteString, false);
        }
    }
}
