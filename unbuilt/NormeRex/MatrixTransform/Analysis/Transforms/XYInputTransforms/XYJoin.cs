/*
 * Joins two input matrices position by position into one result matrix, placing each position's
 * points from the second matrix after those from the first. PerformPrivate checks the matrix
 * inputs and settings before GetCalculatedMatrix runs. _settings is assigned only in
 * ValidateTransformSettings, and CorrectSecondMatrix reads it, so that validation must run before
 * the join. Each joined point is written to the result with its used and flagged state. The used,
 * unflagged points are also added as a sample series for their position.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYJoin : XYInputBase
    {
        /// <summary>
        /// Holds the cast join settings, including the axis defaults filled in during validation;
        /// it stays null until ValidateTransformSettings runs.
        /// </summary>
        private MatrixTransformAnalysisTransformsTransformSettingsXYJoin _settings;

        public XYJoin(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails) : base(transform, layoutDetails)
        {
        }

        protected override IEnumerable<IMatrix<double>> PerformPrivate(IEnumerable<IMatrix<double>> inputMatrices)
        {
            var matricesList = inputMatrices.ToList();
            // Bad input count or type yields no matrices at all, while bad settings still return
            // one matrix, built from the first input by GetFlaggedMatrix.
            if (!ValidateMatrixCountAndType(matricesList))
            {
                return Enumerable.Empty<IMatrix<double>>();
            }

            if (!ValidateSettings())
            {
                return new List<IMatrix<double>> { GetFlaggedMatrix(matricesList[0]) };
            }

            Logger.WriteCalculationLog($"Transform settings: XAxis={XAxisData}, YAxis={YAxisData}.", AnalysisLoggerLevel.Summary);
            return new List<IMatrix<double>> { GetCalculatedMatrix(matricesList) };
        }

        protected override bool ValidateTransformSettings()
        {
            _settings = ReductionSettings as MatrixTransformAnalysisTransformsTransformSettingsXYJoin;

            if (_settings == null)
            {
                return false;
            }

            // Unspecified axes default to Index for X and CurveFit for Y, and these defaults are
            // written back into the shared settings object.
            if (!_settings.XAxisDataSpecified)
            {
                _settings.XAxisData = XYReductionAxisDataType.Index;
                _settings.XAxisDataSpecified = true;
            }

            if (!_settings.YAxisDataSpecified)
            {
                _settings.YAxisData = XYReductionAxisDataType.CurveFit;
                _settings.YAxisDataSpecified = true;
            }

            return true;
        }

        private IMatrix<double> GetCalculatedMatrix(IEnumerable<IMatrix<double>> inputMatrices)
        {
            var inputMatricesList = inputMatrices.ToList();
            dynamic firstMatrix = inputMatricesList[0];
            dynamic secondMatrix = inputMatricesList[1];
            // The result starts as an empty matrix derived from the first input and is filled one
            // position at a time.
            var resultMatrix = MatrixHelper.GetEmptyMatrix(firstMatrix);

            foreach (var position in GetAllUsedPosition().ToList())
            {
                // Positions here are zero-based, while GetPositionId is given the position plus
                // one.
                var positionId = LayoutDetails.GetPositionId((uint)(position + 1));
                List<DataPoint> firstPoints = CalculateDatapointsForPositions(firstMatrix, position, null, false);
                var firstPointsUsedCount = firstPoints.Count(x => x.IsUsed && !x.IsFlagged);

                List<DataPoint> secondPoints = CalculateDatapointsForPositions(secondMatrix, position, null, false);
                // The second list is corrected only after the first is built, because the
                // correction uses the first list's count or last X.
                secondPoints = CorrectSecondMatrix(firstPoints, secondPoints);
                var secondPointUsedCount = secondPoints.Count(x => x.IsUsed && !x.IsFlagged);

                Logger.WriteCalculationLog($"Joined {firstPointsUsedCount} point from {InputMatrixInfo[0].Name} matrix and {secondPointUsedCount} points from {InputMatrixInfo[1].Name} matrix. " +
                                            $"Total count points for position {positionId}: {firstPointsUsedCount + secondPointUsedCount}", AnalysisLoggerLevel.Detailed);

                var points = firstPoints.Concat(secondPoints).ToList();
                if (points.Any())
                {
                    foreach (var point in points)
                    {
                        // Unused and flagged points are still stored; the final argument marks
                        // them as excluded instead of dropping them.
                        MatrixHelper.AddCalculatedPoint(resultMatrix, new List<int>() { position }, point.X, point.Y, !point.IsUsed || point.IsFlagged);
                    }

                    AddSeriesForPosition(points.Where(x => x.IsUsed && !x.IsFlagged).ToList(), positionId, PointType.Sample, position, 0);
                }
                else
                {
                    // A position with no points in either matrix still gets an empty entry, so
                    // every used position appears in the result.
                    MatrixHelper.AddEmptyPoint(resultMatrix, new List<int>() { position });
                }
            }

            return resultMatrix;
        }

        private List<DataPoint> CorrectSecondMatrix(List<DataPoint> firstPoints, List<DataPoint> secondPoints)
        {
            var firstCount = firstPoints.Count;

            // When enabled, this mode shifts the second X values so they continue one average step
            // after the first list, keeping their spacing. For example, first X 0, 2, 4 gives a
            // step of 2 and a start of 6, so second X 10, 11 become 6, 7.
            if (_settings.CorrectSecondMatrixXSpecified && _settings.CorrectSecondMatrixX == MatrixTransformAnalysisTransformsTransformSettingsXYJoinCorrectSecondMatrixX.True)
            {
                if (!firstPoints.Any() || !secondPoints.Any())
                {
                    return secondPoints;
                }

                double interval = CalculateInterval(firstPoints);

                var firstXOriginal = secondPoints.First().X;
                var firstXCorrected = firstPoints.Last().X + interval;

                // The DataPoint objects are changed in place, and the first point is overwritten
                // last because its original X was captured in firstXOriginal.
                secondPoints.Skip(1).ToList().ForEach(x =>
                {
                    x.X = x.X - firstXOriginal + firstXCorrected;
                });

                secondPoints.First().X = firstXCorrected;

                return secondPoints;
            }

            // Otherwise, new points are created with Index offset by the first count, and X or Y
            // offset only on an Index axis. For example, with three first points, index 0 and X 0
            // become 3 and 3.
            return secondPoints.Select(x => new DataPoint(
                    x.Index + firstCount, 
                    _settings.XAxisData == XYReductionAxisDataType.Index ? x.X + firstCount : x.X,
                    _settings.YAxisData == XYReductionAxisDataType.Index ? x.Y + firstCount : x.Y,
                    x.IsUsed, 
                    x.IsFlagged))
                .ToList();
        }

        private double CalculateInterval(List<DataPoint> firstPoints)
        {
            var pointsCount = firstPoints.Count - 1;
            var sumInterval = firstPoints.Zip(firstPoints.Skip(1), (first, second) => second.X - first.X).Sum();
            // The sum of neighbouring differences equals last X minus first X, so this is the mean
            // spacing; a single point gives 0.
            return pointsCount > 0 ? sumInterval / pointsCount : 0;
        }

        public override Data.Xml.AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Join", "Position", false);
        }
    }
}
