/*
 * Helpers shared by the per-position outlier transforms, which derive from this class. A derived
 * class copies a position's points into the output matrix, flags the chosen outlier slots, and
 * then reports the result to the analysis control as a description, plotted series and
 * annotations. `XYDataPoint.Index` is one-based, while matrix slots and outlier indices are
 * zero-based, so each lookup here subtracts one. `ApplyOutliers` reads the entry already stored at
 * a slot, so `CopyUsedData` has to fill that slot first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Analysis.Transforms;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal abstract class XYOutlierRemovalBase<T> : XYInputRangedPerPositionBase<T>
        where T : XYRangedBase
    {
        protected XYOutlierRemovalBase(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        /// <summary>
        /// Writes each given point to slot `Index - 1` of the position, keeping its X, Y and flag
        /// state. Points not in the list leave their slots unchanged.
        /// </summary>
        protected void CopyUsedData(IMatrix<double> output, int zPositionIndex, IReadOnlyList<XYDataPoint> dataPointsAll)
        {
            foreach (XYDataPoint point in dataPointsAll)
            {
                output.UpdatePointInKineticPosition(zPositionIndex, point.Index - 1, point.X, point.Y, point.IsFlagged);
            }
        }

        protected void ApplyOutliers(IMatrix<double> output, int zPositionIndex, IReadOnlyList<int> outlierIndices)
        {
            foreach (int index in outlierIndices)
            {
                // Stores a flagged clone in place of the entry already at that slot. The index
                // must be zero-based.
                output[zPositionIndex][index] = output[zPositionIndex][index].CloneWithFlaggedStatus(true);
            }
            CurrentLog.Write($"{outlierIndices.Count} outliers flagged.", CalculationLogLevel.Info);
        }

        protected void AddDataToAnalysisControl(IEnumerable<XYDataPoint> data, IReadOnlyList<XYDataPoint> dataNotUsed, string position, int zSeriesNum, ICollection<int> flagged)
        {
            // Picks the description wording by count, for example "No outliers detected.", "1
            // outlier removed." or "3 outliers removed.".
            switch (flagged.Count)
            {
                case 0:
                    AddDescription(position, "No outliers detected.");
                    break;
                case 1:
                    AddDescription(position, "1 outlier removed.");
                    break;
                default:
                    AddDescription(position, $"{flagged.Count} outliers removed.");
                    break;
            }

            // The not-used points are plotted against the input matrix Z index. Their annotation
            // goes on the first of them, and `FirstOrDefault` yields null when the list is empty.
            AddSeriesForPosition(dataNotUsed, position, PointType.OutlierNotUsed, zSeriesNum, InputMatrix.ZIndex);
            AddAnnotation(dataNotUsed.FirstOrDefault(), position, UnusedSeriesAnnotationName, PointType.OutlierNotUsed);

            List<XYDataPoint> usedPoints = new List<XYDataPoint>();
            List<XYDataPoint> flaggedPoints = new List<XYDataPoint>();
            foreach (var x in data)
            {
                // `flagged` holds zero-based indices, so each point's one-based `Index` is shifted
                // before the lookup.
                if (flagged.Contains(x.Index - 1))
                {
                    flaggedPoints.Add(x);
                }
                else
                {
                    usedPoints.Add(x);
                }
            }

            // The kept points are plotted against the output matrix Z index, unlike the not-used
            // series above.
            AddSeriesForPosition(usedPoints, position, PointType.Normal, zSeriesNum, OutputMatrix.ZIndex);
            AddAnnotation(usedPoints.FirstOrDefault(), position,
                flagged.Count > 0 ? "Outliers Removed" : "No outliers detected", PointType.Normal);

            AddSeriesForFlaggedPoints(flaggedPoints, position, zSeriesNum);

            // Movable X-axis markers are placed at the range limits `XMin` and `XMax`.
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }
    }
}
