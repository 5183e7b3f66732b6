/*
 * Renders a report hyperlink as an inline-block anchor. Styles and the href are queued first, and
 * only then is the anchor opened, so it picks them all up; the link text is written HTML-encoded
 * inside it.
 */
using System.IO;
using System.Web.UI;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.Exceptions;

namespace ReportExport
{
    internal class HyperlinkRenderer : ElementRenderer2
    {
        internal override void Render(HtmlTextWriter writer, StringWriter htmlWriter, BaseReportElement r, string contentHandlerUrl)
        {
            var hyperlink = (ReportHyperlink)r;

            AddHyperlinkStyleAttr(hyperlink, writer);
            AddHyperlinkHrefAttr(hyperlink, writer);
        }

        private void AddHyperlinkStyleAttr(ReportHyperlink hyperlink, HtmlTextWriter writer)
        {
            // Bold is added only when the flag is both specified and true; an unspecified or false
            // flag adds no weight style.
            if (hyperlink.BoldSpecified)
            {
                if (hyperlink.Bold)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
                }
            }

            FontFormatter.AddFontStyleAttributes(writer, ReportProperties);
            HtmlWriterExtensions.AddHtmlMargins(hyperlink, writer);
        }

        private void AddHyperlinkHrefAttr(ReportHyperlink hyperlink, HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Href, hyperlink.Link);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "inline-block");
            // The anchor receives every style queued above, including the font and margin styles.
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(ReportHelpers.GetHyperlinkText(hyperlink));
            writer.WriteLine();
            writer.RenderEndTag();
        }
    }
}
