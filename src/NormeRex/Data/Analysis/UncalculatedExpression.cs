/*
 * Stands for an evaluation or condition expression whose value is not yet computed. The private
 * constructor is reached only through ForEvaluation or ForCondition, which fix the expression
 * type. The object keeps the indices and table id, and builds a placeholder token from the type,
 * the table id and the expression index.
 */
using NormeRex.Data.Xml;


namespace NormeRex.Data.Analysis
{
    public class UncalculatedExpression
    {
        readonly int zExpressionIndex;
        readonly int uContainerIndex;
        /// <summary>
        /// Nullable, so an expression need not belong to a matrix.
        /// </summary>
        readonly int? uMatrixIndex;
        readonly string tableId;
        readonly EvaluationResultsExpressionExpressionType type;
        readonly string placeholder;

        private UncalculatedExpression(int evaluationIndex, string evaluationTableId, EvaluationResultsExpressionExpressionType type, 
            int uContainerIndex, int? uMatrixIndex)
        {
            zExpressionIndex = evaluationIndex;
            this.type = type;
            // The prefix is "EVAL" for EVAL and "COND" for every other type. In the interpolation,
            // "}}" gives a literal brace and the last brace closes it, so index 3 in table "T1"
            // gives "{EVAL.T1.3}".
            placeholder = "{" + (type == EvaluationResultsExpressionExpressionType.EVAL ? "EVAL" : "COND") 
                + "." + $"{evaluationTableId}.{evaluationIndex}}}";
            this.uContainerIndex = uContainerIndex;
            this.uMatrixIndex = uMatrixIndex;
            tableId = evaluationTableId;
        }

        public int ZExpressionIndex => zExpressionIndex;
        public int UContainerIndex => uContainerIndex;
        public int? UMatrixIndex => uMatrixIndex;
        public string TableId => tableId;
        public EvaluationResultsExpressionExpressionType Type => type;
        public string Placeholder => placeholder;

        public static UncalculatedExpression ForEvaluation(int evaluationIndex, string evaluationTableId, int uContainerIndex, int? uMatrixIndex) =>
            new UncalculatedExpression(evaluationIndex, evaluationTableId, EvaluationResultsExpressionExpressionType.EVAL, uContainerIndex, uMatrixIndex);

        /// <summary>
        /// The condition index and validation table id take the same slots as an evaluation's index
        /// and table id.
        /// </summary>
        public static UncalculatedExpression ForCondition(int conditionIndex, string validationTableId, int uContainerIndex, int? uMatrixIndex) =>
        new UncalculatedExpression(conditionIndex, validationTableId, EvaluationResultsExpressionExpressionType.COND, uContainerIndex, uMatrixIndex);

    }
}
