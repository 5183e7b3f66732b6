/*
 * Extension helpers that queue HTML attributes and inline styles on an HtmlTextWriter for the
 * element renderers. They write no markup themselves: HtmlTextWriter applies queued attributes to
 * the next tag opened with RenderBeginTag, so callers must invoke them before that call.
 */
using System.Web.UI;
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal static class HtmlWriterExtensions
    {
        internal static void AddColspan(this HtmlTextWriter writer, int colsAmount)
        {
            // A value of 1 or less adds nothing, so the cell keeps its default single-column span.
            if (colsAmount > 1)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Colspan, colsAmount.ToString());
            }
        }

        internal static void AddHtmlMargins(BaseReportElementWithId element, HtmlTextWriter writer)
        {
            // A non-empty HtmlMargin shorthand wins and the per-side values are ignored; otherwise
            // each side is emitted only when its Specified flag is set.
            if (!string.IsNullOrEmpty(element.HtmlMargin))
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Margin, element.HtmlMargin);
            }
            else
            {
                if (element.HtmlMarginTopSpecified)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, element.HtmlMarginTop.ToString());
                }

                if (element.HtmlMarginBottomSpecified)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.MarginBottom, element.HtmlMarginBottom.ToString());
                }

                if (element.HtmlMarginLeftSpecified)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, element.HtmlMarginLeft.ToString());
                }

                if (element.HtmlMarginRightSpecified)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.MarginRight, element.HtmlMarginRight.ToString());
                }
            }
        }
    }
}
