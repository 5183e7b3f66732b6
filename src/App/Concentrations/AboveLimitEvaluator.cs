/*
 * Flags a value as above a curve fit's valid range by giving the shared resolver base an
 * upper-limit condition and a greater-than comparison; BelowLimitEvaluator mirrors it with
 * lower-limit settings.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Fitting;
using System.Collections.Generic;

namespace App.Concentrations
{
    internal class AboveLimitEvaluator : CurveFitLabelResolverBase
    {
        /// <summary>
        /// Both logistic fit methods use the larger of parameters a and d as the limit expression.
        /// </summary>
        private readonly IReadOnlyDictionary<FitMethod, string> _knownLimitConditions =
            new Dictionary<FitMethod, string>()
            {
                {FitMethod.Item5PL, "max(a,d)"},
                {FitMethod.Item4PL, "max(a,d)"}
            };

        private readonly string _defaultLimitCondition = "maxy";

        public AboveLimitEvaluator(IContextualEvaluator evaluator, ITransformCurveFit transformCurveFit) :
            base(evaluator, transformCurveFit)
        {
        }

        protected override string RangeName
        {
            get => "Above";
        }

        protected override IReadOnlyDictionary<FitMethod, string> KnownLimitConditions => _knownLimitConditions;

        protected override string DefaultLimitCondition => _defaultLimitCondition;

        /// <summary>
        /// Strict greater-than, so equal operands are not flagged.
        /// </summary>
        protected override bool IsOutOfRange(double rhsValue, double lhsValue)
        {
            return rhsValue > lhsValue;
        }
    }
}
