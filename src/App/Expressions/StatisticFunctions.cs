/*
 * Implements the numeric statistic functions. Each method parses its argument text into numbers
 * within a per-function count limit, applies one aggregate and formats the single result. Run ties
 * these steps together without wrapping exceptions, so handler failures reach the caller
 * unchanged, unlike the sequence functions.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using NormeRex.Data;
using NormeRex.ExpressionCompiler;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal class StatisticFunctions
    {
        private readonly IFunctionContext _context;

        public StatisticFunctions(IFunctionContext context)
        {
            _context = context;
        }

        private IFunctionContext Context => _context;

        internal string EvaluateMedian(string args)
        {
            return Run(args, StatisticHelpers.Median<double>, "Median");
        }

        internal string EvaluateMean(string args)
        {
            return Run(args, Enumerable.Average, "Mean");
        }

        internal string EvaluateSum(string args)
        {
            return Run(args, Enumerable.Sum, "Sum");
        }

        internal string EvaluateCount(string args)
        {
            // Count returns how many values were parsed, widened from int to double for the
            // formatter.
            return Run(args, arg => arg.Length, "Count");
        }

        internal string EvaluateMin(string args)
        {
            return Run(args, arg => arg.Min(), "Min");
        }

        internal string EvaluateMax(string args)
        {
            return Run(args, arg => arg.Max(), "Max");
        }

        internal string EvaluatePcv(string args)
        {
            // The sample-based measures from here down require at least two values.
            return Run(args, StatisticHelpers.SamplePercentageCV, "Pcv", minArgs: 2);
        }

        internal string EvaluateSd(string args)
        {
            return Run(args, StatisticHelpers.SampleStandardDeviation, "SD", minArgs: 2);
        }

        internal string EvaluateSe(string args)
        {
            return Run(args, StatisticHelpers.SampleStandardError, "SE", minArgs: 2);
        }

        internal string EvaluateVar(string args)
        {
            return Run(args, StatisticHelpers.SampleVariance, "Var", minArgs: 2);
        }

        internal string EvaluateMad(string args)
        {
            return Run(args, DerivedMath.Mad, "Mad", minArgs: 2);
        }

        internal string EvaluateRsd(string args)
        {
            return Run(args, DerivedMath.Rsd, "Rsd", minArgs: 2);
        }

        internal string EvaluateFinv(string args)
        {
            // Finv takes exactly three numbers, passed to DerivedMath.Finv in argument order.
            return Run(args, arg => DerivedMath.Finv(arg[0], arg[1], arg[2]), "Finv", minArgs: 3, maxArgs: 3);
        }

        internal string EvaluateFdist(string args)
        {
            // The fourth number becomes a flag that is true only when it equals exactly 1, so 0, 2
            // or 0.5 all give false.
            return Run(args, arg => DerivedMath.Fdist(arg[0], arg[1], arg[2], arg[3] == 1), "Fdist", minArgs: 4, maxArgs: 4);
        }

        #region Helpers

        private string Run(string args, Func<double[], double> handler, [CallerMemberName] string function = "", int minArgs = 1, int? maxArgs = null)
        {
            // minArgs defaults to 1, and a null maxArgs is passed through unchanged as the upper
            // limit. The explicit function names given by callers replace the CallerMemberName
            // default that labels the parse.
            var values = Context.Parser.ParseNumeric(args, function, minArgs, maxArgs);
            var result = handler(values);
            return Context.Formatter.Format(result);
        }

        #endregion
    }
}
