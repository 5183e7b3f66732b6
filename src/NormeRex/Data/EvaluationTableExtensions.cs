using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
    /// <summary>
    /// Written from its callers (ReportPlaceholdersReplacer, EvaluationTableGenerator):
    /// the conditional formatting of an evaluation table's results column.
    /// </summary>
    public static class EvaluationTableExtensions
    {
        /// <summary>
        /// The model's evaluation table keeps no conditional formatting settings, so the formatting given is not
        /// specified, which the header cell takes as none.
        /// </summary>
        public static MatrixConditionalFormatting GetEvaluationTableConditionalFormatting(this EvaluationTable evaluationTable)
        {
            return new MatrixConditionalFormatting();
        }
    }
}
