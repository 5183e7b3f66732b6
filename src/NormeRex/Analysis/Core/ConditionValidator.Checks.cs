using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Analysis.Core
{
    /// <summary>
    /// Written: the replicate and per-sample checks <see cref="CheckCondition(ITableCondition, string, int, int)"/>
    /// calls, made as the older table generator (MatrixTransform/Analysis/Generators/TableGenerators.cs) makes its
    /// group and position checks, on the validator's evaluator. Every sample that fails is listed in the row's
    /// failed samples, which <see cref="GetRow"/> reports as a fail.
    /// </summary>
    public partial class ConditionValidator
    {
        /// <summary>
        /// Each sample group of the types is checked on the value of its replicates (their unflagged average) as "x".
        /// A group whose replicates are all flagged fails. When no group is evaluated, the result stays 0 and the row
        /// reports a fail.
        /// </summary>
        private ValidationTableData.Row CheckReplicateCondition(ITableCondition condition, string tableId, int zContainerNum,
            List<int> sampleTypes, IContextualEvaluator eval)
        {
            double result = 0;
            var failedSamples = new List<Rep>();
            var container = eval.Layout.GetCorrespondingContainer(zContainerNum);

            foreach (var type in sampleTypes)
            {
                var lowestGroupNum = container.LowestGroupNum(type);
                var highestGroupNum = container.HighestGroupNum(type);
                if (highestGroupNum == 0 || lowestGroupNum == 0) continue;

                for (var group = lowestGroupNum; group <= highestGroupNum; group++)
                {
                    var sampleInfo = new SampleInfo(type, group);
                    // A group number the container does not use is skipped.
                    if (!eval.Layout.Positions(zContainerNum, sampleInfo).Any()) continue;

                    var sampleName = eval.Layout.SampleName(sampleInfo);
                    double xValue;
                    if (!eval.TryEvalSampleGroup("\"" + sampleName + "\"", out xValue))
                    {
                        Logger?.Write($"Validation expression '{condition.Expression}' could not be evaluated for group {sampleName} because all replicates are flagged", CalculationLogLevel.Detailed);
                        failedSamples.Add(new Rep(sampleName, false));
                        continue;
                    }

                    var error = eval.WithVar("x", xValue).TryEvaluateInCurrentCulture(condition.Expression, out result);
                    if (!string.IsNullOrWhiteSpace(error))
                        return GetRow(condition, tableId, 0, error, sampleName, new Rep[0]);

                    if (Math.Abs(result) < 0.001)
                        failedSamples.Add(new Rep(sampleName, false));
                }
            }

            return GetRow(condition, tableId, result, "", failedSamples.Select(s => s.Value).ConvertToCsv(), failedSamples.ToArray());
        }

        /// <summary>
        /// Each position of the types on the matrix is checked on its reading as "x". Positions that are flagged, have
        /// no points or whose first point is flagged or empty are skipped. When none is evaluated, the result stays 0
        /// and the row reports a fail.
        /// </summary>
        private ValidationTableData.Row CheckPerSampleCondition(ITableCondition condition, string tableId, int zContainerNum,
            int zMatrixIndex, List<int> sampleTypes, IContextualEvaluator eval)
        {
            double result = 0;
            var failedSamples = new List<Rep>();
            var matrix = (Matrix1D<double>)eval.Pmc[zContainerNum][zMatrixIndex];

            for (var position = 0; position < matrix.Count; position++)
            {
                var positionData = matrix[position];
                var samplePosition = eval.Layout.GetLayoutPosition(zContainerNum, position);
                if (!sampleTypes.Contains(samplePosition.TypeId) || !positionData.HasPoints || positionData.IsFlagged
                    || positionData[0].IsFlagged || !positionData[0].HasValue) continue;

                var positionId = eval.Layout.GetPositionId(position);
                var error = eval.WithVar("x", positionData[0].Value).TryEvaluateInCurrentCulture(condition.Expression, out result);
                if (!string.IsNullOrWhiteSpace(error))
                    return GetRow(condition, tableId, 0, error, positionId, new Rep[0]);

                if (Math.Abs(result) < 0.001)
                    failedSamples.Add(new Rep(positionId, false));
            }

            return GetRow(condition, tableId, result, "", failedSamples.Select(s => s.Value).ConvertToCsv(), failedSamples.ToArray());
        }
    }
}
