/*
 * Supplies the per-point step for single-input transforms whose expression is chosen by z-position
 * index. CalculatePoint asks the subclass for the expression at that index and evaluates it with
 * the point's variables, scoped to that position. It returns either the computed point or a
 * flagged one and logs the outcome in CurrentLog.
 */
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.Analysis.Transforms
{
    public abstract class ExpressionBasedTransformBase
        : ForEachPositionTransformBase
    {
        protected ExpressionBasedTransformBase(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext) { }

        protected override PointBase CalculatePoint(PointBase point, IPosition position, int zPositionIndex)
        {
            // This variable is used only in the log messages; the evaluator receives the full set
            // of variables from GetVariables.
            var variable = GetVariable(point, position);

            var expression = GetExpression(zPositionIndex);

            var error = GetEvaluator().ForPosition(zPositionIndex).WithVars(GetVariables(point, position)).TryEvaluateInCurrentCulture(expression, out var result);
            
            // An empty error string means success; otherwise the point is flagged and no exception
            // is raised.
            if (string.IsNullOrEmpty(error))
            {
                LogCalculationSucceed(variable, expression, result);
                return new Point1D<double>(result);
            }

            LogCalculationFailed(variable, expression, error);

            return Point1D<double>.Flagged;
        }

        private void LogCalculationFailed(Variable variable, string expression, string error)
        {
            CurrentLog.Write(FormatInputVariable(variable) + ", " + $"expression '{expression}' could not be evaluated. " + $"Output position is flagged. {error}", CalculationLogLevel.Error);
        }

        private void LogCalculationSucceed(Variable variable, string expression, double calculationResult)
        {
            CurrentLog.Write(FormatInputVariable(variable) + ", " + $"expression '{expression}' = {calculationResult}");
        }

        private string FormatInputVariable(Variable variable)
        {
            return "Input value x = " + FormatVariable(variable);
        }
        
        /// <summary>
        /// Receives the zero-based z-position index; each implementation decides how to map it to
        /// an expression.
        /// </summary>
        protected abstract string GetExpression(int zPositionIndex);
    }
}
