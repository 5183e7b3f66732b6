/*
 * Builds, runs and logs the curve fit for a transform whose fit and chart settings come from the
 * same settings object. InitializeTransformCurveFit logs the calibration points and creates the
 * fit through the context's factory; a factory failure is logged and rethrown as a configuration
 * exception. PerformFitCalculation then fits with log types taken from the X and Y transform
 * settings. On success it logs the parameters and warns about infinite weights; on failure it logs
 * an error and raises a notification, using a dedicated message when too few points are the cause.
 * Per-transform session data is looked up by ZTransformIndex and cast to T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.TransformDataCaching;
using NormeRex.CurveFits;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace NormeRex.Analysis.Transforms
{
	public abstract class CurveFitTransformBase<T> : TransformBase where T: ITransformSessionData
	{
		/// <summary>
		/// Fit error messages beginning with any of these prefixes are treated as point-deficit
		/// errors, along with the calibrator-count test in IsPointDeficitError.
		/// </summary>
		private static readonly string[] PointDeficitAllowedMessages = new[] { "The number of data points", "The curve data must contain at least", "There is insufficient data" };

		private readonly ChartAxisType _xAxisType;
		private readonly ChartAxisType _yAxisType;
		private readonly Lazy<TransformFitVariableBuilder> _fitVariableBuilder;
		private readonly IFitSettings _fitSettings;
		private readonly IChartSettings _chartSettings;

		protected CurveFitTransformBase(Transform transform, ITransformContext transformContext)
			: base(transform, transformContext)
		{
			// Both casts use the same Settings.Item, so that object must implement IFitSettings
			// and IChartSettings or construction throws InvalidCastException.
			_fitSettings = GetSettings<IFitSettings>(transform);
			_chartSettings = GetSettings<IChartSettings>(transform);
			// When no axis type is specified, both axes default to Linear (the model's axis types are Linear and Logarithmic).
			_xAxisType = ChartSettings.XAxisTypeSpecified ? ChartSettings.XAxisType : ChartAxisType.Linear;
			_yAxisType = ChartSettings.YAxisTypeSpecified ? ChartSettings.YAxisType : ChartAxisType.Linear;
			// Deferred until FitTovBuilder is first read, so GetTransformVariableBuilder is not
			// called during construction.
			_fitVariableBuilder = new Lazy<TransformFitVariableBuilder>(() => new TransformFitVariableBuilder(GetTransformVariableBuilder()));
		}

		protected ChartAxisType XAxisType
		{
			get { return _xAxisType; }
		}

		private ChartAxisType YAxisType
		{
			get { return _yAxisType; }
		}

		protected TransformFitVariableBuilder FitTovBuilder
		{
			get { return _fitVariableBuilder.Value; }
		}

		protected IFitSettings FitSettings
		{
			get { return _fitSettings; }
		}

		protected IChartSettings ChartSettings
		{
			get { return _chartSettings; }
		}

		protected bool IsCacheExist
		{
			get { return AnalysisSessionData.ContainsTransformCache(ZTransformIndex); }
		}

		protected T Cache
		{
			// Check IsCacheExist first; the stored entry is cast to T, which throws if it holds a
			// different session data type.
			get { return (T) AnalysisSessionData[ZTransformIndex]; }
		}

		protected ITransformCurveFit InitializeTransformCurveFit(CurveFitData curveFitData, ICalculationLoggerBase logger)
		{
			var fitParameters = CreateTransformCurveFitParameters(logger, curveFitData);
			try
			{
				// If the factory throws, the error text is passed through GetFittingErrorMessage,
				// logged as an error and rethrown with the resulting help topic.
				return TransformContext.TransformCurveFitFactory.Create(fitParameters, logger);
			}
			catch (Exception ex)
			{
				string helpTopicId;
				var message = GetFittingErrorMessage(fitParameters.InputFitData, ex.Message, out helpTopicId);
				var logEntry = TransformLogger.Write(message, CalculationLogLevel.Error);
				throw InvalidTransformConfigurationException(message, helpTopicId);
			}
		}

		/// <summary>
		/// Only point-deficit errors get the extra wording; for example, fitName "Plate 1" yields
		/// "...not enough unique data points defined in Plate 1 for &lt;method&gt;. &lt;original
		/// error&gt;". All other errors go through the overridable GetFittingErrorMessage.
		/// </summary>
		private string GetPointDeficitMessage(ITransformCurveFit transformFit, string errorMessage, string fitName, out string topicId)
		{
			topicId = null;
			if (!IsPointDeficitError(transformFit.CurveFit, errorMessage))
				return GetFittingErrorMessage(transformFit.InputData, errorMessage, out topicId);

			var fitMethod = FitHelper.GetFitMethodStringForDisplaying(FitSettings.FitMethod);
			var suffix = string.IsNullOrEmpty(fitName) ? "" : " in " + fitName;
			return "For transform " + GetTransformName() + ", there are not enough unique data points defined" + suffix + " for " + fitMethod + ". " + errorMessage;
		}

		/// <summary>
		/// Override hook; the default returns the error text unchanged with no help topic.
		/// </summary>
		protected virtual string GetFittingErrorMessage(CurveFitData data, string errorMessage, out string topicId)
		{
			topicId = null;
			return errorMessage;
		}

		/// <summary>
		/// Returns null when the key is absent; the transform's session entry itself must already
		/// exist.
		/// </summary>
		protected IReadOnlyList<ITransformData> GetCachedTransformCurveFit(string cacheKey)
		{
			var sessionData = AnalysisSessionData[ZTransformIndex];
			return sessionData.ContainsKey(cacheKey) ? sessionData[cacheKey] : null;
		}

		private TransformCurveFitParameters CreateTransformCurveFitParameters(ICalculationLoggerBase logger, CurveFitData curveFitData)
		{
			LogDataStructure(logger, curveFitData);
			return new TransformCurveFitParameters(curveFitData, FitSettings, ZTransformIndex, ZContainerIndex);
		}

		/// <summary>
		/// A failed fit does not throw: the result is returned with IsSuccess false after the error
		/// is logged and a notification is shown, so callers must check it.
		/// </summary>
		protected TransformCurveFitResult PerformFitCalculation(ITransformCurveFit fit, ICalculationLoggerBase logger, string fitName = null)
		{
			var suffix = string.IsNullOrEmpty(fitName) ? "" : " for " + fitName;
			var logEntry = logger.Write(fit.FitInfo.FitMethodDisplayName + " fitting" + suffix, CalculationLogLevel.Summary);

			var fitResult = TransformFit(fit);

			if (fitResult.IsSuccess)
			{
				PerformSuccessfulFitLogging(fit, logEntry);
			}
			else
			{
				string helpTopicId;
				var message = GetPointDeficitMessage(fit, fitResult.ErrorMessage, fitName, out helpTopicId);
				var unsuccessfulFitLogEntry = logEntry.Write(message, CalculationLogLevel.Error);
				ShowSaam(MtaKnownNotifications.CurveNotFitted, message, SaamMessageType.Error, topicId: helpTopicId);
			}
			return fitResult;
		}

		/// <summary>
		/// For example, MinPointsToFit 4 with NumCalibrators 3 is a deficit whatever the message
		/// says; otherwise the message prefix decides.
		/// </summary>
		protected bool IsPointDeficitError(CurveFitBase fit, string errorMessage)
		{
			return fit.MinPointsToFit > fit.NumCalibrators || 
				PointDeficitAllowedMessages.Any(errorMessage.StartsWith);
		}

		private TransformCurveFitResult TransformFit(ITransformCurveFit fit)
		{
			var inputXType = CurveFitHelper.GetLogType(FitSettings.XTransform);
			var inputYType = CurveFitHelper.GetLogType(FitSettings.YTransform);
			// Fit stores its outcome on the fit object, so the result is read from FittedResult
			// afterwards.
			fit.Fit(inputXType, inputYType);
			return fit.FittedResult;
		}

		private void PerformSuccessfulFitLogging(ITransformCurveFit fit, ICalculationLoggerBase logger)
		{
			var successLogEntry = logger.Write(fit.FitInfo.FitMethodDisplayName + " fitted successfully", CalculationLogLevel.Summary);
			// Weights are only checked when a weight method is set; an infinite weight produces a
			// warning but the fit still counts as successful.
			if (!fit.Weights.IsNone)
			{
				var weights = fit.Weights.GetWeights(fit.FittedResult.DataTransformed);
				if (weights.Any(double.IsInfinity))
				{
					var title = MtaKnownNotifications.StandardCurveFitWeightMethodinfinite;
					var message = "Transform is configured with weight method " +
						WeightsParser.GetWeightsMethodFriendlyName(fit.FitInfo.WeightMethod) +
						". This results a calibrator with infinite weight which may unexpectedly skew the fit.";
					ShowSaam(title, message, SaamMessageType.Warning, topicId: null);

				}
			}
			CurveFitHelper.WriteWeightInfinityResolutionToLog(logger, fit);
			// Linear regression logs its "m" and "c" parameters as slope and intercept; every
			// other method logs through LogFitData.
			if (fit.FitInfo.UsedFitMethod == FitMethod.LinearRegression)
			{
				var slope = fit.FittedResult.FitParameters.ByParameter("m").Value;
				var intercept = fit.FittedResult.FitParameters.ByParameter("c").Value;
				var logEntry = logger.Write(
					String.Format("Linear regression results: slope={0}, intercept={1}", slope, intercept),
					CalculationLogLevel.Summary);
			}
			else
				CurveFitHelper.LogFitData(logger, fit.FittedResult);
		}

		protected void ValidateEvaluations(IReadOnlyList<IEvaluation> evaluations)
		{
			// An empty or null string from Validate means every evaluation is valid; the exception
			// reports the transform position as one-based.
			string errorMessages = evaluations.Validate();
			if (string.IsNullOrEmpty(errorMessages))
				return;

			var transformName = TransformsInformation.DictionaryInfo[Transform.ClassName].DisplayName;
			throw new InvalidTransformConfigurationException(errorMessages, transformName, ZTransformIndex + 1);
		}

		private void LogDataStructure(ICalculationLoggerBase logger, CurveFitData curveFitData)
		{
			const string separator = ",";
			var dataPoints = string.Join(separator, curveFitData.Select(p => $"({p.X}, {p.Y})"));
			// An empty data set is logged as "None" instead of an empty list.
			dataPoints = string.IsNullOrEmpty(dataPoints) ? "None" : dataPoints;
			var dataLog = logger.Write("Prepared calibration data: " + dataPoints, CalculationLogLevel.Summary);
		}

		private InvalidTransformConfigurationException InvalidTransformConfigurationException(string message, string helpTopicId)
		{
			var transformName = TransformsInformation.DictionaryInfo[Transform.ClassName].DisplayName;
			return new InvalidTransformConfigurationException(message, transformName, UTransformIndex)
			{
				HelpTopicId = helpTopicId,
			};
		}

		/// <summary>
		/// This method's own T shadows the class's T; it casts the settings item to whatever type
		/// the caller asks for.
		/// </summary>
		private T GetSettings<T>(Transform transform)
		{
			return (T)transform.Settings.Item;
		}

		/// <summary>
		/// Produces display lines for the fit method, the expression (only for Custom fits) and the
		/// weight method, which falls back to "None" when no friendly name exists.
		/// </summary>
		protected override IEnumerable<string> EnumerateTransformSettings()
		{
			yield return "Fit Method: " + FitHelper.GetFitMethodStringForDisplaying(FitSettings.FitMethod);
			if (FitSettings.FitMethod == FitMethod.Custom)
				yield return "Fit Expression: " + FormatSettingStringValue(FitSettings.Method?.Expression);
			var weightMethod = WeightsParser.GetWeightsMethodFriendlyName(FitSettings.WeightMethod);
			string weightMethodString = !string.IsNullOrEmpty(weightMethod) ? "Weight method: " + weightMethod : "Weight method: None";
			yield return weightMethodString;
		}
	}
}
