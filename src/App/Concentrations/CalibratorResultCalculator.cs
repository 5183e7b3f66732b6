/*
 * Evaluates each calibrator's X and Y expressions through the contextual evaluator. Values bound
 * for a logarithmic axis transform are checked to be above zero, and one line per point is logged
 * under a shared "Calibrator points evaluation" entry. GetCalibratorResults drives the loop, and
 * CalculateAxis builds a per-axis result holding the raw expression, the value and any error text.
 * The message helpers format those results to at most six significant figures in the current
 * culture.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.TransformDataCaching;

namespace App.Concentrations
{
	internal class  CalibratorResultCalculator
	{
        /// <summary>
        /// Caps the digits shown when a value is formatted for the log or used as error text.
        /// </summary>
        private const int MaximumSignificantFigures = 6;

        private readonly ICalculationLoggerBase _baseLogger;
        private readonly IContextualEvaluator _contextualEvaluator;

        public CalibratorResultCalculator(ICalculationLoggerBase logger, IContextualEvaluator contextualEvaluator)
		{
			this._baseLogger = logger ?? throw new ArgumentNullException(nameof(logger));
			this._contextualEvaluator = contextualEvaluator ?? throw new ArgumentNullException(nameof(contextualEvaluator));
		}
        private ICalculationLoggerBase Logger { get { return _baseLogger; } }
        private IContextualEvaluator ContextualEvaluator { get { return _contextualEvaluator; } }

        /// <summary>
        /// Being an iterator, nothing runs, not even the read of curveFitSettings.Calibrators,
        /// until the sequence is enumerated; each point is evaluated and logged only as it is
        /// yielded, so a caller that stops early logs fewer points.
        /// </summary>
        public IEnumerable<CalibratorCalculationResult> GetCalibratorResults(GeneralCurveFitSettings curveFitSettings)
        {
            var calibratorsLogger = this.Logger.Write("Calibrator points evaluation");
            var calibrators = curveFitSettings.Calibrators;
            for (var i = 0; i < calibrators.Length; i++)
            {
                var calibrator = calibrators[i];
                var x = CalculateAxis(calibrator.X, curveFitSettings.XTransform);
                var y = CalculateAxis(calibrator.Y, curveFitSettings.YTransform);
                var pointLogger = calibratorsLogger.Write(GetCalibratorMessage(calibratorsLogger, x, y));
                yield return new CalibratorCalculationResult(x, y);
            }
        }

        /// <summary>
        /// An evaluator error is kept as is; otherwise, for Log10, LogN or Log2 transforms, a value
        /// of zero or below gets a non-empty message holding the formatted value, for example -2.5
        /// gives "-2.5", because such a value has no logarithm.
        /// </summary>
        private CalibratorAxisCalculationResult CalculateAxis(string expression, CurveFitLogType logType)
        {
            var errorMessage = ContextualEvaluator.TryEvaluateInCurrentCulture(expression, out var result);
           
            if (string.IsNullOrEmpty(errorMessage))
            {
                if (CanTransformValue(logType) && result <= 0)
                    errorMessage = result.SignificantFigures(MaximumSignificantFigures, System.Globalization.CultureInfo.CurrentCulture);
            }
            return new CalibratorAxisCalculationResult(errorMessage, expression, result);
        }

        private string GetCalibratorMessage(ICalculationLoggerBase logger, CalibratorAxisCalculationResult resultX, CalibratorAxisCalculationResult resultY)
        {
            return GetAxisMessage(logger, resultX, "X") + ", " + GetAxisMessage(logger, resultY, "Y");
        }
        private string GetAxisMessage(ICalculationLoggerBase logger, CalibratorAxisCalculationResult result, string name)
        {
            // A failed axis shows its error text in place of the value.
            var evaluatedValue = result.IsSuccess ? result.EvaluatedValue.SignificantFigures(MaximumSignificantFigures, System.Globalization.CultureInfo.CurrentCulture) : result.ErrorMessage;
            return name + " expression '" + result.RawValue + "' evaluated value '" + evaluatedValue + "'";
        }

        private static bool CanTransformValue(CurveFitLogType value) => value == CurveFitLogType.Log10 || value == CurveFitLogType.LogN || value == CurveFitLogType.Log2;
    }
}
