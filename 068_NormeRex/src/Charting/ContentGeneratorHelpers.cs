using NormeRex.Data.Xml;

namespace Charting
{
    /// <summary>
    /// The small helpers the transform content generators call: an element's ID prefixed with its source's ID, a report
    /// element taken as a chart (null when it is not one) and the plain comparison of a setting's property name.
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
}
