/*
 * Routes each report element to the handler that draws it into one shared presentation. The
 * constructor captures the XML file path, the presentation, the watermark settings and the
 * template flag. Render checks the element's runtime type in a fixed order and passes the
 * presentation, element and flag to the first matching handler. Each handler comes fresh from Get,
 * which hands it the path and settings. Elements of no listed type, and charts that are neither
 * Image nor HTML, are passed over without drawing anything.
 */
using System;

using NormeRex.Data.Xml;

namespace ReportExport
{
    internal class ElementDispatcher
    {
        private string _Filename;
        private Aspose.Slides.Presentation _Presentation;
        private WatermarkSettingsBase _ReportProperties;
        private bool _UseTemplate;

        /// <summary>
        /// Only presentation and reportProps are null-checked and throw ArgumentNullException; a
        /// null XmlfilePath is stored as given.
        /// </summary>
        public ElementDispatcher(string XmlfilePath, Aspose.Slides.Presentation presentation, WatermarkSettingsBase reportProps, bool useTemplate)
        {
            if (presentation == null)
            {
                throw new ArgumentNullException("presentation");
            }

            if (reportProps == null)
            {
                throw new ArgumentNullException("reportProps");
            }

            _Filename = XmlfilePath;
            _Presentation = presentation;
            _ReportProperties = reportProps;
            _UseTemplate = useTemplate;
        }

        /// <summary>
        /// Builds a new handler on every call, so no handler state carries over from one element to
        /// the next; the new() constraint is why handlers declare a public parameterless
        /// constructor.
        /// </summary>
        private T Get<T>() where T : SlideElementHandler, new()
        {
            T converter = new T();
            converter.XmlFilePath = _Filename;
            converter.ReportProperies = _ReportProperties;
            return converter;
        }

        internal void Render(BaseReportElement elementInfo)
        {
            // Each branch returns after rendering, so an element is drawn by one handler at most,
            // and the first type test that matches wins.
            if ((elementInfo as ReportText) != null)
            {
                this.Get<TextReportRenderer>().Render(_Presentation, elementInfo, _UseTemplate);
                return;
            }

            if ((elementInfo as GroupTable) != null)
            {
                this.Get<GroupTableSlideBuilder>().Render(_Presentation, elementInfo, _UseTemplate);
                return;
            }

            if ((elementInfo as ReportChart) != null)
            {
                ReportChart chart = (elementInfo as ReportChart);

                // Image charts go to ChartDataBuilder and HTML charts to ChartReportRenderer; any
                // other chart type reaches the return without drawing.
                if (chart.Type == ReportChartType.Image)
                {
                    this.Get<ChartDataBuilder>().Render(_Presentation, elementInfo, _UseTemplate);
                }
                else if (chart.Type == ReportChartType.HTML)
                {
                    this.Get<ChartReportRenderer>().Render(_Presentation, elementInfo, _UseTemplate);
                }

                return;
            }

            if ((elementInfo as ReportImage) != null)
            {
                this.Get<PictureReportRenderer>().Render(_Presentation, elementInfo, _UseTemplate);
                return;
            }

            if ((elementInfo as ReportEquation) != null)
            {
                this.Get<EquationElementHandler>().Render(_Presentation, elementInfo, _UseTemplate);
                return;
            }

            if ((elementInfo as ReportHyperlink) != null)
            {
                this.Get<HyperlinkReportRenderer>().Render(_Presentation, elementInfo, _UseTemplate);
                return;
            }
        }

        /// <summary>
        /// Lets callers reach the static base-class helper without creating a handler.
        /// </summary>
        internal static void RemoveFirstSlide(Aspose.Slides.Presentation presentation)
        {
            SlideElementHandler.RemoveFirstSlide(presentation);
        }
    }
}
