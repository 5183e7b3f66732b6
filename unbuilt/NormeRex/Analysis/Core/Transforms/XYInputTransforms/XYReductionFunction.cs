/*
 * Reduces each position's values to one statistic picked by the Function setting. The constructor
 * reads that setting once: it looks up the matching delegate in a fixed map and builds a display
 * name, then stores both in the Calculator and FunctionName overrides. The base reads these two
 * properties. The chosen function cannot change after construction.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Analysis.Transforms;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    /// <summary>
    /// Reduces each position with the statistic chosen in the settings.
    /// </summary>
    internal sealed class XYReductionFunction : XYReductionFunctionBase<TransformSettingsXYReductionFunction>
    {
        protected override string FunctionName { get; }
        protected override System.Func<IEnumerable<double>, double> Calculator { get; }

        /// <summary>
        /// The map holds seven functions, and SD and %CV use their sample forms. Average, Min and
        /// Max throw on an empty sequence.
        /// </summary>
        private readonly Dictionary<TransformFunction, System.Func<IEnumerable<double>, double>> _functionToCalculator
            = new Dictionary<TransformFunction, System.Func<IEnumerable<double>, double>>
            {
                [TransformFunction.Mean] = values => values.Average(),
                [TransformFunction.Median] = values => values.Median(),
                [TransformFunction.SD] = values => values.SampleStandardDeviation(),
                [TransformFunction.PctCV] = values => values.SamplePercentageCV(),
                [TransformFunction.Sum] = values => values.Sum(),
                [TransformFunction.Minimum] = values => values.Min(),
                [TransformFunction.Maximum] = values => values.Max()
            };

        public XYReductionFunction(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
            FunctionName = GetFunctionName();
            // A function that is not in the map throws KeyNotFoundException while the step is
            // being built.
            Calculator = _functionToCalculator[TransformSettings.Function];
        }

        /// <summary>
        /// SD and PctCV get readable labels, and every other function shows its enum name, so Mean
        /// reads as "Mean".
        /// </summary>
        private string GetFunctionName()
        {
            switch (TransformSettings.Function)
            {
                case TransformFunction.SD:
                    return "Standard Deviation";
                case TransformFunction.PctCV:
                    return "%CV";
                default:
                    return TransformSettings.Function.ToString();
            }
        }
    }
}
