/*
 * Applies a per-point calculation with two inputs across every used position. ExecutePrivate
 * builds an output matrix from the left input, switches CurrentLog to each position's log and
 * fills the matching output position. Each position is first gated by CanExecute on both inputs.
 * Each point pair is then either flagged or turned into variables and passed to the subclass's
 * Calculate.
 */
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.Data;
using NormeRex.Types;

namespace NormeRex.Analysis.Transforms
{
    public abstract class DualEndpointInputPerPointBase
        : DualEndpointInputBase
    {
        protected DualEndpointInputPerPointBase(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
        }

        protected override Matrix1D<double> ExecutePrivate(Matrix1D<double> left, Matrix1D<double> right)
        {
            var result = GetOutputMatrixFactory().Create<Matrix1D<double>>(left);

            foreach (var position in GetAllUsedPositions())
            {
                // CurrentLog must be set before Execute, because CanExecute, the per-point Execute
                // and the subclass's Calculate all write to it.
                CurrentLog = GetPositionLog(position);

                var outPosition = result[position];

                Execute(left[position], right[position], outPosition);

                CurrentLog.Write("Position calculated");
            }

            return result;
        }

        private void Execute(Position1D<double> leftPosition, Position1D<double> rightPosition, Position1D<double> outPosition)
        {
            // Left is checked first; if it fails, the right position is neither examined nor
            // logged. A flagged input under FlagCascade flags the whole output position.
            if (!CanExecute(leftPosition, outPosition) || !CanExecute(rightPosition, outPosition))
            {
                return;
            }

            // Iterates over the left count only; the compatibility check already made the right
            // count equal once both positions have points, which CanExecute has just ensured.
            for (var i = 0; i < leftPosition.Count; i++)
            {
                outPosition[i] = Execute(leftPosition, rightPosition, i);
            }

            CurrentLog.Write("Position calculated");
        }

        private bool CanExecute(IPosition position, IPosition outPosition)
        {
            // With FlagCascade off, a flagged position that has points still goes on to the
            // per-point calculation.
            if (position.IsFlagged() && FlagCascade)
            {
                outPosition.IsFlagged = true;
                CurrentLog.Write("The input position is flagged. The output position will be flagged automatically");
                return false;
            }

            if (position.HasPoints == false)
            {
                CurrentLog.Write("Position has no points");
                return false;
            }

            return true;
        }

        private Point1D<double> Execute(Position1D<double> left, Position1D<double> right, int index)
        {
            var leftPoint = left[index];
            var rightPoint = right[index];

            if (IsInvalidInput(leftPoint, rightPoint))
            {
                // index + 1 makes the logged point number one-based.
                CurrentLog.Write($"At least one of the input points '{index + 1}' are empty or flagged. " + "The output point will be flagged automatically");
                return Point1D<double>.Flagged;
            }

            var leftValue = GetVariable(leftPoint, left);
            var rightValue = GetVariable(rightPoint, right);

            return Calculate(leftValue, rightValue);
        }

        protected abstract Point1D<double> Calculate(Variable left, Variable right);
    }
}
