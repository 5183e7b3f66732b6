/*
 * Renders a report text element as HTML. Plain or Normal-style text becomes a single styled anchor
 * holding the encoded first string. Any other style builds a bordered, coloured table with a stock
 * icon cell and a text cell, and that text may embed a hyperlink at a {link} placeholder. Every
 * helper relies on HtmlTextWriter queueing attributes for the next opened tag, so the order of
 * AddAttribute, AddStyleAttribute and RenderBeginTag calls decides which element each style lands
 * on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.Exceptions;
using NormeRex.ReportXmlConversion.Helpers;

namespace ReportExport
{
    internal class TextRenderer : ElementRenderer2
    {
        internal override void Render(HtmlTextWriter writer, StringWriter htmlWriter, BaseReportElement r, string contentHandlerUrl)
        {
            var element = (ReportText)r;

            // Only the first string of Text is used; a null Text or an empty first string renders
            // nothing.
            var text = element.Text == null ? string.Empty : element.Text.First();

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            RenderInlineElementStyle(element, writer);
            RenderInlineElementText(element, writer, contentHandlerUrl);
        }

        private void RenderInlineElementStyle(ReportText t, HtmlTextWriter writer)
        {
            HtmlWriterExtensions.AddHtmlMargins(t, writer);

            if (t.Italics)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.FontStyle, "italic");
            }

            if (t.Bold)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
            }

            if (!string.IsNullOrEmpty(t.Colour))
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Color, t.Colour);
            }

            FontFormatter.AddFontStyleAttributes(writer, ReportProperties);
        }

        private void RenderInlineElementText(ReportText t, HtmlTextWriter writer, string contentHandlerUrl)
        {
            if (t.StyleSpecified)
            {
                // An unspecified Style, or Normal, falls through to the plain anchor path.
                if (t.Style != ReportTextStyle.Normal)
                {
                    RenderTextWithSpecialStyle(t, writer, contentHandlerUrl);
                    return;
                }
            }

            AddTxtToWriterWithoutHyperlink(t.Text.First(), writer, t.Alignment);
        }

        private static void AddTextAlign(HtmlTextWriter writer, ReportTextAlignment alignment)
        {
            // Alignment values other than Left, Right and Center throw
            // ArgumentOutOfRangeException.
            switch (alignment)
            {
                case ReportTextAlignment.Left:
                    writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, "left");
                    break;

                case ReportTextAlignment.Right:
                    writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, "right");
                    break;
                case ReportTextAlignment.Center:
                    writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, "center");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds table &gt; tr &gt; td(icon). For IconPosition.Top a second row puts the text cell
        /// below the icon; otherwise both cells share one row. The three closing calls at the end
        /// close the text cell, its row and the table.
        /// </summary>
        private void RenderTextWithSpecialStyle(ReportText element, HtmlTextWriter writer, string contentHandlerUrl)
        {
            var style = TextNodeStyleBuilder.Create(element.Style);

            // Background and border are queued before the table opens, so they style the table
            // itself.
            AddStyleElementWithWithout(writer, style.Background.Name);
            writer.RenderBeginTag(HtmlTextWriterTag.Table);

            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            RenderIcon(writer, style.Icon, contentHandlerUrl, element.IconPosition == IconPosition.Top);

            writer.RenderEndTag();

            // Closes the icon row and opens a new one; the top vertical alignment is queued for
            // the text cell opened next.
            if (element.IconPosition == IconPosition.Top)
            {
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "top");
            }

            AddTextWithStyle(element, writer);

            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        private void AddTextWithStyle(ReportText element, HtmlTextWriter writer)
        {
            AddTextAlign(writer, element.Alignment);

            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // Queued after the cell opens, so vertical-align super applies to the first anchor
            // written inside the cell, not to the cell itself.
            writer.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "super");
            AddTextElementSpecial(element, writer);
        }

        private static void AddStyleElementWithWithout(HtmlTextWriter writer, string c)
        {
            // Drops the first two characters of the colour name and prefixes #, e.g. ffe0f0ff
            // becomes #e0f0ff; a name shorter than two characters makes Remove throw.
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, String.Format("{0}{1}", "#", c.Remove(0, 2)));
            writer.AddStyleAttribute("border", "1px solid black");
        }

        private void AddTxtToWriterWithoutHyperlink(string text, HtmlTextWriter writer, ReportTextAlignment alignment)
        {
            // Left alignment is not written out. The anchor takes every queued attribute,
            // including an href queued by the caller, which turns it into a link.
            if (alignment != ReportTextAlignment.Left)
            {
                AddTextAlign(writer, alignment);
            }

            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
        }

        private void RenderIcon(HtmlTextWriter writer, string icon, string rootPath, bool alignCenter)
        {
            // The icon name selects an embedded PNG resource; the path SaveResourceAsPng returns
            // for it and the content handler URL becomes the image source.
            var iconPath = ReportImageHelper.SaveResourceAsPng(string.Format(
                    "NormeRex.ReportXmlConversion.Assets.StockImages.{0}.png",
                        icon), rootPath);

            if (alignCenter)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, "center");
            }

            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // Queued after the cell opens, so the margin styles the image tag rendered next rather
            // than the cell.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Margin, "5");
            ReportImageHelper.RenderImageTag(writer, iconPath, false);
        }

        private void AddTextElementSpecial(ReportText element, HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(element.Link))
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Margin, "5");
                AddTxtToWriterWithoutHyperlink(element.Text.First(), writer, element.Alignment);
            }
            else
            {
                var linkText = !string.IsNullOrEmpty(element.LinkDisplayText) ? element.LinkDisplayText : element.Link;

                var originalText = element.Text[0];

                // For example, "See {link} for details" has the placeholder at index 4, giving a
                // leading anchor "See ", then the link anchor, then " for details" after
                // RemoveLinkPlaceholders. A placeholder at index 0 skips the leading anchor, so
                // the left-margin styles queued above fall onto the link anchor along with its
                // own.
                if (originalText.Contains("{link}"))
                {
                    CreateMarginSpecialDynamically(writer, addMarginLeft: true);

                    var linkIndexOf = originalText.IndexOf("{link}");

                    if (linkIndexOf > 0)
                    {

                        AddTxtToWriterWithoutHyperlink(originalText.Substring(0, linkIndexOf), writer, element.Alignment);
                    }

                    var textAfterLink = ReportHelpers.RemoveLinkPlaceholders(originalText.Substring(linkIndexOf + "{link}".Length));

                    // The link gets a right margin only when no text follows it.
                    CreateMarginSpecialDynamically(writer, addMarginRight: string.IsNullOrWhiteSpace(textAfterLink));

                    writer.AddAttribute(HtmlTextWriterAttribute.Href, element.Link);

                    AddTxtToWriterWithoutHyperlink(linkText, writer, element.Alignment);

                    if (!string.IsNullOrWhiteSpace(textAfterLink))
                    {
                        CreateMarginSpecialDynamically(writer, addMarginRight: true);

                        AddTxtToWriterWithoutHyperlink(textAfterLink, writer, element.Alignment);
                    }
                }
                else
                {
                    CreateMarginSpecialDynamically(writer, addMarginLeft: true);

                    // Without a placeholder the whole text comes first, followed by a space, and
                    // the link is appended after it.
                    AddTxtToWriterWithoutHyperlink(String.Format("{0} ", originalText), writer, element.Alignment);

                    CreateMarginSpecialDynamically(writer, addMarginRight: true);

                    writer.AddAttribute(HtmlTextWriterAttribute.Href, element.Link);

                    AddTxtToWriterWithoutHyperlink(linkText, writer, element.Alignment);
                }
            }
        }

        private static void CreateMarginSpecialDynamically(HtmlTextWriter writer, bool addMarginLeft = false, bool addMarginRight = false)
        {
            // Every call queues top and bottom margins of 5 and vertical-align super, and the
            // flags add the side margins; all of these apply to the next tag opened.
            writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, "5");
            writer.AddStyleAttribute(HtmlTextWriterStyle.MarginBottom, "5");

            if (addMarginRight)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.MarginRight, "5");
            }

            if (addMarginLeft)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, "5");
            }

            writer.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "super");
        }
    }
}
