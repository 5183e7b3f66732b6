/*
 * Renders a report image after resolving its source against the content handler URL, and throws an
 * exception naming the element id when no source resolves.
 */
using System.IO;
using System.Web.UI;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.Exceptions;

namespace ReportExport
{
    internal class ImageRenderer : ElementRenderer2
    {
        internal override void Render(HtmlTextWriter writer, StringWriter htmlWriter, BaseReportElement r, string contentHandlerUrl)
        {
            ReportHelpers.RequireNotNull(writer, "htmlDocument");
            ReportHelpers.RequireNotNull(r, "elementInfo");

            var element = (ReportImage)r;
            var src = ReportImageHelper.ResolveImageSource(element, contentHandlerUrl);

            if (string.IsNullOrEmpty(src))
            {
                throw new ReportImageGenerationException(element.Id, string.Format("For image id {0} must be specified one of the following attributes:\r\nSource, SourceVector, SourceBitmap, ManifestResourceStream, Link", element.Id));
            }

            // Margins are queued before the image tag is rendered so that they attach to it; the
            // last argument tells the helper whether the element carries a Link.
            HtmlWriterExtensions.AddHtmlMargins(element, writer);

            ReportImageHelper.RenderImageTag(writer, src, !string.IsNullOrEmpty(element.Link));
        }
    }
}
