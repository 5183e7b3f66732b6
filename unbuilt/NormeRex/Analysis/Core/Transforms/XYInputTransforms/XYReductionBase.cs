/*
 * Base class for transforms that reduce each position to a single endpoint value. The output
 * starts as an empty endpoint matrix. For each position, the matrix-level `CalculatePosition`
 * looks up the position id and splits the points into a `DataPoints` object. It then calls the
 * derived class's calculation and stores the nullable result in the one-dimensional output. A null
 * result becomes a flagged empty endpoint.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Analysis.Transforms;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal abstract class XYReductionBase<T> : XYInputRangedPerPositionBase<T>
        where T : XYRangedBase
    {
        protected XYReductionBase(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        protected override IMatrix<double> GetEmptyMatrix(IMatrix<double> input)
        {
            return input.GetEmptyEndpointMatrix<IMatrix<double>>();
        }

        protected override void CalculatePosition(IMatrix<double> output, int zPositionIndex, IReadOnlyList<XYDataPoint> dataPointsAll)
        {
            // The zero-based position index is shifted to one-based before it is passed as a
            // `uint` to `GetPositionId`.
            string position = LayoutDetails.GetPositionId((uint)(zPositionIndex + 1));
            double? result = CalculatePosition(new DataPoints(dataPointsAll), position);
            (output as Matrix1D<double>)[zPositionIndex] = CreateOutputPosition(result);
        }

        protected abstract double? CalculatePosition(DataPoints dataPoints, string position);

        private Position1D<double> CreateOutputPosition(double? value)
        {
            if (value.HasValue)
            {
                return new Position1D<double>(value.Value);
            }
            else
            {
                // A null result means no value could be computed; the position is stored as a
                // flagged empty endpoint.
                Position1D<double> outPos = Position1D<double>.EmptyEndpoint;
                outPos.IsFlagged = true;
                return outPos;
            }
        }

        protected override TransformSettingsExcludedResults GetExcludedResults()
        {
            return TransformSettingsExcludedResults.Never;
        }

        /// <summary>
        /// Splits a position's points into three lists. For example, with A used, B used but
        /// flagged, and C unused, the lists are Used=[A], UsedWithFlagged=[A,B] and Unused=[C]. The
        /// flag state of unused points is not checked.
        /// </summary>
        protected class DataPoints
        {
            private readonly List<XYDataPoint> _unusedPoints = new List<XYDataPoint>();
            private readonly List<XYDataPoint> _usedPoints = new List<XYDataPoint>();
            private readonly List<XYDataPoint> _usedPointsWithFlagged = new List<XYDataPoint>();

            public IReadOnlyList<XYDataPoint> AllDataPoints { get; }
            public IReadOnlyList<XYDataPoint> UnusedPoints => _unusedPoints;
            public IReadOnlyList<XYDataPoint> UsedPoints => _usedPoints;
            public IReadOnlyList<XYDataPoint> UsedPointsWithFlagged => _usedPointsWithFlagged;

            public DataPoints(IReadOnlyList<XYDataPoint> dataPoints)
            {
                AllDataPoints = dataPoints;
                foreach (var point in dataPoints)
                {
                    if (!point.IsUsed)
                    {
                        _unusedPoints.Add(point);
                    }
                    else
                    {
                        if (!point.IsFlagged)
                        {
                            _usedPoints.Add(point);
                        }
                        _usedPointsWithFlagged.Add(point);
                    }
                }
            }
        }
    }
}
