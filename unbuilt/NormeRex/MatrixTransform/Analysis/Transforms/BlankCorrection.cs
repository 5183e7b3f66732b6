/*
 * Subtracts a blank value from each position's value. The blank value is the average of the first
 * point of every unflagged blank position of the configured sample type and group. The BlankGroup
 * setting chooses how that group is found. A number fixes the group, and its blank value is
 * computed once in ApplyCustomSettings. "x" uses each position's own group. Any other text is an
 * expression evaluated per position with x set to the position's group. ApplyCustomSettings stores
 * the type, group text and matrix in fields, so it must run before Calculator reads them.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Transformations;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
    public class BlankCorrection : ForEachPositionTransformBase
    {
        public BlankCorrection(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails) : base(transform, layoutDetails)  { }

        /// <summary>
        /// Null means no blank value is available; Calculator then returns a flagged point.
        /// </summary>
        private decimal? _blankValue;

        public enum BlankCorrectionGroupType
        {
            Number,
            X,
            Expression
        }

        private BlankCorrectionGroupType _groupType;
        private int _type;
        private string _strGroup;

        /// <summary>
        /// Kept so that Calculator can recompute the blank value from the blank positions for each
        /// position.
        /// </summary>
        private Matrix1D<double> _matrix;

        protected override void ApplyCustomSettings(Matrix1D<double> matrix)
        {
            Logger.WriteCalculationLog("Calculation of Blank value.", AnalysisLoggerLevel.Summary);

            var settings = Transform.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsBlankCorrection;

            if (string.IsNullOrEmpty(settings.BlankGroup) || !settings.BlankTypeSpecified)
            {
                WriteToErrorAndCalculationLog("BlankGroup or BlankType is not specified.");
                throw GetInvalidTransformConfigurationException("BlankGroup or BlankType is not specified.");
            }

            // BlankType must be one of the sample types used on the layout; the message falls back
            // to the type number when the layout has no name for it.
            if (!GetUsedTypes().Contains(settings.BlankType))
            {
                var sampleName = LayoutDetails.SampleName(settings.BlankType);
                sampleName = string.IsNullOrEmpty(sampleName) ? settings.BlankType.ToString() : sampleName;

                WriteToErrorAndCalculationLog($"The configuration refers to the sample {sampleName} but there is no such sample defined on the layout.");
                throw GetInvalidTransformConfigurationException($"The configuration refers to the sample {sampleName} but there is no such sample defined on the layout.");
            }

            _type = settings.BlankType;
            _strGroup = settings.BlankGroup;
            _matrix = matrix;
        
            // For example, "2" gives Number and group 2 is averaged here once, while "x" or an
            // expression defers the work to Calculator.
            _groupType = GetGroupType(settings.BlankGroup);
            if (_groupType == BlankCorrectionGroupType.Number)
            {
                CalculateBlankValueByGroup(GetGroupNumber(settings.BlankGroup));
            }
        }

        protected void CalculateBlankValueByGroup(int group)
        {
            // Reset first so that a value from an earlier group is never kept when this call
            // computes nothing.
            _blankValue = null;

            // Position ids are 1-based; subtracting 1 turns them into 0-based matrix indexes.
            var indexesForBlankPos = Container.GetPositionIdsByTypeAndGroup(new SampleInfo(_type, group)).Select(x => (int)x-1) ;

            var indexesUsed = new List<int>();
            var blankValues = new List<decimal>();
            foreach (var indexOfBlankPosition in indexesForBlankPos)
            {
                // Only the first point of each unflagged position with points is considered, and
                // it too must be unflagged and have a value.
                if (!_matrix[indexOfBlankPosition].IsFlagged && _matrix[indexOfBlankPosition].HasPoints)
                {
                    var blankPos = _matrix[indexOfBlankPosition].First();

                    if (!blankPos.IsFlagged && blankPos.HasValue)
                    {
                        indexesUsed.Add(indexOfBlankPosition);
                        blankValues.Add((decimal)blankPos.Value);
                    }
                }
            }

            // This also throws when the group's positions exist but all of them are flagged or
            // empty.
            if (indexesUsed.Count == 0)
            {
                var sampleName = LayoutDetails.SampleName(_type);
                WriteToErrorAndCalculationLog($"The configuration refers to the sample group {sampleName}{@group} but there is no such group defined on the layout.");
                throw GetInvalidTransformConfigurationException($"The configuration refers to the sample group {sampleName}{@group} but there is no such group defined on the layout.");
            }

            var strIndexesUsed = string.Join(", ", indexesUsed.Select(x => LayoutDetails.GetPositionId((uint)x + 1)));
            Logger.WriteCalculationLog($"Used blank positions: {strIndexesUsed}.", AnalysisLoggerLevel.Summary);

            if (blankValues.Count > 0)
            {
                // For example, blank points 0.10, 0.12 and 0.14 average to 0.12, computed in
                // decimal.
                _blankValue = blankValues.Average();
                Logger.WriteCalculationLog($"Blank value: {_blankValue}.", AnalysisLoggerLevel.Summary);
            }
        }

        protected override Point1D<double> Calculator(int positionIndex, Point1D<double> point)
        {
            var sample = GetSample(positionIndex);
            var positionName = LayoutDetails.GetPositionId((uint)positionIndex + 1);

            // In X mode each position uses the blank group with the same number as its own group,
            // recomputed for every position.
            if (_groupType == BlankCorrectionGroupType.X)
            {
                CalculateBlankValueByGroup(sample.Group);
            }

            if (_groupType == BlankCorrectionGroupType.Expression)
            {
                // For example, the expression "x+1" for a position in group 2 selects blank group
                // 3.
                var group = EvaluateBlankGroupExpression(GetEvaluator(), positionIndex, sample.Group, _strGroup);

                if (group == null)
                {
                    WriteToErrorAndCalculationLog($"The blank sample group for {positionName} position refers to {_strGroup} expression but it could not be evaluated.");
                    throw GetInvalidTransformConfigurationException($"The blank sample group for {positionName} position refers to {_strGroup} expression but it could not be evaluated.");
                }

                CalculateBlankValueByGroup(group.Value);
            }
            
            var sampleName = GetSampleName(sample);

            if (_blankValue == null)
            {
                Logger.WriteCalculationLog($"Position {positionName} is flagged.", AnalysisLoggerLevel.Detailed);
                return Point1D<double>.Flagged;
            }

            // The subtraction is done in decimal: 0.55 - 0.12 gives exactly 0.43 before converting
            // back to double. The cast to decimal throws OverflowException for NaN, infinite or
            // out-of-range input values.
            var value = (decimal)point.Value - _blankValue.Value;

            Logger.WriteCalculationLog($"Position {positionName} {sampleName}: {point.Value} - {_blankValue} = {value}.", AnalysisLoggerLevel.Detailed);
            return new Point1D<double>((double)value);
        }

        /// <summary>
        /// Check if settings are valid for this operation.
        /// It overrides ForEachPositionTransformBase.ValidateSettings().
        /// </summary>
        protected override bool ValidateSettings()
        {
            return ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsBlankCorrection>();
        }

        /// <summary>
        /// Only the exact lowercase "x" selects X mode; "X" fails int.TryParse and is treated as an
        /// expression.
        /// </summary>
        public static BlankCorrectionGroupType GetGroupType(string group)
        {
            if (group == "x")
                return BlankCorrectionGroupType.X;

            int i;
            if (int.TryParse(group, out i))
                return BlankCorrectionGroupType.Number;

            return BlankCorrectionGroupType.Expression;
        }

        /// <summary>
        /// Any text that does not parse as an integer yields group 1.
        /// </summary>
        public static int GetGroupNumber( string group )
        {
            int i;
            if ( int.TryParse( group, out i ) )
                return i;

            return 1;
        }

        /// <summary>
        /// Returns null when evaluation fails or the result is below 1; fractional results are
        /// truncated, so 2.7 gives group 2.
        /// </summary>
        public static int? EvaluateBlankGroupExpression(Evaluator evaluator, int posIndex, int posGroup, string strExpressionGroup)
        {
            evaluator.EvaluationContext.PositionNum = posIndex + 1; // we give 1-based position to evaluator, because errors / warnings / billigs, etc. should contain 1-based

            evaluator.SetVariableValue("x", (double)posGroup);

            double group;
            var error = EvaluatorHelper.EvaluateSafe(evaluator, strExpressionGroup, out group);

            if (!string.IsNullOrEmpty(error) || group < 1)
            {
                return null;
            }

            return (int)group;
        }
    }
}
