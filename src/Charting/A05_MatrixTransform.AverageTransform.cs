/*
 * Averages the Y values of replicate data points and hands that calculation to the base reduction
 * class as a delegate under the name "Average". An empty list yields null instead of an exception
 * from Enumerable.Average.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.PlugIns;
using NormeRex.Data.Xml;

namespace Charting
{
    internal sealed class XYReplicatesAverageTransform : ReplicateReductionBase<TransformSettingsXYReplicatesAverage>
    {
        /// <summary>
        /// Created once in the constructor, so Calculator returns the same delegate instance on
        /// every read.
        /// </summary>
        private readonly Func<IReadOnlyList<XYDataPoint>, double?> _calculator;

        public XYReplicatesAverageTransform(Transform transform, ITransformContext context)
            : base(transform, context)
        {
            _calculator = Average;
        }

        protected override string FunctionName
        {
            get
            {
                return "Average";
            }
        }

        protected override Func<IReadOnlyList<XYDataPoint>, double?> Calculator
        {
            get
            {
                return _calculator;
            }
        }

        /// <summary>
        /// For Y values 2, 4 and 9 the result is 5; X values are ignored.
        /// </summary>
        private static double? Average(IReadOnlyList<XYDataPoint> difference)
        {
            // If we don't have any data points to summarize, then can't
            //    calculate an average, we just return nothing.
            if (difference.Count == 0)
            {
                return null;
            }

            return difference.Select(dp => dp.Y).Average();
        }
    }
}
