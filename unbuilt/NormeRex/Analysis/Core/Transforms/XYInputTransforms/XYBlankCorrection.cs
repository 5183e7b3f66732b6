/*
 * Subtracts a blank value from each used, unflagged point of each XY position and writes the
 * difference into the output matrix. Blank values come from a BlankCorrectionCalculator built
 * lazily from settings that ApplyCustomSettings creates from the first input matrix, the
 * configured blank type and the blank group. The calculator is handed this object and a callback
 * that computes a position's data points under a caller-supplied logger. A position whose blank
 * calculation fails is flagged in the output. Validation requires a blank group and a blank type
 * that is used on the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.LayoutRendering;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{

    internal sealed class XYBlankCorrection : XYInputRangedPerPositionBase<TransformSettingsXYBlankCorrection>
    {
        /// <summary>
        /// Created on the first access to BlankCorrectionCalculator, which captures whatever
        /// CorrectionSettings holds at that moment. ApplyCustomSettings must therefore run before
        /// the first position is calculated, or the calculator is built with null settings.
        /// </summary>
        private readonly Lazy<BlankCorrectionCalculator<IMatrix<double>>> _blankCorrectionCalculator;

        private BlankCorrectionSettings<IMatrix<double>> CorrectionSettings { get; set; }

        private BlankCorrectionCalculator<IMatrix<double>> BlankCorrectionCalculator => _blankCorrectionCalculator.Value;

        public XYBlankCorrection(Data.Xml.Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
            _blankCorrectionCalculator = new Lazy<BlankCorrectionCalculator<IMatrix<double>>>(CreateCalculator);
        }

        private BlankCorrectionCalculator<IMatrix<double>> CreateCalculator()
        {
            return new BlankCorrectionCalculator<IMatrix<double>>(
                AnalysisContext,
                GetEvaluator(),
                this,
                CorrectionSettings,
                CalculatePosition);
        }

        protected override void CalculatePosition(IMatrix<double> output, int zPositionIndex, IReadOnlyList<XYDataPoint> dataPointsAll)
        {
            var data = dataPointsAll.Where(point => point.IsUsed && !point.IsFlagged).ToArray();

            var blankResult = CalculateBlankCorrection(zPositionIndex);

            if (!blankResult.IsSuccess)
            {
                CurrentLog.Write("Correction has failed. Output is flagged", CalculationLogLevel.Error);
                output[zPositionIndex].IsFlagged = true;
                return;
            }
            CurrentLog.Write($"Successfully calculated {blankResult.Value.Count} blank correction values", CalculationLogLevel.Verbose);

            foreach (var point in data)
            {
                // Blank values are indexed by the zero-based point slot, so a point with one-based
                // Index 3 reads blankResult.Value[2].
                var blankIndex = point.Index - 1;

                // Points with no matching blank, either beyond the list or null, keep their
                // existing output value.
                if ((blankIndex < blankResult.Value.Count) &&(blankResult.Value[blankIndex] != null))
                {
                    // The subtraction is done in decimal because the blank values are decimal, and
                    // the result is converted back to double.
                    var calcValue = (double)((decimal)point.Y - blankResult.Value[blankIndex].Value);
                    output.UpdatePointInKineticPosition(zPositionIndex, blankIndex, point.X, calcValue);
                }
            }
        }

        private BlankCorrectionResult CalculateBlankCorrection(int zPositionIndex)
        {
            return BlankCorrectionCalculator.CalculateBlank(zPositionIndex, CurrentLog);
        }

        /// <summary>
        /// Callback handed to the calculator: computes one position's points using the given
        /// logger. The finally block restores the previous CurrentLog even if the calculation
        /// throws.
        /// </summary>
        private IReadOnlyList<IDataPoint> CalculatePosition(ICalculationLoggerBase logger, IMatrix<double> matrix, int zPositionIndex)
        {
            var originalLogger = CurrentLog;
            try
            {
                CurrentLog = logger;
                return CalculateDataPointsForPosition(matrix[zPositionIndex], InputMatrix.ZIndex, zPositionIndex, false);
            }
            finally
            {
                CurrentLog = originalLogger;
            }            
        }

        protected override void ApplyCustomSettings(IMatrix<double>[] inputMatrices)
        {
            CorrectionSettings = new BlankCorrectionSettings<IMatrix<double>>(
                inputMatrices[0],
                BlankCorrectionCalculationType.CalculatedAverage,
                (int)TransformSettings.BlankType,
                TransformSettings.BlankGroup);
        }

        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            // The group is checked first. If that check fails, the type check is skipped and
            // errorMessage keeps the group message.
            if (ValidateTransformBlankGroup(out errorMessage) && ValidateTransformBlankType(out errorMessage))
                return true;

            TransformLogger.Write(errorMessage, CalculationLogLevel.Error);
            return false;
        }

        private bool ValidateTransformBlankGroup(out string errorMessage)
        {
            errorMessage = "Blank Group is not specified.";
            return (!string.IsNullOrEmpty(TransformSettings.BlankGroup));
        }

        private bool ValidateTransformBlankType(out string errorMessage)
        {
            errorMessage = "Blank Type is not specified.";
            if (!TransformSettings.BlankTypeSpecified)
                return false;

            // The blank type must be one of the sample types used on the layout.
            if (UsedTypes.Contains((int)TransformSettings.BlankType))
                return true;

            errorMessage = "The configuration refers to the sample " + GetBlankTypeName() + " but there is no such sample defined on the layout.";
            return false;
        }

        private string GetBlankTypeName()
        {
            var sampleName = LayoutDetails.SampleName((int)TransformSettings.BlankType);
            // Falls back to the enum value's text when the layout has no name for the type.
            return string.IsNullOrEmpty(sampleName) ? $"{TransformSettings.BlankType}" : sampleName;
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var settings in base.EnumerateTransformSettings())
                yield return settings;

            yield return $"Blank Type: {GetBlankTypeName()}";
            yield return $"Blank Group: {TransformSettings.BlankGroup}";
        }
    }
    
}
