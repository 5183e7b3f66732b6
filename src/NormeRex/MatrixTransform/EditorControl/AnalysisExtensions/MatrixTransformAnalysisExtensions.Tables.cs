using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    /// <summary>
    /// The piece of the model edits that adds an expression table with its report entry (for its callers,
    /// AddEvaluationTable/AddValidationTable/AddAdviceTable, and RemoveTable, which finds the entry by the table's id).
    /// </summary>
    internal static partial class MatrixTransformAnalysisExtensions
    {
        /// <summary>
        /// Adds the table's report entry, then a new table with the entry's id, at the end of the tables.
        /// </summary>
        private static TTable[] AddTable<TTable, TReport>(this MatrixTransformAnalysis model, TTable[] tables, assayLayoutsType mode, bool isMultiPlex)
            where TTable : class, IExpressionTable, new()
            where TReport : ReportItemBase, new()
        {
            model.AddReportItem<TReport>(mode, isMultiPlex);
            var table = MatrixTransformAnalysisFactory.CreateTable<TTable>(model.Report.Items.Last().Id);
            return tables.Add(table);
        }

        /// <summary>
        /// True only when the transform content report lists at least one content item.
        /// </summary>
        public static bool HasContent(this TransformContentReport report) =>
            report.Content != null && report.Content.Any();
    }
}
