/*
 * Evaluates a user-supplied expression for each pair of matching points, binding the left value as
 * x and the right value as y. ValidateSettings must run first, because it stores the settings that
 * Calculate and EnumerateTransformSettings read. It also rejects a missing or empty expression.
 */
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.Analysis.Transforms
{
    public sealed class DualMatrixExpression : DualEndpointInputPerPointBase
    {
        private TransformSettingsDualMatrixExpression TransformSettings { get; set; }
        
        public DualMatrixExpression(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
        }

        protected override Point1D<double> Calculate(Variable left, Variable right)
        {
            // Evaluation reports failure through the returned error string rather than an
            // exception; an empty string means calculationResult holds a usable value.
            var evaluationError = GetEvaluator().WithVar("x", left).WithVar("y", right).TryEvaluateInCurrentCulture(TransformSettings.Expression, out var calculationResult);

            if (string.IsNullOrEmpty(evaluationError))
            {
                CurrentLog.Write($"{FormatDualInput(left, right)}, expression '{TransformSettings.Expression}' = {calculationResult}");
                return new Point1D<double>(calculationResult);
            }

            // A failed evaluation flags only this output point and logs the error at error level;
            // the remaining points are still calculated.
            CurrentLog.Write(FormatDualInput(left, right) + ", expression " + $"'{TransformSettings.Expression}' could not be evaluated. " + "Output position is flagged. " + evaluationError, CalculationLogLevel.Error);

            return Point1D<double>.Flagged;
        }

        protected override bool ValidateSettings(out string errorMessage)
        {
            if (!this.ValidateSettingsOfType<TransformSettingsDualMatrixExpression>(out errorMessage))
            {
                return false;
            }

            // A null Settings or an item of another type leaves TransformSettings null, which the
            // check below rejects.
            TransformSettings = Transform.Settings?.Item as TransformSettingsDualMatrixExpression;

            if (string.IsNullOrEmpty(TransformSettings?.Expression))
            {
                errorMessage = "The dual matrix expression is not specified.";
                TransformLogger.Write(errorMessage, CalculationLogLevel.Error);
                return false;
            }

            return true;
        }

        protected override System.Collections.Generic.IEnumerable<string> EnumerateTransformSettings()
        {
            // Reads TransformSettings, so it relies on an earlier successful ValidateSettings.
            yield return "Dual Matrix Expression: " + FormatSettingStringValue(TransformSettings.Expression);
        }
    }
}
