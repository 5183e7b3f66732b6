/*
 * Report content that wraps a BaseReportElementWithId together with a transform number, plate
 * index and id.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    public class ReportElementWithIdContent : IReportContent
    {
        public int TransformNumber { get; set; }
        public int PlateIndex { get; set; }

        public string ID { get; set; }

        public BaseReportElementWithId ReportElement { get; set; }
    }
}
