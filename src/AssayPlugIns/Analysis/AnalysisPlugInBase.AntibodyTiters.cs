using System.Collections.Generic;
using System.Linq;
using AssayRun;
using NormeRex.PlugIns;

namespace AssayPlugIns.Analysis
{
    // What the AntibodyTiters plug-in calls on the base.
    public abstract partial class AnalysisPlugInBase
    {
        /// <summary>
        /// The average of a group's readings that are not flagged; when it has none (flagged, or not on the plate)
        /// the user is advised and the average is not valid.
        /// </summary>
        protected double GetGroupAverageAndAdvise(int type, int groupNum, out bool valid, int plateNum = 0)
        {
            double average;
            valid = ResultsAccessRawDataEndpoint.GetGroupValue(plateNum, type, groupNum, out average);
            if (!valid)
                AddAdvice(TipType.Warning, string.Format("There is no {0} reading: group {1} of the type is not in the layout or its positions have been flagged.", GetSampleTypeName(type), groupNum));
            return average;
        }

        /// <summary>
        /// The plate's readings less the background value, a group a sample group, into the matrix given.
        /// </summary>
        protected void PopulateBackgroundCorrectedMatrix(Matrix matrixOutput, double backgroundAverage, int plateNum)
        {
            var matrixRaw = new Matrix(matrixOutput.NumColumns) { NumberFormattingOptions = matrixOutput.NumberFormattingOptions };
            PopulateRawDataEndpointMatrix(matrixRaw, plateNum);
            PopulateMatrixAsSimpleTransformWithReplicates(matrixRaw, matrixOutput,
                (sampleType, groupNum, input) => PerformOperationOnReplicate(input, x => CreateTupleForValidResult(x - backgroundAverage), matrixOutput.NumberFormattingOptions), plateNum);
        }

        /// <summary>
        /// The points of a group laid out in dilution columns: each replicate that has a value read at the dilution of
        /// its column (the group's columns from the left take the run's table of the transform given in order).
        /// </summary>
        protected IEnumerable<FitPoint> BuildPointsListFromGroupWithDilutionColumns(Matrix matrix, int type, int groupNum, int transNumForDilutionValues, int plateNum)
        {
            var dilutions = GetTableDataAsDouble(transNumForDilutionValues);
            var group = GetResultForGroup(matrix, type, groupNum, plateNum);
            var positions = GetAllPositionIdsForGroup(type, groupNum, plateNum);
            var columns = positions.Select(x => LayoutDetails.GetColFromPos(x, LayoutWidth)).Distinct().OrderBy(x => x).ToList();
            string name = GetSampleName(type, groupNum, plateNum);
            for (int i = 0; i < group.Replicates.Count && i < positions.Length; i++)
            {
                var replicate = group.Replicates[i];
                int column = columns.IndexOf(LayoutDetails.GetColFromPos(positions[i], LayoutWidth));
                if (!replicate.HasValue || column >= dilutions.Length)
                    continue;
                yield return new FitPoint(dilutions[column], replicate.Value, string.Format("{0} ({1}, {2})", name, dilutions[column], replicate.ReportedResult), positions[i].ToString());
            }
        }
    }
}
