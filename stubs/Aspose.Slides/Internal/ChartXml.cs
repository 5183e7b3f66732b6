// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System.Globalization;
using System.Linq;
using System.Text;
using Aspose.Slides.Charts;

namespace Aspose.Slides.Internal
{
    /// <summary>
    /// A chart part (c:chartSpace) for a chart: a scatter or clustered column chart whose series
    /// hold their values (and categories) in the part itself.
    /// </summary>
    internal static class ChartXml
    {
        private const int XAxisId = 111;
        private const int YAxisId = 222;

        internal static string Write(Chart chart)
        {
            var xml = new StringBuilder("<c:chartSpace xmlns:c=\"" + Xml.C + "\" " + Xml.Ns + "><c:roundedCorners val=\"0\"/><c:chart>");
            if (chart.HasTitle && chart.Title.Frame != null)
                xml.Append(Title(chart.Title)).Append("<c:autoTitleDeleted val=\"0\"/>");
            else
                xml.Append("<c:autoTitleDeleted val=\"1\"/>");
            xml.Append("<c:plotArea><c:layout/>");
            var series = chart.Data.SeriesList.List;
            if (chart.IsScatter)
            {
                xml.Append("<c:scatterChart><c:scatterStyle val=\"lineMarker\"/><c:varyColors val=\"0\"/>");
                for (var i = 0; i < series.Count; i++)
                    xml.Append(ScatterSeries(series[i], i));
                xml.Append("<c:axId val=\"").Append(XAxisId).Append("\"/><c:axId val=\"").Append(YAxisId).Append("\"/></c:scatterChart>");
                xml.Append(ValueAxis(chart.AxesData.Horizontal, XAxisId, YAxisId, "b"));
            }
            else
            {
                xml.Append("<c:barChart><c:barDir val=\"col\"/><c:grouping val=\"clustered\"/><c:varyColors val=\"0\"/>");
                for (var i = 0; i < series.Count; i++)
                    xml.Append(BarSeries(chart, series[i], i));
                xml.Append("<c:gapWidth val=\"150\"/><c:axId val=\"").Append(XAxisId).Append("\"/><c:axId val=\"").Append(YAxisId).Append("\"/></c:barChart>");
                xml.Append(CategoryAxis(chart.AxesData.Horizontal));
            }

            xml.Append(ValueAxis(chart.AxesData.Vertical, YAxisId, XAxisId, "l"));
            xml.Append("</c:plotArea>");
            if (chart.HasLegend)
                xml.Append(Legend(chart.LegendData));
            xml.Append("<c:plotVisOnly val=\"1\"/></c:chart>");
            var fill = Xml.Fill(chart.Fill);
            var line = Xml.Line(chart.Line);
            if (fill.Length > 0 || line.Length > 0)
                xml.Append("<c:spPr>").Append(fill).Append(line).Append("</c:spPr>");
            return xml.Append("</c:chartSpace>").ToString();
        }

        private static string Title(ChartTitle title)
        {
            var xml = new StringBuilder("<c:title>");
            if (title.Frame != null)
                xml.Append("<c:tx><c:rich><a:bodyPr/><a:lstStyle/>").Append(Xml.Paragraphs(title.Frame)).Append("</c:rich></c:tx>");
            xml.Append("<c:overlay val=\"").Append(title.Overlay ? "1" : "0").Append("\"/>");
            xml.Append(TextProperties(title.TextFormatData.Format, title.Frame == null));
            return xml.Append("</c:title>").ToString();
        }

        private static string TextProperties(PortionFormat format, bool write = true)
        {
            if (!write)
                return string.Empty;
            return "<c:txPr><a:bodyPr/><a:lstStyle/><a:p><a:pPr>" + Xml.RunProperties(format, "defRPr") + "</a:pPr><a:endParaRPr lang=\"en-US\"/></a:p></c:txPr>";
        }

