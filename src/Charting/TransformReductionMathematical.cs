/*
 * Supplies an averaging transform and the shared base for transforms that reduce each position's
 * XY points to a single value. AverageTransform only names its function and gives an averaging
 * delegate to its range-based base. In XYReductionTransform2, ApplyReduction turns a zero-based
 * position index into the layout's position id. It then splits the points with DataPointPartition
 * and asks the subclass's CalculateArea for a value. That value is stored at the same index, and a
 * null result becomes a flagged empty endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

// ReSharper disable once CheckNamespace
namespace Charting
{
    internal sealed class AverageTransform : FunctionRangeTransform<TransformSettingsXYReductionAverage>
    {
        private const string functionName = "Average";
        private readonly Func<IEnumerable<double>, double> calculator;
        /// <summary>
        /// The delegate is built once per instance and returned by Calculator on every call.
        /// </summary>
        public AverageTransform(Transform transformDetails, ITransformContext transformContext) : base(transformDetails, transformContext) => calculator = _ => _.Average();

        protected override string FunctionName => functionName;
        protected override Func<IEnumerable<double>, double> Calculator => calculator;
    }

    internal abstract class XYReductionTransform2<TTransformSettings> : 
                                   XYPositionTransformBase2<TTransformSettings> where TTransformSettings : XYRangedBase
    {
        protected abstract double? CalculateArea(DataPointPartition xyDataPoints, string positionId);

        protected XYReductionTransform2(Transform transformDetails, ITransformContext transformContext) 
                                                                : base(transformDetails, transformContext) {}

        /// <summary>
        /// Holds one endpoint value per position, filled in by ApplyReduction.
        /// </summary>
        protected override IMatrix<double> CreateOutputMatrix(IMatrix<double> inputMatrix) => inputMatrix.GetEmptyEndpointMatrix();

        protected override void ApplyReduction(IMatrix<double> vectorMatrix, int positionIndex, IReadOnlyList<XYDataPoint> allXYDataPoints)
        {
            // Layout position ids are numbered from one, so index 0 looks up position 1.
            string positionId = LayoutDetails.GetPositionId((uint)(positionIndex + 1));
            double? xyIntegral = CalculateArea(new DataPointPartition(allXYDataPoints), positionId);
            ((Matrix1D<double>)vectorMatrix)[positionIndex] = ToPosition(xyIntegral);
        }

        /// <summary>
        /// A null result is not stored as a number; it becomes an empty endpoint marked as flagged,
        /// so the position shows as having no value.
        /// </summary>
        private Position1D<double> ToPosition(double? xyIntegral)
        {
            if (xyIntegral.HasValue)
                return new Position1D<double>(xyIntegral.Value);
            Position1D<double> emptyEndpoint = Position1D<double>.EmptyEndpoint;
            emptyEndpoint.IsFlagged = true;
            return emptyEndpoint;
        }

        /// <summary>
        /// This reduction asks for no results to be excluded.
        /// </summary>
        protected override TransformSettingsExcludedResults GetExcludedResults() => TransformSettingsExcludedResults.None;

        /// <summary>
        /// Sorts one position's points into overlapping lists in a single pass when constructed;
        /// the lists are read only after that.
        /// </summary>
        protected class DataPointPartition
        {
            private readonly IReadOnlyList<XYDataPoint> xyDataPoints;
            private readonly List<XYDataPoint> rangeUnusedDataPoints = new List<XYDataPoint>();
            private readonly List<XYDataPoint> rangeFittedDataPoints = new List<XYDataPoint>();
            private readonly List<XYDataPoint> rangedDataPointsExcepFlagged = new List<XYDataPoint>();
            public DataPointPartition(IReadOnlyList<XYDataPoint> xyDataPoints)
            {
                this.xyDataPoints = xyDataPoints;
                foreach (XYDataPoint xyDataPoint in xyDataPoints)
                {
                    // An unused point lands only in UnusedPoints, whether or not it is flagged.
                    if (!xyDataPoint.IsUsed)                rangeUnusedDataPoints.Add(xyDataPoint);
                    else
                    {
                        // A used point always goes into UsedPoints, and into UnflaggedPoints too
                        // unless it is flagged. For example, a used flagged point appears only in
                        // UsedPoints.
                        if (!xyDataPoint.IsFlagged)                    rangeFittedDataPoints.Add(xyDataPoint);
                        rangedDataPointsExcepFlagged.Add(xyDataPoint);
                    }
                }
            }
            public IReadOnlyList<XYDataPoint> AllDataPoints => xyDataPoints;
            public IReadOnlyList<XYDataPoint> UnusedPoints => rangeUnusedDataPoints;
            /// <summary>
            /// Holds the used points that are not flagged, the only ones the area calculation
            /// takes.
            /// </summary>
            public IReadOnlyList<XYDataPoint> UnflaggedPoints => rangeFittedDataPoints;
            /// <summary>
            /// Holds every used point, flagged ones included, despite the backing field's name.
            /// </summary>
            public IReadOnlyList<XYDataPoint> UsedPoints => rangedDataPointsExcepFlagged;
        }
    }
}
