/*
 * Adds an optional X window to XY reductions. GetPointsInRange evaluates XMin and XMax for the
 * current well, then marks points outside that window as unused through AsUnused rather than
 * dropping them. It logs how many points are in range and returns either only the used points or
 * all of them. XMin and XMax are stored between calls so that InRange reads the bounds of the well
 * being processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NormeRex.Analysis.SampleTable;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.Saam;
using NormeRex.Types;
using NormeRex.Data.Xml;
using System.Collections;
using NormeRex.PlugIns.CalculationLogging;
using static NormeRex.Analysis.Transforms.XYDataPoint;


namespace Charting
{
    /// <summary>
    /// A base class for transform that performs data reduction.
    /// </summary>
    /// <typeparam name="TTransformSettings">The type of the settings of the transform.</typeparam>
    internal abstract class XYRangeTransformBase<TTransformSettings> : XYReductionTransform<TTransformSettings>
        where TTransformSettings : XYRangedBase
    {
        protected XYRangeTransformBase(Transform transform, ITransformContext context)
            : base(transform, context)
        {

        }

        /// <summary>
        /// Both bounds are refreshed on every GetPointsInRange call, and null means that side is
        /// unbounded.
        /// </summary>
        protected double? XMin { get; private set; }
        protected double? XMax { get; private set; }

        protected override List<XYDataPoint> GetPointsInRange(IPosition position, int zIndex, int wellIndex, bool removeUnused = true)
        {
            // The bounds are evaluated per well and must be set before ExtractPointsForFit,
            // because InRange reads them.
            XMin = EvaluateReductionSettingsExtreme(TransformSettings.XMin, nameof(XMin), wellIndex);
            XMax = EvaluateReductionSettingsExtreme(TransformSettings.XMax, nameof(XMax), wellIndex);
            var points = ExtractPointsForFit(position, zIndex, wellIndex);
            var usedPoints = points.Where(p => p.IsUsed).ToList();
            // For example, with points at X 0 through 9 and bounds 2 and 5, four points are
            // counted, since both ends are inclusive.
            CurrentLog.Write($"{usedPoints.Count} of {position.NumPoints} in range. XMin: {XMin?.ToString() ?? "NoValue"} and XMax: {XMax?.ToString() ?? "NoValue"}");
            return removeUnused ? usedPoints : points;
        }

        private List<XYDataPoint> ExtractPointsForFit(IPosition position, int zIndex, int wellIndex)
        {
            return GetAllPoints(position, zIndex, wellIndex).Select(InRange).ToList();
        }

        protected void FlagEmptyPositions(IMatrix<double> outputMatrix)
        {
            // Scalar and AssayQCData outputs are left untouched; note that this checks the
            // OutputMatrix property rather than the parameter.
            if (OutputMatrix.Type == MatrixType.Scalar || OutputMatrix.Type == MatrixType.AssayQCData)
                return;
            for (int i = 0; i < outputMatrix.NumPositions; i++)
            {
                IPosition position = outputMatrix[i];
                // A position is emptied when no point has a value and every point is flagged; for
                // example, three flagged points with no values make the position empty and
                // flagged.
                if (position.IsFlagged || position.HasPoints)
                    if (!position.AsEnumerable().Any(p => p.HasValue || !p.IsFlagged))
                    {
                        outputMatrix.SetEmptyPosition(i);
                        // The flag is set after SetEmptyPosition so that the emptied position
                        // stays marked as flagged.
                        outputMatrix[i].IsFlagged = true;
                    }
            }
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }
            // The X bounds are listed after the inherited settings.
            yield return $"X Minimum: {FormatSettingStringValue(TransformSettings.XMin)}";
            yield return $"X Maximum: {FormatSettingStringValue(TransformSettings.XMax)}";
        }

        private XYDataPoint InRange(XYDataPoint point)
        {
            // The comparisons are strict, so a point lying exactly on XMin or XMax stays in range.
            if ((XMin.HasValue && point.X < XMin.Value) || (XMax.HasValue && point.X > XMax.Value))
                return AsUnused(point);
            return point;
        }
    }
}
