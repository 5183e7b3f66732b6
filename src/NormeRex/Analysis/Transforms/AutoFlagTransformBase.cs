using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;

using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Transforms
{
    /// <summary>
    /// Flags each point for which the settings' expression is true (any non-zero result); the values are kept. The
    /// variables the expression sees come from GetVariables (by default x, the point's value). An expression that
    /// cannot be evaluated flags the point instead of stopping the transform.
    /// </summary>
    public abstract class AutoFlagTransformBase : ForEachPositionTransformBase
    {
        protected AutoFlagTransformBase(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext) { }

        /// <summary>
        /// Set by ValidateSettings, from the Auto Flag or Scan Flag settings.
        /// </summary>
        private string Expression { get; set; }

        protected override PointBase CalculatePoint(PointBase point, IPosition position, int zPositionIndex)
        {
            var variables = GetVariables(point, position);
            var error = GetEvaluator().ForPosition(zPositionIndex).WithVars(variables).TryEvaluateInCurrentCulture(Expression, out var result);

            if (string.IsNullOrEmpty(error))
            {
                var isTrue = result != 0.0;
                CurrentLog.Write($"{FormatInputVariables(variables)}, expression '{Expression}' = {(isTrue ? "true" : "false")}");
                if (!isTrue)
                {
                    return point.CloneWithFlaggedStatus(false);
                }

                CurrentLog.Write("The output point is flagged.", CalculationLogLevel.Summary);
                return point.CloneWithFlaggedStatus(true);
            }

            CurrentLog.Write($"{FormatInputVariables(variables)}, expression '{Expression}' could not be evaluated. The output point is flagged. {error}", CalculationLogLevel.Error);
            return point.CreateFlagged();
        }

        protected override bool ValidateSettings(out string errorMessage)
        {
            errorMessage = null;
            switch (Transform.Settings?.Item)
            {
                case TransformSettingsAutoFlag autoFlag:
                    Expression = autoFlag.Value;
                    break;
                case TransformSettingsScanFlag scanFlag:
                    Expression = scanFlag.Value;
                    break;
                default:
                    errorMessage = $"{Transform.ClassName} transform require specified settings.";
                    return false;
            }

            if (string.IsNullOrEmpty(Expression))
            {
                errorMessage = "The flag expression is not specified.";
                TransformLogger.Write(errorMessage, CalculationLogLevel.Error);
                return false;
            }

            return true;
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            yield return $"Flag Expression: {FormatSettingStringValue(Expression)}";
        }

        private string FormatInputVariables(IReadOnlyDictionary<string, Variable> variables)
        {
            return "Input " + string.Join(", ", variables.Select(v => $"{v.Key} = {FormatVariable(v.Value)}"));
        }
    }
}
