/*
 * Base for transforms that take one 3D input matrix and turn the points of a z position into XYZ
 * data points limited to an X/Y window. ValidateSettings stores the typed settings before derived
 * validation runs, so TransformSettings can be used only after that. Execute passes the inputs to
 * PerformPrivate, whose default sends the first matrix to the derived GetCalculatedMatrix. Derived
 * code then calls CalculateDataPointsForPositions for each position; it resolves the window bounds
 * into XMin to YMax first, then builds, marks and filters the points.
 */
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Transforms.XYZInputTransforms
{
    public abstract class XYZInputBase<T> : TransformBase
        where T : ScanBase
    {
        protected T TransformSettings { get; private set; }

        protected double? XMin { get; set; }
        protected double? XMax { get; set; }
        protected double? YMin { get; set; }
        protected double? YMax { get; set; }

        protected abstract bool ValidateTransformSettings(out string errorMessage);

        protected abstract IMatrix<double> GetCalculatedMatrix(Matrix3D<double> matrix);

        protected override bool ValidateSettings(out string errorMessage)
        {
            // The as cast leaves TransformSettings null when there are no settings or they are of
            // another type, and the derived validation then runs on that null value.
            TransformSettings = Transform.Settings?.Item as T;
            return ValidateTransformSettings(out errorMessage);
        }

        protected XYZInputBase(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
        }

        protected override IEnumerable<IMatrix<double>> Execute(
            IReadOnlyList<IMatrix<double>> inputMatrices,
            out IEnumerable<IReportContent> reportContent,
            out Dictionary<string, string> customFlagLabels)
        {
            customFlagLabels = new Dictionary<string, string>();

            // ToList forces the whole calculation to finish before GetReportContent is called, so
            // state set during the calculation is in place when the report is built.
            var results = PerformPrivate(inputMatrices).ToList();
            reportContent = GetReportContent();

            return results;
        }

        protected virtual IEnumerable<IMatrix<double>> PerformPrivate(IReadOnlyList<IMatrix<double>> inputMatrices)
        {
            // Only the first input is used; the as cast yields null when that input is not a
            // Matrix3D<double>.
            return new List<IMatrix<double>> { GetCalculatedMatrix(inputMatrices[0] as Matrix3D<double>) };
        }

        protected List<XYZDataPoint> CalculateDataPointsForPositions(
            Matrix3D<double> matrix,
            int zPositionIndex)
        {
            // The bounds are resolved for each z position and stored in the properties because
            // GetDataPointsForPosition reads them there, so they must be set before that call.
            XMin = EvaluateReductionSettingsExtreme(TransformSettings.XMin, "XMin", zPositionIndex);
            XMax = EvaluateReductionSettingsExtreme(TransformSettings.XMax, "XMax", zPositionIndex);
            YMin = EvaluateReductionSettingsExtreme(TransformSettings.YMin, "YMin", zPositionIndex);
            YMax = EvaluateReductionSettingsExtreme(TransformSettings.YMax, "YMax", zPositionIndex);

            List<XYZDataPoint> points = GetDataPointsForPosition(
                matrix,
                zPositionIndex);

            // Points outside the window were marked unused, so only in-range points are returned;
            // the log compares their count with all points of the position.
            List<XYZDataPoint> validDataPoints = points.Where(point => point.IsUsed).ToList();

            CurrentLog.Write(
                $"{validDataPoints.Count} of {matrix[zPositionIndex].NumPoints} in range. " +
                $"XMin: {XMin?.ToString() ?? "NoValue"}, XMax: {XMax?.ToString() ?? "NoValue"} and YMin: {YMin?.ToString() ?? "NoValue"}, YMax: {YMax?.ToString() ?? "NoValue"}",
                CalculationLogLevel.Detailed);

            return validDataPoints;
        }

        private List<XYZDataPoint> GetDataPointsForPosition(
            Matrix3D<double> matrix,
            int zPositionIndex)
        {
            List<XYZDataPoint> dataPoints = new List<XYZDataPoint>();
            Position3D<double> position = matrix[zPositionIndex];

            dataPoints.AddRange(GetDataPointsForPosition(position, zPositionIndex));

            // A missing bound becomes an infinity, which leaves that side of the window open. The
            // bounds are inclusive: with XMin 2 and no XMax, a point at X = 1.5 is dropped, while
            // X = 2 or X = 1e9 is kept.
            double xMin = XMin ?? double.NegativeInfinity;
            double xMax = XMax ?? double.PositiveInfinity;
            double yMin = YMin ?? double.NegativeInfinity;
            double yMax = YMax ?? double.PositiveInfinity;

            foreach (XYZDataPoint dataPoint in dataPoints)
            {
                if (dataPoint.X < xMin ||
                    dataPoint.X > xMax ||
                    dataPoint.Y < yMin ||
                    dataPoint.Y > yMax)
                {
                    dataPoint.IsUsed = false;
                }
            }

            return dataPoints;
        }

        private IEnumerable<XYZDataPoint> GetDataPointsForPosition(
            Position3D<double> position,
            int positionIndex)
        {
            for (int pointIndex = 0;
                 pointIndex < position.Count;
                 pointIndex++)
            {
                // Points without a value are skipped, but pointIndex still counts them, so each
                // index passed on matches the point's place in the position.
                if (position[pointIndex].HasValue)
                {
                    yield return GetDataPoint(
                        position[pointIndex],
                        pointIndex,
                        positionIndex);
                }
            }
        }

        private XYZDataPoint GetDataPoint(
            Point3D<double> point,
            int pointIndex,
            int positionIndex)
        {
            // The data point gets a 1-based number, and the FlaggedData check subtracts 1 again to
            // compare against the 0-based reference. For example, pointIndex 0 is numbered 1 and
            // matched against reference.Point 0.
            pointIndex++;

            // Searches for a point-level FlaggedData entry with the same container, input matrix,
            // position and point.
            var isFlaggedReference = FlaggedData.Any(
                reference =>
                    (!reference.IsPosition
                    && (reference.Container == ZLayoutContainerIndex
                        && reference.Matrix == InputMatrix.ZIndex)
                    && (reference.Position == positionIndex && reference.Point == pointIndex - 1)));

            // This is false only for a point flagged in the input with no matching entry; an
            // unflagged point gives true whether or not an entry exists.
            bool flag = (point.IsFlagged && isFlaggedReference) || !point.IsFlagged;

            return new XYZDataPoint(
                pointIndex,
                point.X,
                point.Y,
                point.Z,
                flag,
                isFlaggedReference);
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            // Lists the configured values, not the bounds resolved for each position.
            yield return $"X Minimum: {FormatSettingStringValue(TransformSettings.XMin)}";
            yield return $"X Maximum: {FormatSettingStringValue(TransformSettings.XMax)}";
            yield return $"Y Minimum: {FormatSettingStringValue(TransformSettings.YMin)}";
            yield return $"Y Maximum: {FormatSettingStringValue(TransformSettings.YMax)}";
        }
    }
}
