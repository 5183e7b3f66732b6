using NormeRex.Data.Xml;

namespace Charting
{
    /// <summary>
    /// The small helpers the transform content generators call: an element's ID prefixed with its source's ID, a report
    /// element taken as a chart (null when it is not one), the plain comparison of a setting's property name and a sample
    /// table's report content taken as a curve data table (null when it is not one).
    /// </summary>
    internal sealed class StringConcatenator2
    {
        internal static string JoinNoteText(string prefix, string id) => prefix + id;
    }

    internal sealed class ReportChartCast
    {
        internal static ReportChart ToReportChart(object element) => element as ReportChart;
    }

    internal sealed class StringEquality
    {
        internal static bool TextEquals(string first, string second) => first == second;
    }

    internal sealed class ReportContentHelper
    {
        internal static CurveDataReportContent ToCurveDataReportContent(NormeRex.PlugIns.IReportContent content) => content as CurveDataReportContent;
    }
}
