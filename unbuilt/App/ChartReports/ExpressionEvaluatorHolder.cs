/*
 * Keeps one expression evaluator in a static field that all code in the assembly shares.
 */
#pragma warning disable 1591

namespace App.ChartReports
{
    internal sealed class ExpressionEvaluatorHolder
    {
	static internal global::NormeRex.Analysis.Expressions.Evaluator Evaluator;
    }
}
