/*
 * Supplies the base range transform with a summing calculator and the function name "Total", so a
 * population of doubles reduces to its sum.
 */
namespace Charting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;

    internal sealed class TotalTransform : FunctionRangeTransform<TransformSettingsXYReductionTotal>
    {
        #region Construction and Destruction

        public TotalTransform( Transform transformData, ITransformContext processContext ) :
            base( transformData, processContext )
        { }

        #endregion

        #region Overrides

        // Properties -------------------------------------------------------------

        protected override string FunctionName { get { return "Total"; } }

        /// <summary>
        /// LINQ's Sum adds the values in order: {1.5, 2, 3} yields 6.5, and an empty population
        /// yields 0.
        /// </summary>
        protected override Func<IEnumerable<double>, double> Calculator { get { return population => population.Sum(); } }

        #endregion
    }
}
