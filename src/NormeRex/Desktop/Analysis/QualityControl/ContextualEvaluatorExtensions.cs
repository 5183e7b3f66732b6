/*
 * Narrows an evaluator to the container, and if one is given the matrix, that a results
 * placeholder points to.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.Desktop.Analysis.QualityControl
{
    public static class ContextualEvaluatorExtensions
    {
        public static IContextualEvaluator ForPlaceholder(this IContextualEvaluator evaluator, EvaluationResultsExpression placeholder)
        {
            // Placeholder indices are one-based, so UContainerIndex 1 selects container 0. A
            // variable "x" is set to 0.
            evaluator = evaluator.ForContainer(placeholder.UContainerIndex - 1).WithVar("x", 0d, false);

            // Without a specified matrix index, the evaluator stays scoped to the whole container.
            if (placeholder.UMatrixIndexSpecified)
                evaluator = evaluator.ForMatrix(placeholder.UMatrixIndex - 1, default(MatrixFieldType));
            return evaluator;
        }
    }
}
