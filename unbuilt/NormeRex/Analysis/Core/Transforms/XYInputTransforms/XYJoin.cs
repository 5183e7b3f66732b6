/*
 * Joins two input matrices position by position into one kinetic output, placing the second
 * matrix's points after the first's. For each position it reads all points of both inputs with
 * range marks applied. It then renumbers the second set to follow the first and, when configured,
 * shifts its X values to continue the first set's spacing. Every point is appended to the output;
 * unused or flagged points are appended as flagged, and only the rest go into the chart series.
 * Only the first two inputs are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYJoin : XYInputBase<TransformSettingsXYJoin>
    {
        public XYJoin(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        protected override IEnumerable<IMatrix<double>> PerformPrivate(IReadOnlyList<IMatrix<double>> inputMatrices)
        {
            return new List<IMatrix<double>>() {GetCalculatedMatrix(inputMatrices)};
        }

        /// <summary>
        /// No settings are checked, so validation never fails.
        /// </summary>
        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            errorMessage = default(string);
            return true;
        }

        private IMatrix<double> GetCalculatedMatrix(IReadOnlyList<IMatrix<double>> inputMatrices)
        {
            var firstMatrix = inputMatrices[0];
            var secondMatrix = inputMatrices[1];

            var output = firstMatrix.GetEmptyMatrix();
            var positions = GetAllPositions();
            foreach (var position in positions)
            {
                var positionId = LayoutDetails.GetPositionId(position);
                CurrentLog = GetPositionLog(position);
                var firstPoints = CalculateDataPointsForPosition(firstMatrix[position], InputMatrices[0].ZIndex, position, false);
                var secondPoints = CalculateDataPointsForPosition(secondMatrix[position], InputMatrices[1].ZIndex, position, false);

                // Renumbering happens before concatenation so that indices in the joined list
                // continue from where the first matrix ends.
                secondPoints = CorrectSecondMatrix(firstPoints, secondPoints);
                LogJoinedPoints(firstPoints, secondPoints);
                var concatenatedPoints = firstPoints.Concat(secondPoints).ToList();

                // Especially in End Point operation, empty result might happen.
                if (concatenatedPoints.Any())
                {
                    foreach (var point in concatenatedPoints)
                    {
                        // The last argument is true for points that are out of range or already
                        // flagged, so those points stay in the output but carry a flag.
                        output.AppendPointToKineticPosition(position, point.X, point.Y, !point.IsUsed || point.IsFlagged);
                    }

                    AddSeriesForPosition(concatenatedPoints.Where(x => x.IsUsed && !x.IsFlagged).ToList(), positionId, PointType.Normal, position, OutputMatrix.ZIndex);
                }
                else
                {
                    // When neither input has points for the position, the position still gets one
                    // append call instead of being left untouched.
                    output.AppendPointToKineticPosition(position);
                }

                CurrentLog.Write("Position calculated");
            }

            return output;
        }

        private void LogJoinedPoints(IReadOnlyList<XYDataPoint> firstPoints, IReadOnlyList<XYDataPoint> secondPoints)
        {
            // Counts only used, unflagged points, so the logged total can be lower than the number
            // of points appended to the output.
            var firstCountUsed = firstPoints.Count(x => x.IsUsed && !x.IsFlagged);
            var secondCountUsed = secondPoints.Count(x => x.IsUsed && !x.IsFlagged);
            CurrentLog.Write($"Joined {firstCountUsed} point from '{InputMatrices[0].Name}' matrix " +
                $"and {secondCountUsed} points from '{InputMatrices[1].Name}' matrix. " +
                $"Total points: {firstCountUsed + secondCountUsed}");
        }

        private List<XYDataPoint> CorrectSecondMatrix(List<XYDataPoint> firstPoints, List<XYDataPoint> secondPoints)
        {
            var firstCount = firstPoints.Count;
            var correction = 0.0;
            // The X correction applies only when the setting asks for the first matrix's X
            // interval, the first set has at least two points (so an interval exists), and the
            // second set is not empty. Otherwise correction stays 0.
            if (TransformSettings.CorrectSecondMatrixXSpecified && TransformSettings.CorrectSecondMatrixX == TransformSettingsXYJoinCorrectSecondMatrixX.FirstMatrixXInterval
                && firstPoints.Count > 1 && secondPoints.Count > 0)
            {
                var interval = CalculateInterval(firstPoints);
                var firstMatrixLast = firstPoints.Last().X + interval;
                var currentSecondMatrixFirst = secondPoints.First().X;
                // Shifts the second set so its first X lands one interval after the first set's
                // last X. Example: first X values 0, 10, 20 give an interval of 10 and a target of
                // 30. A second set starting at 5 gets a correction of 25, so its values 5 and 15
                // become 30 and 40.
                correction = firstMatrixLast - currentSecondMatrixFirst;
            }

            // Index-based axes are offset by the first set's count instead of by the correction.
            // For example, with three points in the first set, a second-set value of 0 becomes 3.
            // The used and flagged states are carried over unchanged.
            return
                secondPoints.Select(x =>
                        new XYDataPoint(
                            x.Index + firstCount,
                            XAxisData == XYReductionAxisDataType.Index ? x.X + firstCount : x.X + correction,
                            YAxisData == XYReductionAxisDataType.Index ? x.Y + firstCount : x.Y,
                            x.IsUsed, x.IsFlagged))
                    .ToList();
        }

        private double CalculateInterval(List<XYDataPoint> points)
        {
            // Takes the average gap between consecutive X values, which equals (last X minus first
            // X) divided by (count minus 1). With a single point the sequence would be empty and
            // Average would throw, which the caller's count check prevents.
            var differences = points.Zip(points.Skip(1), ((first, second) => second.X - first.X));
            return differences.Average();
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Join", "Position", false);
        }
    }
}
