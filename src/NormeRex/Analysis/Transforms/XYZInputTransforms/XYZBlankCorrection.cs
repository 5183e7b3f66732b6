/*
 * Subtracts a per-position blank value from the Z coordinate of each used, unflagged point in a
 * three-dimensional input matrix, and writes the results into an empty clone of that matrix.
 * ApplyCustomSettings builds the correction settings from the first input matrix. The calculator
 * is created lazily, so it sees those settings only if they were applied before its first use. For
 * each used position, input flags are copied, the blank is computed, and the position is flagged
 * when the blank fails or is empty. CalculateDataPoints is handed to the calculator as a callback
 * that logs to whichever logger the calculator supplies.
 */
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Transforms.XYZInputTransforms
{
    /// <summary>
    /// This transform applies a blank correction to data on XYZ inputs
    /// </summary>
    public sealed class XYZBlankCorrection : XYZInputBase<TransformSettingsScanBlankCorrection>
    {
        #region Private fields
        /// <summary>
        /// Lazy because CorrectionSettings is still null when the constructor runs: the factory
        /// reads the property only when Value is first read, so ApplyCustomSettings must run before
        /// GetCalculatedMatrix.
        /// </summary>
        private readonly System.Lazy<BlankCorrectionCalculator<Matrix3D<double>>> _blankCorrectionCalculator;
        #endregion

        #region Constructors
        /// <summary>Constructor for the transform</summary>
        /// <param name="transform">The transform settings</param>
        /// <param name="transformContext">The transform context</param>
        public XYZBlankCorrection(
            Transform transform,
            ITransformContext transformContext)
            : base(transform, transformContext)
        {
            // Passing the CalculateDataPoints method group lets the calculator compute a
            // position's points under its own logger.
            _blankCorrectionCalculator = new System.Lazy<BlankCorrectionCalculator<Matrix3D<double>>>(() =>
                new BlankCorrectionCalculator<Matrix3D<double>>(
                    AnalysisContext,
                    GetEvaluator(), 
                    this,
                    CorrectionSettings,
                    CalculateDataPoints));
        }
        #endregion

        #region Private properties
        private BlankCorrectionSettings<Matrix3D<double>> CorrectionSettings { get; set; }

        private BlankCorrectionCalculator<Matrix3D<double>> BlankCorrectionCalculator
        {
            // The first read builds the calculator and fixes whichever CorrectionSettings exist at
            // that moment.
            get { return _blankCorrectionCalculator.Value; }
        }
        #endregion

        #region Protected methods
        /// <returns>The matrix contains the result for each valid position</returns>
        protected override IMatrix<double> GetCalculatedMatrix(Matrix3D<double> inputMatrix)
        {
            // Create a new matrix
            var calculatedMatrix = inputMatrix.CloneMatrixWithEmptyPoints();

            foreach (var currentPosition in GetAllUsedPositions())
            {
                // Reassigned per position so that every log write below, including those from the
                // flag check, goes to this position's log.
                CurrentLog = GetPositionLog(currentPosition);
                var inputTable = inputMatrix[currentPosition];
                var calculatedTable = calculatedMatrix[currentPosition];
                // Skips flagged or empty input positions; a flagged one is already marked flagged
                // in the output, and an empty one keeps the cloned empty table.
                if (!CopyInputFlagsAndCheckEmptyIfNeeded(inputTable, calculatedTable))
                {
                    continue;
                }
 
                // Calculate the blank value for this position
                var currentDataPoint = BlankCorrectionCalculator.CalculateBlank(currentPosition, CurrentLog);
                // A failed or empty blank flags the whole position and leaves its points as
                // cloned, without subtracting anything.
                if (!currentDataPoint.IsSuccess || !currentDataPoint.Value.Any())
                {
                    calculatedTable.IsFlagged = true;
                    continue;
                }

                // Calculate XYZ data points for this position
                var newPoints = CalculateDataPointsForPositions(inputMatrix, currentPosition);
                // With no points the position is flagged through the matrix enumeration, but the
                // loop still ends by logging "Position calculated".
                if (newPoints.Count == 0)
                {
                    CurrentLog.Write("Input position has no used points in range");
                    calculatedMatrix.AsEnumerable().ElementAt(currentPosition).IsFlagged = true;
                }
 
                // Only the first blank value is used, and the subtraction is done in decimal, e.g.
                // Z 1.5 minus blank 0.25 gives 1.25. A Z that is NaN or outside the decimal range
                // makes the cast throw OverflowException. X and Y are taken from the cloned table,
                // not from the computed point.
                foreach (var dataPoint in newPoints)
                {
                    // Index is one-based, so Index 1 maps to table slot 0.
                    int realPositionOfPoint = dataPoint.Index - 1;
                    // Unused or flagged points keep whatever the clone holds at that slot.
                    if (!dataPoint.IsUsed || dataPoint.IsFlagged)
                    {
                        // Leave the point alone
                        continue;
                    }

                    // Get the current point
                    var existingPoint = calculatedTable[realPositionOfPoint];

                    // Subtract the blank value
                    decimal correctedValue = ((decimal)dataPoint.Z) - currentDataPoint.Value.First().Value;

                    // Store the result
                    calculatedTable[realPositionOfPoint] = new Point3D<double>(
                        existingPoint.X,
                        existingPoint.Y,
                        (double)correctedValue,
                        false);
                }

                CurrentLog.Write("Position calculated");
            }

            return calculatedMatrix;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Copy the IsFlagged properties from the input table unless input table has no points
        /// </summary>
        /// <returns>true if the position has data points, otherwise false</returns>
        private bool CopyInputFlagsAndCheckEmptyIfNeeded(IPosition inputTable, IPosition calculatedTable)
        {
            // The flag is propagated to the output before logging; the method returns true only
            // when the input is unflagged and has points.
            var isFlagged = inputTable.IsFlagged;
            if (isFlagged)
                calculatedTable.IsFlagged = true;
            if (isFlagged)
                CurrentLog.Write("Position is flagged based on the input");
            if (!isFlagged && !inputTable.HasPoints)
                CurrentLog.Write("Position is empty based on the input");
            return !isFlagged && inputTable.HasPoints;
        }

        private IReadOnlyList<IDataPoint> CalculateDataPoints(ICalculationLoggerBase logger,
            Matrix3D<double> matrix, int position)
        {
            // CurrentLog is swapped for the caller's logger and restored in finally, so the
            // per-position log comes back even if the calculation throws.
            var previousValue = CurrentLog;
            try
            {
                CurrentLog = logger;
                return CalculateDataPointsForPositions(matrix, position);
            }
            finally
            {
                CurrentLog = previousValue;
            }
        }

        /// <summary>
        /// Apply the settings after validation and initialization, after the input matrixes have been loaded
        /// 
        /// If additional loading is needed this can be done here
        /// </summary>
        protected override void ApplyCustomSettings(IMatrix<double>[] inputMatrices)
        {
            // The as cast yields null when the first input is not a Matrix3D<double>, and the
            // calculation type is always SingleAverage.
            CorrectionSettings = new BlankCorrectionSettings<Matrix3D<double>>(
                inputMatrices[0] as Matrix3D<double>,
                BlankCorrectionCalculationType.SingleAverage,
                TransformSettings.BlankType,
                TransformSettings.BlankGroup);
        }

        /// <summary>
        /// Validate the transform settings
        /// </summary>
        /// <returns>True if the settings are valid</returns>
        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            // A type mismatch returns without logging; the group and blank-type errors are written
            // to TransformLogger at Error level.
            if (!this.ValidateSettingsOfType<TransformSettingsScanBlankCorrection>(out errorMessage))
            {
                return false;
            }
            if (ValidateTargetGroup(out errorMessage))
            {
                if (ValidateBlankType(out errorMessage))
                {
                    return true;
                }
            }
            TransformLogger.Write(errorMessage, CalculationLogLevel.Error);
            return false;
        }
        
        private bool ValidateTargetGroup(out string errorMessage)
        {
            // The message is set before the check, so the out parameter is always assigned.
            errorMessage = "Blank Group is not specified.";
            return !string.IsNullOrEmpty(TransformSettings.BlankGroup);
        }

        private bool ValidateBlankType(out string errorMessage)
        {
            errorMessage = "Blank Type is not specified.";
            if (!TransformSettings.BlankTypeSpecified)
            {
                return false;
            }
            // The blank type must appear among UsedTypes; otherwise the message names the sample
            // via GetBlankTypeName.
            if (UsedTypes.Contains(TransformSettings.BlankType))
            {
                return true;
            }
            errorMessage = $"The configuration refers to the sample {GetBlankTypeName()} but there is no such sample defined on the layout.";
            return false;
        }

        private string GetBlankTypeName()
        {
            // When the layout has no name for the type, the type's own string form is shown
            // instead.
            string blankTypeName = LayoutDetails.SampleName(TransformSettings.BlankType);
            return string.IsNullOrEmpty(blankTypeName) ? $"{TransformSettings.BlankType}" : blankTypeName;
        }

        /// <summary>Enumerate the contents of the transform settings</summary>
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            // Base settings are listed first, followed by the blank group and blank type lines.
            foreach (var s in base.EnumerateTransformSettings())
            {
                yield return s;
            }

            yield return $"Blank Group: {TransformSettings.BlankGroup}";
            yield return $"Blank Type: {GetBlankTypeName()}";
        }
        #endregion
    }
}
