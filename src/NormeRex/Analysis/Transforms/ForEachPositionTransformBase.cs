/*
 * Runs a transform one position at a time. Execute builds an output matrix shaped like the first
 * input matrix and loops over the used positions, pointing CurrentLog at each position's log. It
 * then computes each point through the abstract CalculatePoint and finally collects flag labels
 * and report content. FlagCascade decides whether flagged positions and points bypass the
 * subclass. TreatEmptyPointAsFlagged decides whether empty points are copied or treated as
 * flagged.
 */
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Types.Extensions;
using NormeRex.PlugIns.Expressions;
using NormeRex.Data.Layout;
using NormeRex.PlugIns;
using NormeRex.Data;

using System.Collections.Generic;

#nullable enable

namespace NormeRex.Analysis.Transforms
{
    public abstract class ForEachPositionTransformBase : TransformBase
    {
        protected ForEachPositionTransformBase(Transform transform, ITransformContext transformContext) : base(transform, transformContext) { }

        protected override IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            // Attention! The code here only uses matrix[0] for now. 

            var sourceMatrix = inputMatrices[0];
            var transformed = CalculateOutputMatrix(sourceMatrix);

            // Flag labels compare the finished output with the source, so they are built only
            // after every position has been calculated.
            customFlagLabels = GetCustomFlagLabels(transformed, sourceMatrix.AsArray<IMatrix<double>>());
            reportContent = GetReportContent();

            return transformed.AsArray<IMatrix<double>>();
        }

        private IMatrix<double> CalculateOutputMatrix(IMatrix<double> sourceMatrix)
        {
            // The factory creates the output shaped after the source. Only the positions returned
            // by GetAllUsedPositions are written below.
            var transformed = GetOutputMatrixFactory().Create<IMatrix<double>>(sourceMatrix);

            foreach (var z in GetAllUsedPositions())
            {
                // CurrentLog is switched before the calculation so that the subclass's log writes
                // go to this position's log.
                CurrentLog = GetPositionLog(z);

                CalculateOutputPosition(sourceMatrix[z], transformed[z], z);

                CurrentLog.Write("Position calculated", CalculationLogLevel.Detailed);
            }

            return transformed;
        }

        private void CalculateOutputPosition(IPosition sourcePosition, IPosition destinationPosition, int zPositionIndex)
        {
            // A flagged position short-circuits, and none of its points are written. Without
            // FlagCascade the points are still calculated one by one.
            if (PositionExtensions.IsFlagged(sourcePosition) && FlagCascade)
            {
                destinationPosition.IsFlagged = true;
                LogAutomaticallyFlaggedOutput();
                return;
            }

            for (int p = 0; p < sourcePosition.NumPoints; p++)
            {
                destinationPosition[p] = CalculatePoint(sourcePosition, zPositionIndex, p);
            }
        }

        private PointBase CalculatePoint(IPosition sourcePosition, int zPositionIndex, int p)
        {
            var point = sourcePosition[p];

            // An empty point in an unflagged position is copied unchanged by default. When
            // TreatEmptyPointAsFlagged is set, it becomes a flagged point and then follows the
            // cascade rule below.
            if (!point.HasValue && !point.IsFlagged && !sourcePosition.IsFlagged)
            {
                if (!TreatEmptyPointAsFlagged)
                    return PointExtensions.Clone(point);

                point = point.CreateFlagged();
            }

            // When FlagCascade is false, flagged points and empty points of a flagged position
            // fall through to the subclass's CalculatePoint.
            if (point.IsFlagged && FlagCascade)
            {
                LogAutomaticallyFlaggedOutput(p);
                return point.CreateFlagged();
            }

            return CalculatePoint(point, sourcePosition, zPositionIndex);
        }

        /// <summary>
        /// By default the only variable exposed to an expression is "x", the current point's value.
        /// </summary>
        protected virtual IReadOnlyDictionary<string, Variable> GetVariables(PointBase point, IPosition position)
        {
            var x = GetVariable(point, position);
            return new Dictionary<string, Variable> { ["x"] = x };
        }

        protected abstract PointBase CalculatePoint(PointBase point, IPosition position, int zPositionIndex);

        protected virtual bool TreatEmptyPointAsFlagged => false;

        private void LogAutomaticallyFlaggedOutput()
        {
            CurrentLog.Write("The input position is flagged. The output position will be flagged automatically", CalculationLogLevel.Detailed);
        }

        private void LogAutomaticallyFlaggedOutput(int p)
        {
            // Adds one to p so that the log numbers points from 1.
            CurrentLog.Write($"The input point '{p + 1}' is flagged. The output point will be flagged automatically", CalculationLogLevel.Detailed);
        }
    }
}
