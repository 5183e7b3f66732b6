/*
 * Reduces values to their total by giving the function-based reduction base the name Total and a
 * summing calculator.
 */
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYReductionTotal : XYReductionFunctionBase<TransformSettingsXYReductionTotal>
    {
        protected override string FunctionName { get; }
        protected override System.Func<System.Collections.Generic.IEnumerable<double>, double> Calculator { get; }

        public XYReductionTotal(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
            FunctionName = "Total";
            // LINQ Sum gives 0 for no values, and 1.5, 2 and 3 give 6.5.
            Calculator = values => values.Sum();
        }
    }
}
