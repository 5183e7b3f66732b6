using System.Xml.Linq;

namespace AssayPlugIns.Utility
{
    /// <summary>
    /// Pieces of the report XML the fits write: a chart's data point.
    /// </summary>
    public static class ReportXmlBuilder
    {
        public static XElement CreateDataPointElement(double x, double y)
        {
            return new XElement("Point", new XAttribute("X", FormatDataPointValue(x)), new XAttribute("Y", FormatDataPointValue(y)));
        }

        /// <summary>
        /// A data point's value as the report writes it: round-trip, in the invariant culture.
        /// </summary>
        public static string FormatDataPointValue(double value)
        {
            return value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
