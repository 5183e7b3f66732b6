/*
 * Runs a ranged transform one position at a time. GetCalculatedMatrix starts from a flagged output
 * matrix built from the input. For each used position it sets the position's log, skips positions
 * that fail the flag and point check, gathers every point with range marks applied, and hands them
 * to the derived CalculatePosition. A position with no calculable points keeps whatever
 * GetEmptyMatrix gave it, and the finished matrix then passes through
 * UnifyKineticFlaggedPositions.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal abstract class XYInputRangedPerPositionBase<T> : XYInputRangedBase<T>
        where T : XYRangedBase
    {
        protected XYInputRangedPerPositionBase(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        protected override IMatrix<double> GetCalculatedMatrix(IMatrix<double> input)
        {
            var output = GetEmptyMatrix(input);
            var positions = GetAllUsedPositions();

            foreach (var position in positions)
            {
                // This must be set before CalculateDataPointsForPosition, which writes its range
                // summary to CurrentLog.
                CurrentLog = GetPositionLog(position);
                var inputPosition = input[position];
                var outputPosition = output[position];
                if (!CheckPositionNotFlaggedAndHasPoints(inputPosition, outputPosition)) continue;

                // Include out of range and flagged points in output matrix
                // DataPoints used only contains points that are used for calculations (non-flagged and in range)
                var dataPointsAll = CalculateDataPointsForPosition(inputPosition, InputMatrix.ZIndex, position, false);

                // CalculatePosition is only called when at least one point is calculable, so it
                // never receives a set with nothing to compute.
                if (dataPointsAll.Any(x => x.IsCalculable))
                {
                    CalculatePosition(output, position, dataPointsAll);
                }
                else
                {
                    CurrentLog.Write("All input points are either flagged or out of range");
                }

                CurrentLog.Write("Position calculated");

            }
            UnifyKineticFlaggedPositions(output);
            return output;
        }

        /// <summary>
        /// Receives every point of the position, including unused and flagged ones, and writes its
        /// result into output at zPositionIndex.
        /// </summary>
        protected abstract void CalculatePosition(IMatrix<double> output, int zPositionIndex, IReadOnlyList<XYDataPoint> dataPointsAll);

        /// <summary>
        /// By default the output starts as a matrix created flagged from the input, so skipped
        /// positions remain flagged unless a derived class overrides this.
        /// </summary>
        protected virtual IMatrix<double> GetEmptyMatrix(IMatrix<double> input)
        {
            return GetOutputMatrixFactory().CreateFlagged(input);
        }
    }
}
