using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
    /// <summary>
    /// The conditional formatting of an evaluation table's results column, as its callers
    /// (ReportPlaceholdersReplacer, EvaluationTableGenerator) use it.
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
