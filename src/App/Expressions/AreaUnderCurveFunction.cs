/*
 * Evaluates the auc expression function. It reads positional arguments, builds an AreaUnderCurve
 * calculator from them, computes it and returns the result as text through the context formatter.
 */
using System.Linq;
using NormeRex.Analysis.Expressions.Maths;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal partial class AreaUnderCurveFunction : ExpressionFunctionBase
    {
        private readonly string _functionName = "auc";

        public AreaUnderCurveFunction(IFunctionContext context, string args)
            : base(context, args)
        {
        }

        protected override string FunctionName => _functionName;

        protected override string Evaluate(ArgumentBase[] args)
        {
            // Arguments are positional: label, decimals, baseline and fitting-curve selector come
            // first, and every later double is a series point. The selector is truncated to int,
            // so 2.7 becomes 2.
            var label = ((StringArgument)args[0]).Value;
            var decimals = ((DoubleArgument)args[1]).Value;
            var baseline = ((DoubleArgument)args[2]).Value;
            var fittingCurve = ((DoubleArgument)args[3]).Value;
            var seriesValues = args.Skip(4).OfType<DoubleArgument>().Select(e => e.Value).ToArray();
            var areaUnderCurveCalculator = new AreaUnderCurve(label, seriesValues, decimals, baseline, (int)fittingCurve);

            var result = areaUnderCurveCalculator.Compute();
            return Context.Formatter.Format(result);
        }
    }
}
