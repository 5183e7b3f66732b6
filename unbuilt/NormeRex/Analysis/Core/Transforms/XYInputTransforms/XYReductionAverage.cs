/*
 * Averages the values that the function-reduction base class supplies, by giving it the name
 * "Average" and a LINQ-based calculator.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Analysis.Transforms;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYReductionAverage : XYReductionFunctionBase<TransformSettingsXYReductionAverage>
    {
        protected override string FunctionName { get; }
        protected override System.Func<IEnumerable<double>, double> Calculator { get; }

        public XYReductionAverage(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
            FunctionName = "Average";
            // `Enumerable.Average` throws when it is given an empty sequence.
            Calculator = values => values.Average();
        }
    }
}
