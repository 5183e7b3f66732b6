using System.Collections.Generic;
using System.Linq;
using AssayRun;
using AssayPlugIns.Utility.LinqExtensions;

namespace AssayPlugIns.Analysis
{
    // Members of the base that the Multiplex plug-in calls.
    public abstract partial class AnalysisPlugInBase
    {
        /// <summary>
        /// The names of the plate's sample groups in the order a matrix is filled (GetSampleGroups), of the types
        /// given (null: all) up to the type id given last (Multiplex: 5, the unknowns, the last type of its table).
        /// </summary>
        protected IEnumerable<string> GetSampleNames(int plateNum, List<int> typesToInclude, int lastTypeId)
        {
            return GetSampleGroups(plateNum, typesToInclude)
                .Where(group => group.Item1.Id <= lastTypeId)
                .Select(group => GetSampleName(group.Item1.Id, group.Item2, plateNum));
        }

        /// <summary>
        /// A matrix of one statistic a group (no replicates) titled by the statistic's name.
        /// </summary>
        protected void SetupMatrixForGroupStatOperation(Matrix matrix, string operationName)
        {
            matrix.Title = operationName;
            matrix.IncludeAverage = true;
            matrix.IncludeReplicates = false;
            matrix.AutoFit = true;
        }

        /// <summary>
        /// Each group's sample standard deviation of its replicates with a value (fewer than two: no value).
        /// </summary>
        protected void PopulateMatrixWithSampleStandardDeviation(Matrix input, Matrix output, int plateNum)
        {
            output.Clear();
            foreach (var group in input)
            {
                var values = group.Replicates.Where(x => x.HasValue).Select(x => x.Value).ToList();
                output.Add(new ResultEndpointGroup(values.Count < 2 ? double.NaN : values.SampleStandardDeviation(), output.NumberFormattingOptions));
            }
        }
    }
}
