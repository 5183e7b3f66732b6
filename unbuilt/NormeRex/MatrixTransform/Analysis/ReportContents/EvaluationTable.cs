/*
 * Report content that wraps an EvaluationTableData created in the constructor. TableData is
 * get-only and never null, so callers fill it in place; alignment is optional.
 */
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    public class EvaluationTable : IReportContent
    {
        public BaseReportElementWithIdElementAlignment? ElementAlignment { get; set; }
        public EvaluationTableData TableData { get; }

        public EvaluationTable()
        {
            TableData = new EvaluationTableData();
        }

        public int TransformNumber { get; set; }
        public int PlateIndex { get; set; }

        public string ID { get; set; }
    }
}
