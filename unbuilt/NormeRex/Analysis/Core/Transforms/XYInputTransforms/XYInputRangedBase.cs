/*
 * Marks XY points outside an optional X window as unused, one position at a time, before derived
 * transforms fit or chart them. CalculateDataPointsForPosition resolves XMin and XMax for the
 * position, fetches the position's points from the base class, and swaps each point outside the
 * window for an unused copy. XMin and XMax stay on the instance after each call, so derived code
 * sees the bounds of the position processed last. UnifyKineticFlaggedPositions is a separate pass
 * that a caller runs on a finished output matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal abstract class XYInputRangedBase<T> : XYInputBase<T>
        where T : XYRangedBase
    {
        /// <summary>
        /// Null means no lower bound. It is reassigned on every CalculateDataPointsForPosition
        /// call, so it holds the value for the latest position rather than one for the whole
        /// transform.
        /// </summary>
        protected double? XMin { get; private set; }
        protected double? XMax { get; private set; }

        protected XYInputRangedBase(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        protected override List<XYDataPoint> CalculateDataPointsForPosition(IPosition position, int zInputMatrixIndex, int zPositionIndex, bool excludeFlaggedAndOutOfRange = true)
        {
            // Bounds are evaluated per zPositionIndex, so each position can get its own window.
            // They must be set here, before GetRangedDataPointsForPosition reads them.
            XMin = EvaluateReductionSettingsExtreme(TransformSettings.XMin, "XMin", zPositionIndex);
            XMax = EvaluateReductionSettingsExtreme(TransformSettings.XMax, "XMax", zPositionIndex);

            var points = GetRangedDataPointsForPosition(position, zInputMatrixIndex, zPositionIndex);
            // Keeps only points whose IsUsed is true. When false is passed, the full list is
            // returned, including the unused copies, so callers can still chart them.
            var data = points.Where(point => point.IsUsed).ToList();

            CurrentLog.Write($"{data.Count} of {position.NumPoints} in range. XMin: {XMin?.ToString() ?? "NoValue"} and XMax: {XMax?.ToString() ?? "NoValue"}");

            return excludeFlaggedAndOutOfRange ? data : points;
        }

        private List<XYDataPoint> GetRangedDataPointsForPosition(IPosition position, int zInputMatrixIndex, int zPositionIndex)
        {
            var data = GetDataPointsForPosition(position, zInputMatrixIndex, zPositionIndex)
                .Select(point =>
                    {
                        // Both bounds are inclusive, and each is skipped when null. With XMin 2
                        // and XMax 5, X = 1 and X = 6 become unused, while X = 2 and X = 5 stay as
                        // they were.
                        if ((XMin.HasValue && point.X < XMin.Value) || (XMax.HasValue && point.X > XMax.Value))
                            return XYDataPoint.AsUnused(point);
                        return point;
                    }).ToList();
            return data;
        }

        /// <summary>
        /// Flags positions left with no values and no unflagged points, and resets them to an empty
        /// position. Standard outputs are skipped.
        /// </summary>
        protected void UnifyKineticFlaggedPositions(IMatrix<double> matrix)
        {
            // Standard outputs are left untouched, and only non-Standard types reach the loop.
            switch (OutputMatrix.Type)
            {
                case MatrixType.Standard:
                    return;
                case MatrixType.Kinetic:
                    break;
            }

            for (int i = 0; i < matrix.NumPositions; i++)
            {
                var position = matrix[i];

                // Positions that are neither flagged nor hold points need no change.
                if (!position.IsFlagged && !position.HasPoints) continue;

                // Any returns false for a position with no points, so a flagged empty position is
                // also reset. A position is kept only if some point has a value or is unflagged.
                if (!position.AsEnumerable().Any(x => x.HasValue || !x.IsFlagged))
                {
                    // Empty position is always flagged.
                    matrix.SetEmptyPosition(i);
                    // Reads matrix[i] again instead of the local position, so the flag is set on
                    // the position as it stands after SetEmptyPosition.
                    matrix[i].IsFlagged = true;
                }
            }
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var transformSetting in base.EnumerateTransformSettings())
            {
                yield return transformSetting;
            }

            // The two range settings are listed after everything the base class reports.
            yield return "X Minimum: " + FormatSettingStringValue(TransformSettings.XMin);
            yield return "X Maximum: " + FormatSettingStringValue(TransformSettings.XMax);
        }
    }
}
