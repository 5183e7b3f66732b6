using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;

namespace AnalysisEvaluation
{
	internal static class EmptyMatrix
	{
		/// <summary>A matrix without positions (a field matrix with no source).</summary>
		public static readonly Matrix1D<double> Default = new Matrix1D<double>(Enumerable.Empty<Position1D<double>>());
	}

	internal static class EmptyString
	{
		public static readonly string Default = string.Empty;
	}

	/// <summary>
	/// An evaluator with no data and no narrowing: it stands for "no configuration applied" and evaluates nothing.
	/// </summary>
	internal sealed class NullEvaluator : ProcessorEvaluatorBase
	{
		public static readonly NullEvaluator Default = new NullEvaluator();

		private const string NoContext = "There is no evaluation context.";

		protected override IProcessorData ProcessorDataSource => null;

		protected override ContextualEvaluatorBase CreateEvaluator() => new NullEvaluator();

		public override bool TryEvalSampleGroup(string expression, out double result)
		{
			result = double.NaN;
			return false;
		}

		public override string TryEvaluateInCurrentCulture(string expression, out double result) => Evaluate(expression, out result);

		public override string Evaluate(string expression, out double result)
		{
			result = double.NaN;
			return NoContext;
		}

		public override string Evaluate(IExpandedExpression expandedExpression, out double result)
		{
			result = double.NaN;
			return NoContext;
		}

		public override bool TryEvaluateAsString(string expression, out string result)
		{
			result = null;
			return false;
		}

		public override IExpandedExpression ExpandExpression(string expression) => null;

		public override string ExpandLayoutExpressions(string expression) => expression;
	}
}
