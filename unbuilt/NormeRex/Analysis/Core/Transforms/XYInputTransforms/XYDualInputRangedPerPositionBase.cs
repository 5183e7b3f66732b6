/*
 * Runs a two-input transform position by position. The first two input matrices are read, an
 * output matrix is created from the first, and each used position is handed to the subclass's
 * CalculatePosition with both inputs' data points. A position is skipped when either input
 * position fails the flag and point check, and CalculatePosition runs only when both inputs have a
 * calculable point. After all positions are processed, kinetic flags in the output are unified and
 * the single output matrix is returned.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal abstract class XYDualInputRangedPerPositionBase<T> : XYInputRangedBase<T> where T : XYRangedBase
    {
        protected XYDualInputRangedPerPositionBase(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext) { }
        
        protected abstract void CalculatePosition(IMatrix<double> output,
                                                  int zPositionIndex,
                                                  IReadOnlyList<XYDataPoint> dataPointsAllFirst,
                                                  IReadOnlyList<XYDataPoint> dataPointsAllSecond);

        protected override IEnumerable<IMatrix<double>> PerformPrivate(IReadOnlyList<IMatrix<double>> inputMatrices)
        {
            var inputMatrix1 = inputMatrices[0];
            var inputMatrix2 = inputMatrices[1];
            var output = GetEmptyMatrix(inputMatrix1);

            foreach (int i in GetAllUsedPositions())
            {
                // CurrentLog is set per position before anything else, since CalculatePosition and
                // the messages below write to it.
                CurrentLog = GetPositionLog(i);
                var position1 = inputMatrix1[i];
                var position2 = inputMatrix2[i];
                var outputPosition = output[i];
                // The second check is not evaluated when the first fails, because ||
                // short-circuits.
                if (!CheckPositionNotFlaggedAndHasPoints(position1, outputPosition) || !CheckPositionNotFlaggedAndHasPoints(position2, outputPosition))
                {
                    continue;
                }

                var dataPointsAllFirst = CalculateDataPointsForPosition(position1, InputMatrices[0].ZIndex, i, false);
                var dataPointsAllSecond = CalculateDataPointsForPosition(position2, InputMatrices[1].ZIndex, i, false);
                if (dataPointsAllFirst.Any(x => x.IsCalculable) && dataPointsAllSecond.Any(x => x.IsCalculable))
                {
                    CalculatePosition(output, i, dataPointsAllFirst, dataPointsAllSecond);
                }
                else
                {
                    CurrentLog.Write("All input points are either flagged or out of range");
                }

                CurrentLog.Write("Position calculated");
            }

            UnifyKineticFlaggedPositions(output);

            return new[] { output };
        }

        protected virtual IMatrix<double> GetEmptyMatrix(IMatrix<double> input)
        {
            return GetOutputMatrixFactory().CreateFlagged(input);
        }
    }
}
