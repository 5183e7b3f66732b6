using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Charting
{
    /// <summary>
    /// Base class for outlier removal of concentration or replicate.
    /// </summary>
    /// <typeparam name="TTransformSettings">The type of the transform settings.</typeparam>
    internal abstract class OutlierRemovalTransformBase<TTransformSettings> : XYPositionTransformBase2<TTransformSettings>
        where TTransformSettings: XYRangedBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OutlierRemovalTransformBase{TTransformSettings}"/> class.
        /// </summary>
        /// <param name="transform">The transform.</param>
        /// <param name="transformContext">The transform context.</param>
        protected OutlierRemovalTransformBase(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the points in matrix.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <param name="positionIndex">The position index.</param>
        /// <param name="points">The points.</param>
        protected void UpdatePointsInMatrix(IMatrix<double> matrix, int positionIndex,
            IReadOnlyList<XYDataPoint> points)
        {
            foreach (var item in points)
            {
                // Point indexes are 1-based while matrix entries are 0-based, hence the minus one;
                // points not in the list keep their current matrix entry.
                matrix.UpdatePointInKineticPosition(positionIndex,
                    item.Index - 1, item.X, item.Y, item.IsFlagged);
            }
        }

        /// <summary>
        /// Flags the outlier points in matrix.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <param name="positionIndex">The position index.</param>
        /// <param name="outlierPointIndexes">The outlier point indexes.</param>
        protected void FlagOutlierPoints(IMatrix<double> matrix, int positionIndex,
            IReadOnlyList<int> outlierPointIndexes)
        {
            foreach (var index in outlierPointIndexes)
            {
                // The entry is replaced with a flagged clone rather than changed in place. Indexes
                // here are already 0-based, as produced by the outlier search.
                matrix[positionIndex][index] = matrix[positionIndex][index].CloneWithFlaggedStatus(true);
            }
            this.CurrentLog.Write(string.Format("{0} outliers flagged.", outlierPointIndexes.Count));
        }

        /// <summary>
        /// Writes the outlier removal results.
        /// </summary>
        /// <param name="usedPoints">The used points.</param>
        /// <param name="allPoints">All points.</param>
        /// <param name="filePrefix">The file prefix.</param>
        /// <param name="sequenceNumber">The sequence number.</param>
        /// <param name="outlierPointIndexes">The outlier point indexes.</param>
        protected void WriteOutlierResults(IEnumerable<XYDataPoint> usedPoints,
            IReadOnlyList<XYDataPoint> allPoints, string filePrefix, int sequenceNumber, ICollection<int> outlierPointIndexes)
        {
            // Log calculations and write to file
            if (outlierPointIndexes.Count == 0)
            {
                this.AddTextContent(filePrefix, "No outliers detected.");
            }
            else if (outlierPointIndexes.Count == 1)
            {
                this.AddTextContent(filePrefix, "1 outlier removed.");
            }
            else
            {
                this.AddTextContent(filePrefix, 
                    string.Format("{0} outliers removed.", outlierPointIndexes.Count));
            }

            // The "all points" series and its excluded label are written before the split, so the
            // chart shows them beneath the included and trimmed series.
            this.AddFlaggableSeries(allPoints, filePrefix, PointType.InputAll, sequenceNumber, this.InputMatrix.ZIndex);
            // FirstOrDefault yields null on an empty list, so the annotation call receives no
            // point when there is nothing to label.
            this.AddAnnotation(allPoints.FirstOrDefault(), filePrefix,
                excludedLabel, PointType.InputAll);

            // First split the trimmed/non-trimmed
            var includedPoints = new List<XYDataPoint>();
            var trimmedPoints = new List<XYDataPoint>();

            foreach (var point in usedPoints)
            {
                // Outlier indexes are 0-based, so the 1-based point index is shifted before
                // lookup; a point whose index is missing from the collection counts as included.
                if (outlierPointIndexes.Contains(point.Index - 1))
                {
                    trimmedPoints.Add(point);
                }
                else
                {
                    includedPoints.Add(point);
                }
            }

            // Included points take the output matrix Z index while the full input set takes the
            // input matrix one.
            this.AddFlaggableSeries(includedPoints, filePrefix, PointType.InputIncluded, sequenceNumber, this.OutputMatrix.ZIndex);
            this.AddAnnotation(
                includedPoints.FirstOrDefault(), 
                filePrefix, 
                outlierPointIndexes.Count > 0 ? "Outliers Removed" : "No outliers detected", 
                PointType.InputIncluded);

            // write out the trimmed points
            this.AddPlainSeries(trimmedPoints, filePrefix, sequenceNumber);

            // write out xmin and xmax
            this.AddExtremeSeries(filePrefix, XMin, sequenceNumber, true);
            // The extreme series are written last, and once per call even when no outliers were
            // found.
            this.AddExtremeSeries(filePrefix, XMax, sequenceNumber, false);
        }

        #endregion
    }
}
