// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;

namespace Aspose.Slides.Internal
{
    /// <summary>DrawingML pieces written as XML text: text bodies, fills and lines.</summary>
    internal static class Xml
    {
        internal const string A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        internal const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        internal const string P = "http://schemas.openxmlformats.org/presentationml/2006/main";
        internal const string C = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        internal const string Ns = "xmlns:a=\"" + A + "\" xmlns:r=\"" + R + "\" xmlns:p=\"" + P + "\"";

        internal static string Escape(string text)
        {
            return SecurityElement.Escape(text ?? string.Empty);
        }

        internal static long Emu(double points)
        {
            return (long)Math.Round(points * 12700);
        }

        internal static string Num(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static string Hex(Color color)
        {
            return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        /// <summary>A fill element (nothing when the fill is not set).</summary>
        internal static string Fill(FillFormat fill)
        {
            switch (fill.FillType)
            {
                case FillType.NoFill:
                    return "<a:noFill/>";
                case FillType.Solid:
                    return Solid(fill.SolidFillColor.Color);
                case FillType.Gradient:
                    var stops = fill.GradientFormat.GradientStops.ToList();
                    if (stops.Count == 0)
                        return string.Empty;
                    var gradient = new StringBuilder("<a:gradFill rotWithShape=\"1\"><a:gsLst>");
                    foreach (var stop in stops)
                        gradient.Append("<a:gs pos=\"").Append((int)Math.Round(stop.Position * 100000)).Append("\">").Append(Color(stop.Color.Color)).Append("</a:gs>");
                    gradient.Append("</a:gsLst><a:lin ang=\"").Append((long)Math.Round(fill.GradientFormat.LinearGradientAngle * 60000)).Append("\" scaled=\"")
                        .Append(fill.GradientFormat.LinearGradientScaled == NullableBool.True ? "1" : "0").Append("\"/></a:gradFill>");
                    return gradient.ToString();
                case FillType.Pattern:
                    return "<a:pattFill prst=\"pct50\"><a:fgClr>" + Color(fill.PatternFormat.ForeColor.Color) + "</a:fgClr><a:bgClr>" + Color(fill.PatternFormat.BackColor.Color) + "</a:bgClr></a:pattFill>";
                default:
                    return string.Empty;
            }
        }

        internal static string Solid(Color color)
        {
            return "<a:solidFill>" + Color(color) + "</a:solidFill>";
        }

        private static string Color(Color color)
        {
            var alpha = color.A < 255 ? "<a:alpha val=\"" + (color.A * 100000 / 255) + "\"/>" : string.Empty;
            return "<a:srgbClr val=\"" + Hex(color) + "\">" + alpha + "</a:srgbClr>";
        }

        /// <summary>A line element named as given (ln, lnL, ...), or nothing when the line is not set.</summary>
        internal static string Line(LineFormat line, string name = "ln")
        {
            var fill = Fill((FillFormat)line.FillFormat);
            if (fill.Length == 0 && double.IsNaN(line.Width) && line.DashStyle == LineDashStyle.NotDefined)
                return string.Empty;
            var width = double.IsNaN(line.Width) ? string.Empty : " w=\"" + Emu(line.Width) + "\"";
            return "<a:" + name + width + ">" + fill + Dash(line.DashStyle) + "</a:" + name + ">";
        }

        private static string Dash(LineDashStyle style)
        {
            switch (style)
            {
                case LineDashStyle.Solid:
                    return "<a:prstDash val=\"solid\"/>";
                case LineDashStyle.Dash:
                    return "<a:prstDash val=\"dash\"/>";
                case LineDashStyle.Dot:
                    return "<a:prstDash val=\"sysDot\"/>";
                case LineDashStyle.DashDot:
                    return "<a:prstDash val=\"dashDot\"/>";
                case LineDashStyle.SystemDashDotDot:
                    return "<a:prstDash val=\"sysDashDotDot\"/>";
                default:
                    return string.Empty;
            }
        }

        /// <summary>Run properties from a portion format (an element named as given: rPr, defRPr, endParaRPr).</summary>
        internal static string RunProperties(PortionFormat format, string name = "rPr")
        {
            var text = new StringBuilder("<a:").Append(name).Append(" lang=\"en-US\"");
            if (!float.IsNaN(format.FontHeight) && format.FontHeight > 0)
                text.Append(" sz=\"").Append((int)Math.Round(format.FontHeight * 100)).Append('"');
            if (format.FontBold != NullableBool.NotDefined)
                text.Append(" b=\"").Append(format.FontBold == NullableBool.True ? "1" : "0").Append('"');
            if (format.StrikethroughType == TextStrikethroughType.Single)
                text.Append(" strike=\"sngStrike\"");
            text.Append(" dirty=\"0\">");
            text.Append(Fill(format.Fill));
            AppendFont(text, "latin", format.LatinFont);
            AppendFont(text, "ea", format.EastAsianFont);
            AppendFont(text, "cs", format.ComplexScriptFont);
            AppendFont(text, "sym", format.SymbolFont);
            text.Append("</a:").Append(name).Append('>');
            return format.SourceProperties == null ? text.ToString() : Merge(format.SourceProperties, text.ToString(), name);
        }

        /// <summary>
        /// Run properties read from a file, with what the format states put over them (size, bold,
        /// strike, fill and fonts); the rest (italic, underline, ...) stays as it was.
        /// </summary>
        private static string Merge(DocumentFormat.OpenXml.OpenXmlElement source, string generatedXml, string name)
        {
            if (source.LocalName != name || !(source is DocumentFormat.OpenXml.Drawing.TextCharacterPropertiesType))
                return generatedXml;
            var parsed = new DocumentFormat.OpenXml.Drawing.RunProperties(generatedXml.Replace("<a:" + name + " ", "<a:rPr xmlns:a=\"" + A + "\" ").Replace("</a:" + name + ">", "</a:rPr>"));
            var merged = (DocumentFormat.OpenXml.Drawing.TextCharacterPropertiesType)source.CloneNode(true);
            if (parsed.FontSize != null)
                merged.FontSize = parsed.FontSize.Value;
            if (parsed.Bold != null)
                merged.Bold = parsed.Bold.Value;
            if (parsed.Strike != null)
                merged.Strike = parsed.Strike.Value;
            var fills = new[] { typeof(DocumentFormat.OpenXml.Drawing.SolidFill), typeof(DocumentFormat.OpenXml.Drawing.NoFill), typeof(DocumentFormat.OpenXml.Drawing.GradientFill), typeof(DocumentFormat.OpenXml.Drawing.PatternFill) };
            foreach (var child in parsed.ChildElements.ToList())
            {
                var replaces = fills.Contains(child.GetType()) ? fills : new[] { child.GetType() };
                foreach (var old in merged.ChildElements.Where(c => replaces.Contains(c.GetType())).ToList())
                    old.Remove();
                merged.AddChild(child.CloneNode(true), false);
            }

            return merged.OuterXml;
        }

        private static void AppendFont(StringBuilder text, string name, IFontData font)
        {
            if (font != null && !string.IsNullOrEmpty(font.FontName))
                text.Append("<a:").Append(name).Append(" typeface=\"").Append(Escape(font.FontName)).Append("\"/>");
        }

        /// <summary>The paragraphs of a text frame.</summary>
        internal static string Paragraphs(TextFrame frame)
        {
            var text = new StringBuilder();
            foreach (var paragraph in frame.ParagraphList)
            {
                text.Append("<a:p>");
                if (paragraph.Format.Alignment != TextAlignment.NotDefined)
                    text.Append("<a:pPr algn=\"").Append(paragraph.Format.Alignment == TextAlignment.Center ? "ctr" : paragraph.Format.Alignment == TextAlignment.Right ? "r" : "l").Append("\"/>");
                var written = false;
                foreach (var portion in paragraph.PortionList)
                {
                    var parts = portion.Text.Split('\v');
                    for (var i = 0; i < parts.Length; i++)
                    {
                        if (i > 0)
                            text.Append("<a:br>").Append(RunProperties(portion.Format)).Append("</a:br>");
                        if (parts[i].Length == 0)
                            continue;
                        text.Append("<a:r>").Append(RunProperties(portion.Format)).Append("<a:t>").Append(Escape(parts[i])).Append("</a:t></a:r>");
                        written = true;
                    }
                }

                var last = paragraph.PortionList.LastOrDefault();
                if (!written && last != null)
                    text.Append(RunProperties(last.Format, "endParaRPr"));
                text.Append("</a:p>");
            }

            return text.ToString();
        }

        /// <summary>A text body (p:txBody or a:txBody) of a text frame.</summary>
        internal static string TextBody(TextFrame frame, string prefix, string anchor = null)
        {
            var format = frame.Format;
            var body = new StringBuilder("<").Append(prefix).Append(":txBody><a:bodyPr");
            if (format.WrapText != NullableBool.NotDefined)
                body.Append(" wrap=\"").Append(format.WrapText == NullableBool.False ? "none" : "square").Append('"');
            if (anchor != null)
                body.Append(" anchor=\"").Append(anchor).Append('"');
            if (format.CenterText != NullableBool.NotDefined)
                body.Append(" anchorCtr=\"").Append(format.CenterText == NullableBool.True ? "1" : "0").Append('"');
            body.Append("/><a:lstStyle/>").Append(Paragraphs(frame)).Append("</").Append(prefix).Append(":txBody>");
            return body.ToString();
        }
    }
}
