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
            return new XElement("Point", new XAttribute("X", x), new XAttribute("Y", y));
        }
    }
}
