/*
 * Reduces a set of doubles to one value with a statistic chosen by the transform settings, and
 * supplies the base range transform with both the reducer and a display name. Both are resolved
 * once in the constructor, and the overriding properties then return them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.PlugIns;
using NormeRex.Data.Xml;
using NormeRex.Data.Pmc;

namespace Charting
{
    #region XY REDUCTION FUNCTION
    internal sealed class ReductionFunctionSettings : FunctionRangeTransform<TransformSettingsXYReductionFunction>
    {
        /// <summary>
        /// Maps each supported function to its reducer. Average, Min and Max throw on an empty
        /// sequence, while Sum returns zero.
        /// </summary>
        readonly static Dictionary<TransformFunction, Func<IEnumerable<double>, double>> functions =
            new Dictionary<TransformFunction, Func<IEnumerable<double>, double>>
        {
             { TransformFunction.Mean, (x => x.Average()) },
             { TransformFunction.Median, (x => x.Median()) },
             { TransformFunction.PctCV, x => x.SamplePercentageCV() },
             { TransformFunction.SD, x => x.SampleStandardDeviation() },
             { TransformFunction.Sum, x => x.Sum() },
             { TransformFunction.Minimum, x => x.Min() },
             { TransformFunction.Maximum, x => x.Max() }
        };

        readonly string functionName;
        readonly Func<IEnumerable<double>, double> calculator;

        public ReductionFunctionSettings(Transform transform, ITransformContext context)
            : base(transform, context)
        {
            functionName = retrieveFunctionName();
            // Throws KeyNotFoundException if the configured function has no entry in the table
            // above.
            calculator = functions[TransformSettings.Function];
        }

        #region Implemented abstract members of FunctionRangeTransform<TransformSettingsXYReductionFunction>

        protected override string FunctionName {
            get { return functionName; }
        }
        protected override Func<IEnumerable<double>, double> Calculator {
            get { return calculator; }
        }
        /// <summary>
        /// Gives SD and PctCV readable labels. Any other function uses its enum name, so Mean
        /// yields "Mean".
        /// </summary>
        string retrieveFunctionName()
        {
            string name;
            switch (TransformSettings.Function)
            {
                case TransformFunction.SD:
                    name = "Standard Deviation";
                    break;
                case TransformFunction.PctCV:
                    name = "%CV";
                    break;
                default:
                 name = TransformSettings.Function.ToString();
                    break;
            }
            return name;
        }
        #endregion
    }
    #endregion
}
