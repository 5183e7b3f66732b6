/*
 * Renders a report's chart into a System.Drawing bitmap. The chart is passed with an element
 * holder, exported using HTML-format settings built from the report, to
 * ReportWorkbookExporter.RenderChartToStream, and the returned stream becomes the Bitmap.
 */
using Aspose.Words;
using NormeRex.Data.Xml;
using ReportExport;
using System;
using System.Drawing;
using System.Linq;

namespace NormeRex.ReportXmlConversion.ExcelManager.Helpers
{
public static class ChartToBitmapGenerator
{
public static Bitmap GenerateBitmap(Report report)
{
if (report == null)
{
throw new ArgumentNullException(nameof(report));
}
var items = report.Items;
// When Items is null the chart comes from ReportChartHolder.Chart, but a non-null Items list with
// no ReportChart yields null here instead of that fallback.
var chart =
       items == null
           ? ReportChartHolder.Chart
           : items.OfType<ReportChart>().FirstOrDefault();
if (chart == null)
            return null;

            ReportElementHolder slideBuilder =
                   new ElementListBuilder(
                         new ReportExportSettings(
                               report,
                               null,
                               null,
                               FileSaveFormat.Html,
                               TargetType.Export,
                               StringHolder.Value))
                   .Export();

            return new Bitmap(ReportWorkbookExporter.RenderChartToStream(chart, slideBuilder));
}
}
}