        private static string SeriesStart(ChartSeries series, int index)
        {
            return "<c:ser><c:idx val=\"" + index + "\"/><c:order val=\"" + index + "\"/><c:tx><c:v>" + Xml.Escape(series.Name) + "</c:v></c:tx>";
        }

        private static string ScatterSeries(ChartSeries series, int index)
        {
            var markers = series.Type == ChartType.ScatterWithMarkers || series.Type == ChartType.ScatterWithSmoothLinesAndMarkers;
            var lines = series.Type != ChartType.ScatterWithMarkers;
            var smooth = series.Type == ChartType.ScatterWithSmoothLines || series.Type == ChartType.ScatterWithSmoothLinesAndMarkers;
            var xml = new StringBuilder(SeriesStart(series, index));
            var line = Xml.Line(series.FormatData.LineData);
            xml.Append("<c:spPr>").Append(Xml.Fill(series.FormatData.FillData));
            xml.Append(lines ? line : "<a:ln><a:noFill/></a:ln>").Append("</c:spPr>");
            var marker = series.MarkerData;
            if (!markers || marker.Symbol == MarkerStyleType.None)
            {
                xml.Append("<c:marker><c:symbol val=\"none\"/></c:marker>");
            }
            else
            {
                xml.Append("<c:marker><c:symbol val=\"").Append(marker.Symbol.ToString().ToLowerInvariant()).Append("\"/><c:size val=\"")
                    .Append(System.Math.Max(2, System.Math.Min(72, marker.Size))).Append("\"/><c:spPr>")
                    .Append(Xml.Fill(marker.FormatData.FillData)).Append(Xml.Line(marker.FormatData.LineData)).Append("</c:spPr></c:marker>");
            }

            var points = series.Points.List.Where(p => p.X != null && p.Y != null).ToList();
            xml.Append("<c:xVal>").Append(Numbers(points.Select(p => p.X.Value).ToArray())).Append("</c:xVal>");
            xml.Append("<c:yVal>").Append(Numbers(points.Select(p => p.Y.Value).ToArray())).Append("</c:yVal>");
            xml.Append("<c:smooth val=\"").Append(smooth ? "1" : "0").Append("\"/></c:ser>");
            return xml.ToString();
        }

        private static string BarSeries(Chart chart, ChartSeries series, int index)
        {
            var xml = new StringBuilder(SeriesStart(series, index));
            var fill = Xml.Fill(series.FormatData.FillData);
            var line = Xml.Line(series.FormatData.LineData);
            if (fill.Length > 0 || line.Length > 0)
                xml.Append("<c:spPr>").Append(fill).Append(line).Append("</c:spPr>");
            xml.Append("<c:invertIfNegative val=\"0\"/>");
            var categories = chart.Data.CategoryList.List;
            if (categories.Count > 0)
            {
                xml.Append("<c:cat><c:strLit><c:ptCount val=\"").Append(categories.Count).Append("\"/>");
                for (var i = 0; i < categories.Count; i++)
                {
                    var text = System.Convert.ToString(categories[i].Value, CultureInfo.InvariantCulture) ?? string.Empty;
                    xml.Append("<c:pt idx=\"").Append(i).Append("\"><c:v>").Append(Xml.Escape(text)).Append("</c:v></c:pt>");
                }

                xml.Append("</c:strLit></c:cat>");
            }

            xml.Append("<c:val>").Append(Numbers(series.Points.List.Select(p => p.Y ?? 0).ToArray())).Append("</c:val></c:ser>");
            return xml.ToString();
        }

        private static string Numbers(double[] values)
        {
            var xml = new StringBuilder("<c:numLit><c:formatCode>General</c:formatCode><c:ptCount val=\"").Append(values.Length).Append("\"/>");
            for (var i = 0; i < values.Length; i++)
                xml.Append("<c:pt idx=\"").Append(i).Append("\"><c:v>").Append(Xml.Num(values[i])).Append("</c:v></c:pt>");
            return xml.Append("</c:numLit>").ToString();
        }

