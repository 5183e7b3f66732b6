/*
 * Reduces replicate points that share an index to their mean Y; the base class does the grouping,
 * matrix writing and charting.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.Analysis.Transforms;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYReplicatesAverage : XYReplicatesFunctionBase<TransformSettingsXYReplicatesAverage>
    {
        protected override string FunctionName { get; }
        protected override System.Func<IReadOnlyList<XYDataPoint>, double?> Calculator { get; }

        public XYReplicatesAverage(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
            FunctionName = "Average";
            Calculator = CalculateAverage;
        }

        /// <summary>
        /// An empty list yields null, so the base class skips that index rather than letting
        /// Average throw on an empty sequence.
        /// </summary>
        private static double? CalculateAverage(IReadOnlyList<XYDataPoint> pointList)
        {
            if (pointList.Count == 0)
            {
                return null;
            }
            return pointList.Select(p => p.Y).Average();
        }
    }
}
