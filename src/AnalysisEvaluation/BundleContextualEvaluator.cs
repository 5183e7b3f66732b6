/*
 * Implements every evaluation entry point by forwarding it to an Evaluator obtained from the
 * shared AnalysisEvaluatorHost, passing this instance along. The context state, meaning the
 * indices and variables, lives in the base class. This type supplies only the host's processor
 * data and a way to create sibling instances over the same host.
 */
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using System;

namespace AnalysisEvaluation
{
	internal class BundleContextualEvaluator : ProcessorEvaluatorBase
	{
		private readonly AnalysisEvaluatorHost bundle;

		/// <summary>
		/// The host is required: a null one throws here rather than on the first evaluation.
		/// </summary>
		public BundleContextualEvaluator(AnalysisEvaluatorHost bundle)
		{
			if (bundle == null)
			{
				throw new ArgumentNullException("bundle");
			}

			this.bundle = bundle;
		}

		private AnalysisEvaluatorHost Bundle
		{
			get
			{
				return bundle;
			}
		}

		protected override IProcessorData ProcessorDataSource
		{
			get
			{
				return Bundle.ProcessorData;
			}
		}

		/// <summary>
		/// Returns a bare instance over the same host; the base class Clone then copies the indices
		/// and variables into it.
		/// </summary>
		protected override ContextualEvaluatorBase CreateEvaluator()
		{
			return new BundleContextualEvaluator(Bundle);
		}

		/// <summary>
		/// Fetched anew on every call, with this instance passed to the host, so the returned
		/// Evaluator is never cached here.
		/// </summary>
		private Evaluator GetEvaluator()
		{
			return Bundle.UseConfiguration(this);
		}

		public override bool TryEvalSampleGroup(string expression, out double result)
		{
			return GetEvaluator().TryEvalSampleGroup(expression, out result);
		}

		public override string TryEvaluateInCurrentCulture(string expression, out double result)
		{
			return GetEvaluator().TryEvaluateInCurrentCulture(expression, out result);
		}

		public override string Evaluate(string expression, out double result)
		{
			return GetEvaluator().Evaluate(expression, out result);
		}

		public override string Evaluate(IExpandedExpression expandedExpression, out double result)
		{
			return GetEvaluator().Evaluate(expandedExpression, out result);
		}

		public override bool TryEvaluateAsString(string expression, out string result)
		{
			return GetEvaluator().TryEvaluate(expression, out result);
		}

		public override IExpandedExpression ExpandExpression(string expression)
		{
			return GetEvaluator().ExpandExpression(expression);
		}

		public override string ExpandLayoutExpressions(string expression)
		{
			return GetEvaluator().ExpandLayoutExpressions(expression);
		}
	}
}
