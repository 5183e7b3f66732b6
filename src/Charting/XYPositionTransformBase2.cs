/*
 * Turns an input matrix into a flagged output matrix one position at a time. For each used
 * position it switches CurrentLog to that position's log and skips positions that
 * ShouldProcessPosition rejects. It then gathers the position's points with out-of-range ones
 * marked unused, and passes them to the subclass's ApplyReduction only when at least one is
 * calculable. After the loop, positions left with no usable values are flagged as empty.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.SampleTable;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.Saam;
using NormeRex.Types;
using NormeRex.Data.Xml;


namespace Charting
{
    /// <summary>
    /// A base class for transforms that using an <typeparamref name="TTransformSettings" /> parameter set.
    /// </summary>
    /// <typeparam name="TTransformSettings">The type of the settings of the transform.</typeparam>
    internal abstract class XYPositionTransformBase2<TTransformSettings> : XYRangeTransformBase<TTransformSettings>
        where TTransformSettings : XYRangedBase
    {
        protected XYPositionTransformBase2(Transform transform, ITransformContext context)
            : base(transform, context)
        {
        }

        /// <inheritdoc />
        protected override IMatrix<double> TransformMatrix(IMatrix<double> inputMatrix)
        {
            var outputMatrix = CreateOutputMatrix(inputMatrix);
            foreach (int positionIndex in GetAllUsedPositions())
            {
                // CurrentLog must be switched before gathering points, because GetPointsInRange
                // and ApplyReduction both write to it.
                CurrentLog = GetPositionLog(positionIndex);
                var inPos = inputMatrix[positionIndex];
                var outPos = outputMatrix[positionIndex];
                if (!ShouldProcessPosition(inPos, outPos))
                    continue;
                // Passing false keeps the points outside the X range, marked unused, so the
                // reduction receives the full point set.
                var startPoints = GetPointsInRange(inPos, InputMatrix.ZIndex, positionIndex, false);
                if (startPoints.Any(P => P.IsCalculable))
                {
                    ApplyReduction(outputMatrix, positionIndex, startPoints);
                }
                else
                {
                    CurrentLog.Write($"All input points are either flagged or out of range");
                }
                // This entry is written even when the reduction was skipped.
                CurrentLog.Write($"Position calculated");
            }
            // This runs once after every position is handled, so positions skipped above or left
            // without values end up flagged and empty.
            FlagEmptyPositions(outputMatrix);
            return outputMatrix;
        }

        /// <summary>
        /// By default the output is a flagged matrix built from the input through the factory;
        /// subclasses can override this to shape it differently.
        /// </summary>
        protected virtual IMatrix<double> CreateOutputMatrix(IMatrix<double> inputMatrix)
        {
            return GetOutputMatrixFactory().CreateFlagged<IMatrix<double>>(inputMatrix);
        }

        /// <summary>
        /// Implementations write the result for positionIndex into outputMatrix, and the points
        /// they receive include unused ones.
        /// </summary>
        protected abstract void ApplyReduction(IMatrix<double> outputMatrix, int positionIndex, IReadOnlyList<XYDataPoint> startPoints);
    }
}
