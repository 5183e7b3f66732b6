/*
 * Provides four transforms that choose, for each z position, how the input values are changed.
 * Three of them derive from ExpressionBasedTransformBase and return an expression string for a
 * position through GetExpression. Factor instead evaluates one numeric factor and multiplies each
 * point by it. Each class reads its settings in ValidateSettings or ApplyCustomSettings into
 * private fields. GetExpression, GetFactor and EnumerateTransformSettings later read those fields,
 * so the settings must be read before any position is calculated.
 */
using Extreme.Mathematics.Evaluation;

using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns;
using NormeRex.Types.Extensions;

using System;
using System.Collections.Generic;

namespace NormeRex.Analysis.Transforms
{
    #region Expression by Sample Group
    public sealed class ExpressionBySampleGroup : ExpressionBasedTransformBase
    {
        /// <summary>
        /// Maps a sample group name to its expression. ApplyCustomSettings fills it, and a group
        /// named by several entries keeps the value of the last one.
        /// </summary>
        private readonly Dictionary<string, string> _expressionsByGroupName = new Dictionary<string, string>();

        public ExpressionBySampleGroup(Transform transform, ITransformContext transformContext) : base(transform, transformContext) { }

        protected override string GetExpression(int zPositionIndex)
        {
            var sample = GetSample(zPositionIndex);
            // The sample's default name is the lookup key. A sample whose name matches no
            // configured group gets "x", which leaves the value unchanged.
            string key = GetSampleDefaultName(sample);
            return _expressionsByGroupName.ContainsKey(key) ? _expressionsByGroupName[key] : "x";
        }

        protected override bool ValidateSettings(out string errorMessage) => ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup>(out errorMessage);

        protected override void ApplyCustomSettings(IMatrix<double>[] inputMatrices)
        {
            var settings = Transform.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup;
            // With no settings or no expression list the map stays empty, so every position uses
            // "x".
            if (settings?.Expression == null) return;

            foreach (var expression in settings.Expression)
            {
                // Entries with an empty value are skipped, so their groups keep an earlier value
                // or fall back to "x".
                if (!string.IsNullOrEmpty(expression.Value))
                {
                    // The group field is read as CSV, so one expression can cover several groups,
                    // and each listed group gets the same expression.
                    string[] groups = CsvFormatter.ReadCsvToStrings(expression.SampleGroup);
                    for (int i = 0; i < groups.Length; i++)
                    {
                        string group = groups[i];
                        _expressionsByGroupName[group] = expression.Value;
                    }
                }
            }
        }
    }
    #endregion

    #region Expression by Sample Type
    public sealed class ExpressionBySampleType : ExpressionBasedTransformBase
    {
        /// <summary>
        /// Maps a sample type id to its expression. Key 0 also serves as the default for types that
        /// have no entry of their own.
        /// </summary>
        private readonly Dictionary<int, string> _expressionsByTypeId = new Dictionary<int, string>();

        public ExpressionBySampleType(Transform transform, ITransformContext transformContext) : base(transform, transformContext) { }

        protected override string GetExpression(int zPositionIndex)
        {
            var sample = GetSample(zPositionIndex);
            // An unknown type falls back to key 0. If key 0 was never configured either, the
            // identity expression "x" is used.
            int typeId = _expressionsByTypeId.ContainsKey(sample.TypeId) ? sample.TypeId : 0;
            return _expressionsByTypeId.TryGetValue(typeId, out string typeExpression) ? typeExpression : "x";
        }

        protected override bool ValidateSettings(out string errorMessage) => ValidateSettingsOfType<TransformSettingsExpressionBySampleType>(out errorMessage);

        protected override void ApplyCustomSettings(IMatrix<double>[] inputMatrices)
        {
            var settings = Transform.Settings?.Item as TransformSettingsExpressionBySampleType;
            if (settings?.Expression == null) return;

            foreach (var expression in settings.Expression)
            {
                // Unlike the group variant, empty values are stored as well, and a repeated type
                // overwrites the earlier entry.
                _expressionsByTypeId[expression.Type] = expression.Value;
            }
        }
    }
    #endregion

    #region Matrix Expression
    public sealed class MatrixExpression : ExpressionBasedTransformBase
    {
        /// <summary>
        /// Set in ValidateSettings and read by GetExpression and EnumerateTransformSettings. Those
        /// calls rely on validation having passed first.
        /// </summary>
        private TransformSettingsMatrixExpression _transformSettings;

