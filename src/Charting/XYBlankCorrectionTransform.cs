/*
 * Blank-corrects XY data one position at a time by subtracting calculated blank values from each
 * usable point. ApplyCustomSettings builds the correction settings from the first input matrix.
 * The calculator is created lazily and reads those settings at that moment, so ApplyCustomSettings
 * must run before the first ApplyReduction. The calculator calls back into CalculateSlopeXYValues
 * to get points, and ApplyReduction writes the corrected values into the result matrix.
 * ValidateSettingsCore checks that the blank group and the blank type are set and that the type
 * exists on the layout.
 */
#region Using directives

using System.Collections.Generic;
using System.Linq;

using NormeRex.Analysis.Transforms;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

#endregion

namespace Charting
{
    internal sealed class XYBlankCorrectionTransform : XYPositionTransformBase2<TransformSettingsXYBlankCorrection>
    {
        /// <summary>
        /// Null until ApplyCustomSettings assigns it, and it is replaced each time that method
        /// runs.
        /// </summary>
        private BlankCorrectionSettings<IMatrix<double>> correctionSettings;
        private readonly System.Lazy<BlankCorrectionCalculator<IMatrix<double>>> calculator;

        public XYBlankCorrectionTransform(Transform transform, ITransformContext context)
            : base (transform, context)
        {
            // The factory runs on the first read of calc, and it reads CorrectionSettings at that
            // moment. If the settings are replaced later, a calculator that was already built
            // keeps the old ones.
            this.calculator = new System.Lazy<BlankCorrectionCalculator<IMatrix<double>>>(
                () => new BlankCorrectionCalculator<IMatrix<double>>(this.AnalysisContext, this.GetEvaluator(), this, this.CorrectionSettings, this.CalculateSlopeXYValues));
        }

        private BlankCorrectionSettings<IMatrix<double>> CorrectionSettings
        {
            get
            {
                return this.correctionSettings;
            }
            set
            {
                this.correctionSettings = value;
            }
        }

        private BlankCorrectionCalculator<IMatrix<double>> calc { get => calculator.Value; }

        protected override void ApplyReduction(IMatrix<double> result, int position, IReadOnlyList<XYDataPoint> used_data_points)
        {
            // Only points that are used and not flagged get corrected. Every other point keeps
            // whatever the result matrix already holds.
            var nonFlaggedPoints = used_data_points.Where(xy => xy.IsUsed && !xy.IsFlagged).ToArray();

            var blankCalculationResult = this.Calculate(position);
            // When the blank calculation fails, the whole position is flagged and no point in it
            // is updated.
            if (!blankCalculationResult.IsSuccess)
            {
                var logWrite = this.CurrentLog.Write("Correction has failed. Output is flagged", CalculationLogLevel.Summary);
                result[position].IsFlagged = true;    // flag the output matrix cell

                return;    // could not blank correct: return
            }

            var blankResultLog = this.CurrentLog.Write(
                $"Successfully calculated {blankCalculationResult.Value.Count} blank correction values",
                CalculationLogLevel.Detailed);

            foreach (var point in nonFlaggedPoints)
            {
                // Point indices are 1-based while blank values are 0-based, so point Index 3 reads
                // blank slot 2.
                var resultPointIndex = point.Index - 1;    // should equal the kinetic index - assuming it is never modified

                // now apply the calculated blank-corrected value to the result matrix if it has been calculated for that well and kinetic position;
                // against a flagged blank point the point keeps its flagged output
                if (resultPointIndex < blankCalculationResult.Value.Count
                    && blankCalculationResult.Value[resultPointIndex] != null
                    && !blankCalculationResult.Value[resultPointIndex].IsFlagged
                    && blankCalculationResult.Value[resultPointIndex].HasValue)
                {
                    // The subtraction is done in decimal to match the blank value's type and then
                    // converted back. For example, Y 1.5 minus blank 0.25 gives 1.25.
                    var value = (double)((decimal)point.Y - blankCalculationResult.Value[resultPointIndex].Value);

                    // Only the Y value changes here; the point's original X is written back at the
                    // same kinetic slot.
                    result.UpdatePointInKineticPosition(
                        position,
                        resultPointIndex,
                        point.X,
                        value,
                        false);
                }
            }
        }

        private BlankCorrectionResult Calculate(int position)
        {
            return this.calc.CalculateBlank(position, this.CurrentLog);
        }

        /// <summary>
        /// This is the callback handed to the calculator. It points CurrentLog at the calculator's
        /// logger so that GetPointsInRange logs there. The finally block puts the previous logger
        /// back even if the call throws.
        /// </summary>
        private IReadOnlyList<IDataPoint> CalculateSlopeXYValues(ICalculationLoggerBase log, IMatrix<double> inputm, int position)
        {
            var previousLog = this.CurrentLog;
            try
            {
                this.CurrentLog = log;
                return this.GetPointsInRange(inputm[position], this.InputMatrix.ZIndex, position, false);
            }
            finally
            {
                this.CurrentLog = previousLog;
            }
        }

        protected override void ApplyCustomSettings(IMatrix<double>[] inputMatrices)
        {
            // Only inputMatrices[0] is used as the source, and the calculation type is always
            // point-by-point average.
            this.CorrectionSettings
                = new BlankCorrectionSettings<IMatrix<double>>(
                    inputMatrices[0],
                    BlankCorrectionCalculationType.PointByPointAverage,
                    this.TransformSettings.BlankType,
                    this.TransformSettings.BlankGroup);
        }

        protected override bool ValidateSettingsCore(out string failureExplanation)
        {
            // The group is checked first. If it is missing, the type is never checked and the
            // group's explanation is the one returned and logged.
            if (IsBlankGroupSpecified(out failureExplanation))
            {
                if (IsBlankTypeSpecified(out failureExplanation))
                {
                    return true;
                }
            }
            var logWrite = this.TransformLogger.Write(
                failureExplanation,
                CalculationLogLevel.Summary);
            return false;
        }

        private bool IsBlankGroupSpecified(out string failureExplanation)
        {
            failureExplanation = "Blank Group is not specified.";
            return !string.IsNullOrEmpty(this.TransformSettings.BlankGroup);
        }

        private bool IsBlankTypeSpecified(out string failureExplanation)
        {
            failureExplanation = "Blank Type is not specified.";

            // The default explanation stays unless the flag is set but the layout lacks the type,
            // in which case it is replaced with a message naming the sample.
            if (!this.TransformSettings.BlankTypeSpecified)
            {
                return false;
            }

            // Check to ensure that sample used as a blank is defined in the layout
            if (this.UsedTypes.Contains(TransformSettings.BlankType))
            {
                return true;
            }

            failureExplanation = $"The configuration refers to the sample {this.GetSampleName()} but there is no such sample defined on the layout.";
            return false;
        }

        private string GetSampleName()
        {
            // Uses the layout's sample name when there is one. Otherwise it falls back to the text
            // form of BlankType itself.
            var sampleName = LayoutDetails.SampleName(TransformSettings.BlankType);
            if (!string.IsNullOrEmpty(sampleName))
            {
                return sampleName;
            }

            return $"{TransformSettings.BlankType}";
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            // The base settings come first, followed by the two lines that belong to this
            // transform.
            foreach (var result in base.EnumerateTransformSettings())
            {
                yield return result;
            }
            yield return $"Blank Type: {this.GetSampleName()}";
            yield return $"Blank Group: {this.TransformSettings.BlankGroup}";
        }
    }
}
