using System.Collections.Generic;
using System.Linq;

namespace AssayRun
{
    public partial class ResultEndpointGroup
    {
        /// <summary>
        /// A group of replicate results (in the order of the positions); when asked, its endpoint is the mean of
        /// the replicates that have a value (none: no value), else it has none. The Multiplex plug-in
        /// makes its groups of an analyte's spots so.
        /// </summary>
        public ResultEndpointGroup(List<ResultEndpoint> replicates, int[] positions, int container, bool calculateAverage, NumberFormattingOptions numberFormattingOptions)
            : this(new ResultEndpoint(calculateAverage ? MeanOfValues(replicates) : double.NaN, numberFormattingOptions), replicates, positions, container)
        {
        }

        static double MeanOfValues(List<ResultEndpoint> replicates)
        {
            var values = replicates.Where(x => x.HasValue).Select(x => x.Value).ToList();
            return values.Count == 0 ? double.NaN : values.Average();
        }
    }
}
