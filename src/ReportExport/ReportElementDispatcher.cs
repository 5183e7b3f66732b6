/*
 * Routes each report element to the renderer that matches its kind, and the renderer writes HTML
 * into one shared writer. The constructor keeps the writers, the data file path and the watermark
 * settings for every later call. Each Render call builds a new renderer through GetConverter,
 * hands it the settings and passes the element on with the same writer pair and path. The type
 * checks run in a fixed order and the first match wins.
 */
using NormeRex.Data.Xml;
using System;
using System.IO;
using System.Web.UI;
using System.Xml.Serialization;

namespace ReportExport
{
    internal class ReportElementDispatcher
    {
        private readonly HtmlTextWriter htmlWriter;
        private readonly StringWriter htmlStringWriter;
        private readonly string htmlDataPathFileName;

        private readonly WatermarkSettingsBase reportProperties;

        public ReportElementDispatcher(HtmlTextWriter htmlDocument, StringWriter htmlStringWriter, string htmlDataPathFileName, WatermarkSettingsBase properties)
        {
            // Only the HTML writer is checked here; the string writer, path and settings are
            // stored as given.
            if (htmlDocument == null)
            {
                throw new ArgumentNullException("htmlDocument");
            }

            this.htmlWriter = htmlDocument;
            this.htmlStringWriter = htmlStringWriter;
            this.htmlDataPathFileName = htmlDataPathFileName;
            this.reportProperties = properties;
        }

        /// <summary>
        /// A new renderer is made on every call. Its ReportProperties is set before it is returned,
        /// so each renderer sees the dispatcher's settings when Render runs.
        /// </summary>
        TConvertHtmlXmlElement GetConverter<TConvertHtmlXmlElement>()
            where TConvertHtmlXmlElement : ElementRenderer2, new()
        {
            var converter = new TConvertHtmlXmlElement();
            converter.ReportProperties = this.reportProperties;

            return converter;
        }

        internal void Render(BaseReportElement elementInfo)
        {
            // A group table is tested first, so an element that also passes a later check still
            // renders as a group table. An element that matches none of the six checks writes
            // nothing and raises no error.
            if (GroupTableCaster.AsGroupTable(elementInfo) != null)
            {
                GetConverter<GroupTableRenderer>().Render(htmlWriter, htmlStringWriter,  elementInfo, this.htmlDataPathFileName);
            }
            else
                if (elementInfo is ReportChart)
                {
                    GetConverter<ChartRenderer>().Render(htmlWriter, htmlStringWriter,  elementInfo, this.htmlDataPathFileName);
                }
                else
                    if (elementInfo is ReportEquation)
                    {
                        GetConverter<EquationRenderer>().Render(htmlWriter, htmlStringWriter,  elementInfo, this.htmlDataPathFileName);
                    }
                    else
                        if (ReportHyperlinkCaster.AsReportHyperlink(elementInfo) != null)
                        {
                            GetConverter<HyperlinkRenderer>().Render(htmlWriter, htmlStringWriter,  elementInfo, this.htmlDataPathFileName);
                        }
                        else
                            if (ReportImageCast.As(elementInfo) != null)
                            {
                                GetConverter<ImageRenderer>().Render(htmlWriter, htmlStringWriter,  elementInfo, this.htmlDataPathFileName);
                            }
                            else
                                if (ReportTextCast.As(elementInfo) != null)
                                {
                                    GetConverter<TextRenderer>().Render(htmlWriter, htmlStringWriter,  elementInfo, this.htmlDataPathFileName);
                                }
        }
    }
}