        public MatrixExpression(Transform transform, ITransformContext transformContext) : base(transform, transformContext) { }

        private TransformSettingsMatrixExpression TransformSettings
        {
            get => _transformSettings;
            set => _transformSettings = value;
        }

        protected override string GetExpression(int zPositionIndex) => TransformSettings.Expression;

        protected override bool ValidateSettings(out string errorMessage)
        {
            if (!ValidateSettingsOfType<TransformSettingsMatrixExpression>(out errorMessage))
            {
                return false;
            }

            TransformSettings = Transform.Settings.Item.As<TransformSettingsMatrixExpression>();

            // A missing settings object and an empty expression both fail validation here. Either
            // way the message is logged as an error.
            if (string.IsNullOrEmpty(TransformSettings?.Expression))
            {
                errorMessage = "The matrix expression is not specified.";
                TransformLogger.Write(errorMessage, CalculationLogLevel.Error);
                return false;
            }

            return true;
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            yield return $"Matrix Expression: {FormatSettingStringValue(TransformSettings.Expression)}";
        }

        /// <summary>
        /// When the settings do not specify excluded results, the default is Hidden.
        /// </summary>
        protected override TransformSettingsExcludedResults GetExcludedResults() =>
            Transform.Settings.ExcludedResultsSpecified
                ? Transform.Settings.ExcludedResults
                : TransformSettingsExcludedResults.Hidden;
    }
    #endregion

    #region Factor
    public sealed class Factor : FactorTransformBase
    {
        /// <summary>
        /// Stays null until ApplyCustomSettings evaluates the expression successfully. While it is
        /// null, CalculatePoint returns a flagged point for every position.
        /// </summary>
        private double? _factor;

        private TransformSettingsFactor _transformSettings;

        public Factor(Transform transform, ITransformContext transformContext) : base(transform, transformContext) { }

        private TransformSettingsFactor TransformSettings
        {
            get => _transformSettings;
            set => _transformSettings = value;
        }

        /// <summary>
        /// Overrides the factor base's calculation and also flags the output when the input
        /// variable itself is flagged. For example, input 2.5 with factor 4 gives 10.
        /// </summary>
        protected override PointBase CalculatePoint(PointBase point, IPosition position, int zPositionIndex)
        {
            var variable = GetVariable(point, position);

            if (_factor == null || variable.IsFlagged)
                return Point1D<double>.Flagged;

            var pointValue = variable.Value * _factor.Value;

            CurrentLog.Write($"Input value = {variable.Value}, multiplied by '{_factor.Value}' = {pointValue}", CalculationLogLevel.Detailed);

            return new Point1D<double>(pointValue);
        }

        /// <summary>
        /// Returns the same factor for every z position.
        /// </summary>
        protected override double? GetFactor(int zPositionIndex) => _factor;

        protected override bool ValidateSettings(out string errorMessage)
        {
            if (!ValidateSettingsOfType<TransformSettingsFactor>(out errorMessage))
            {
                return false;
            }

            // Stored here for ApplyCustomSettings, which runs later and reads Value from it.
            TransformSettings = Transform.Settings?.Item.As<TransformSettingsFactor>();

            return true;
        }

        protected override void ApplyCustomSettings(IMatrix<double>[] inputMatrices)
        {
            // Value is expression text, evaluated once per run in the current culture. A non-empty
            // error text means evaluation failed.
            string errorText = GetEvaluator().TryEvaluateInCurrentCulture(TransformSettings.Value, out double result);
            if (string.IsNullOrEmpty(errorText))
            {
                TransformLogger.Write($"Factor expression '{TransformSettings.Value}' successfully evaluated as '{result}'");
                _factor = result;
            }
            else
            {
                // _factor stays null in this branch, which is why every output point becomes
                // flagged.
                TransformLogger.Write($"Expression {TransformSettings.Value} could not be evaluated: {errorText}. Output matrix values are flagged.", CalculationLogLevel.Error);
            }
        }

        /// <summary>
        /// Excluded results default to Hidden unless the settings specify them.
        /// </summary>
        protected override TransformSettingsExcludedResults GetExcludedResults() =>
            Transform.Settings.ExcludedResultsSpecified
                ? Transform.Settings.ExcludedResults
                : TransformSettingsExcludedResults.Hidden;
    }
    #endregion
}
