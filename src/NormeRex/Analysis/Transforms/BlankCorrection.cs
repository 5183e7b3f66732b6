/*
 * Subtracts a blank value from each point the position-by-position base transform passes in.
 * ValidateSettings reads and checks the settings. ApplyCustomSettings turns them into calculator
 * settings built around the first input matrix. The calculator is created lazily on the first
 * CalculatePoint call, so those settings must already be set by then. For each point, the
 * calculator is asked for the blank at that z position, configured for point-by-point averaging,
 * and the first value it returns is subtracted from the point's value.
 */
using NormeRex.Analysis.SampleTable;
using NormeRex.CurveFits;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Transforms
{
    public sealed class BlankCorrection : ForEachPositionTransformBase
    {
        #region Private Fields

        private TransformSettingsBlankCorrection _transformSettings;
        private BlankCorrectionSettings<Matrix1D<double>> _correctionSettings;
        private readonly Lazy<BlankCorrectionCalculator<Matrix1D<double>>> _correctionCalculator;
        #endregion private fields
        #region Construction

        public BlankCorrection(NormeRex.Data.Xml.Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
            // The lambda reads _correctionSettings when Value is first used, not here, where the
            // field is still null; building the calculator before ApplyCustomSettings runs would
            // give it null settings.
            _correctionCalculator = new Lazy<BlankCorrectionCalculator<Matrix1D<double>>>(()=> new BlankCorrectionCalculator<Matrix1D<double>>(
                AnalysisContext,
                GetEvaluator(),
                this,
                _correctionSettings,
                CalculateDataPoints));
        }

        #endregion construction

        #region private properties

        private TransformSettingsBlankCorrection TransformSettings { get => _transformSettings; set => _transformSettings = value; }
        private BlankCorrectionSettings<Matrix1D<double>> CorrectionSettings { get => _correctionSettings; set => _correctionSettings = value; }
        #endregion private Properties

        #region private methods


        private Lazy<BlankCorrectionCalculator<Matrix1D<double>>> CorrectionCalculator => _correctionCalculator;
        private BlankCorrectionCalculator<Matrix1D<double>> curveFitCalculator => CorrectionCalculator.Value;
        private BlankCorrectionResult CalculateCorrection(int dataSetIndex) => curveFitCalculator.CalculateBlank(dataSetIndex, CurrentLog);

        /// <summary>
        /// Feeds the calculator one data point per blank matrix: x is fixed at 0, y is the first
        /// entry at zPosition, and that entry's flag is carried over.
        /// </summary>
        private List<IDataPoint> CalculateDataPoints(ICalculationLoggerBase log, Matrix1D<double> matrix, int zPosition)
        {
            Point1D<double> basePoint = matrix[zPosition][0];
            return new List<IDataPoint> {new XDataPoint(0, basePoint.GetValue<double>(), true, basePoint.IsFlagged) };
        }

        #endregion private methods

        protected override bool FlagCascade => true;

        protected override PointBase CalculatePoint(PointBase point, IPosition position, int zPositionIndex)
        {
            Variable value = GetVariable(point, position);
            // The blank is requested for the z position of the point being corrected.
            BlankCorrectionResult result = CalculateCorrection(zPositionIndex);

            // A failed or empty blank result skips the subtraction and returns a flagged point,
            // logging an error.
            if (!result.IsSuccess || !result.Value.Any())
            {
                ICalculationLoggerBase log = CurrentLog.Write(
                    "Correction has failed. Output is flagged",
                    CalculationLogLevel.Error);
                return Point1D<double>.Flagged;
            }

            // Only the first returned value is used as the blank.
            decimal bValue = result.Value.First().Value;

            // For example, a value of 1.25 with a blank of 0.25 gives 1.00, which is returned as
            // an unflagged point.
            decimal resultValue = (decimal)value.Value - bValue;

            ICalculationLoggerBase loggerBase = CurrentLog.Write(
                $"{value.Value} - {bValue} = {resultValue}",
                CalculationLogLevel.Summary);

            return new Point1D<double>((double)resultValue, false);
        }

        protected override bool ValidateSettings(out string errorMessage)
        {
            TransformSettings = Transform.Settings?.Item as TransformSettingsBlankCorrection;

            // The && chain stops at the first failing check, so errorMessage keeps that check's
            // text, and the later checks read TransformSettings only after the earlier ones pass.
            return this.ValidateSettingsOfType<TransformSettingsBlankCorrection>(out errorMessage) &&
                IsBlankGroupSpecified(out errorMessage) &&
                IsBlankTypeSpecified(out errorMessage);
        }

        private bool IsBlankGroupSpecified(out string errorMessage)
        {
            errorMessage = $"Blank Group is not specified.";
            return !String.IsNullOrEmpty(TransformSettings.BlankGroup);
        }

        private bool IsBlankTypeSpecified(out string errorMessage)
        {
            errorMessage = $"Blank Type is not specified.";
            if (!TransformSettings.BlankTypeSpecified)
                return false;

            // A blank type that is set but absent from UsedTypes fails with a message naming the
            // sample instead.
            if (UsedTypes.Contains(TransformSettings.BlankType))
                return true;

            errorMessage = $"The configuration refers to the sample {GetSampleName()} but there is no such sample defined on the layout.";
            return false;
        }

        private string GetSampleName()
        {
            // If the layout has no name for the blank type, the type's own text is shown.
            string name = LayoutDetails.SampleName(TransformSettings.BlankType);
            if (!String.IsNullOrEmpty(name))
                return name;
            return $"{TransformSettings.BlankType}";
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            yield return $"Blank Type: {GetSampleName()}";
            yield return $"Blank Group: {TransformSettings.BlankGroup}";
        }

        protected override void ApplyCustomSettings(IMatrix<double>[] inputMatrices)
        {
            // Only the first input matrix is used; the as cast yields null if it is not a
            // Matrix1D<double>.
            CorrectionSettings = new BlankCorrectionSettings<Matrix1D<double>>(
                inputMatrices[0] as Matrix1D<double>,
                BlankCorrectionCalculationType.PointByPointAverage,
                TransformSettings.BlankType,
                TransformSettings.BlankGroup);
        }
    }
}