        private static string Scaling(Axis axis)
        {
            var xml = new StringBuilder("<c:scaling>");
            if (axis.IsLogarithmic)
                xml.Append("<c:logBase val=\"10\"/>");
            xml.Append("<c:orientation val=\"minMax\"/>");
            if (!axis.IsAutomaticMaxValue)
                xml.Append("<c:max val=\"").Append(Xml.Num(axis.MaxValue)).Append("\"/>");
            if (!axis.IsAutomaticMinValue)
                xml.Append("<c:min val=\"").Append(Xml.Num(axis.MinValue)).Append("\"/>");
            return xml.Append("</c:scaling>").ToString();
        }

        private static string Crossing(Axis axis)
        {
            switch (axis.CrossType)
            {
                case CrossesType.Maximum:
                    return "<c:crosses val=\"max\"/>";
                case CrossesType.Custom:
                    return "<c:crossesAt val=\"" + Xml.Num(axis.CrossAt) + "\"/>";
                default:
                    return "<c:crosses val=\"autoZero\"/>";
            }
        }

        private static string ValueAxis(Axis axis, int id, int crossId, string position)
        {
            var xml = new StringBuilder("<c:valAx><c:axId val=\"").Append(id).Append("\"/>").Append(Scaling(axis)).Append("<c:delete val=\"0\"/><c:axPos val=\"").Append(position).Append("\"/>");
            if (position == "l")
                xml.Append("<c:majorGridlines/>");
            if (axis.HasTitle)
                xml.Append(Title(axis.TitleData));
            xml.Append("<c:numFmt formatCode=\"General\" sourceLinked=\"0\"/><c:majorTickMark val=\"out\"/><c:minorTickMark val=\"none\"/><c:tickLblPos val=\"nextTo\"/>");
            xml.Append(TextProperties(axis.TextFormatData.Format));
            xml.Append("<c:crossAx val=\"").Append(crossId).Append("\"/>").Append(Crossing(axis)).Append("<c:crossBetween val=\"").Append(position == "l" ? "between" : "midCat").Append("\"/></c:valAx>");
            return xml.ToString();
        }

        private static string CategoryAxis(Axis axis)
        {
            var xml = new StringBuilder("<c:catAx><c:axId val=\"").Append(XAxisId).Append("\"/>").Append(Scaling(axis)).Append("<c:delete val=\"0\"/><c:axPos val=\"b\"/>");
            if (axis.HasTitle)
                xml.Append(Title(axis.TitleData));
            xml.Append("<c:numFmt formatCode=\"General\" sourceLinked=\"0\"/><c:majorTickMark val=\"out\"/><c:minorTickMark val=\"none\"/><c:tickLblPos val=\"nextTo\"/>");
            xml.Append(TextProperties(axis.TextFormatData.Format));
            xml.Append("<c:crossAx val=\"").Append(YAxisId).Append("\"/>").Append(Crossing(axis)).Append("<c:auto val=\"1\"/><c:lblAlgn val=\"ctr\"/><c:lblOffset val=\"100\"/><c:noMultiLvlLbl val=\"0\"/></c:catAx>");
            return xml.ToString();
        }

        private static string Legend(Legend legend)
        {
            var position = legend.Position == LegendPositionType.Left ? "l" : legend.Position == LegendPositionType.Top ? "t" : legend.Position == LegendPositionType.Bottom ? "b" : "r";
            var xml = new StringBuilder("<c:legend><c:legendPos val=\"").Append(position).Append("\"/>");
            foreach (var entry in legend.EntryList.Map.Where(e => e.Value.Hide).OrderBy(e => e.Key))
                xml.Append("<c:legendEntry><c:idx val=\"").Append(entry.Key).Append("\"/><c:delete val=\"1\"/></c:legendEntry>");
            xml.Append("<c:overlay val=\"0\"/>").Append(TextProperties(legend.TextFormatData.Format));
            return xml.Append("</c:legend>").ToString();
        }
    }
}
