/*
 * Builds and fits a transform curve fit for one curve setting. It picks average or replicate
 * standard points and builds weights from the settings, then asks the curve fit factory for a fit
 * and its constraints. It runs the fit with the configured log transforms and logs the outcome.
 * Errors raised while creating and fitting the curve are logged and rethrown as
 * InvalidTransformConfigurationException. Create stores the curve and indexes in properties that
 * the private helpers read and clears them afterwards, so an instance handles one Create call at a
 * time.
 */
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using System;
using System.Collections.Generic;
using System.Linq;
using CurveFitDataPoint = NormeRex.CurveFits.Data.CurveFitData.CurveFitDataPoint;

namespace NormeRex.Analysis.Core.Helpers
{
	internal class CurveFitFromLibraryFactory
	{
		private IAnalysisContext Context { get; }

		private ITransformCurveFitFactory CurveFitFactory { get; }

		private ICalculationLoggerBase Logger { get; }

		private Curve Curve { get; set; }

		private int ZContainerIndex { get; set; }

		private int ZTransformIndex { get; set; }

		/// <summary>
		/// A missing transform type defaults to CrkStandardCurve, which also selects the display
		/// name used in error messages.
		/// </summary>
		private ClassName ClassName => Curve.TransformSettings.TransformType ?? ClassName.CrkStandardCurve;

		private string DisplayClassName => TransformsInformation.DictionaryInfo[ClassName].DisplayName;

		public CurveFitFromLibraryFactory(
			IAnalysisContext analysisContext,
			ITransformCurveFitFactory curveFitFactory,
			ICalculationLoggerBase logger)
		{
			Context = analysisContext ?? throw new ArgumentNullException(nameof(analysisContext));
			CurveFitFactory = curveFitFactory ?? throw new ArgumentNullException(nameof(curveFitFactory));
			Logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public ITransformCurveFit Create(Curve curveSetting, int zContainerIndex, int zTransformIndex)
		{
			Curve = curveSetting;
			ZContainerIndex = zContainerIndex;
			ZTransformIndex = zTransformIndex;

			// The finally block resets the per-call state even when fitting throws, and it leaves
			// both indexes at -1.
			try
			{
				var transformCurveFit = CreateCurveFit();
				CalculateCurveFit(transformCurveFit);

				return transformCurveFit;
			}
			finally
			{
				Curve = null;
				ZContainerIndex = -1;
				ZTransformIndex = -1;
			}
		}

		private ITransformCurveFit CreateCurveFit()
		{
			var curveFitData = new CurveFitData(GenerateCurvePoints());
			var curveFit = CurveFitFactory.Create(
				curveFitData,
				Curve.TransformSettings.FactoryFitMethod,
				GetWeight(),
				Curve.TransformSettings.EquationInverse
			);

			// Constraints are applied to the fit object before CalculateCurveFit calls Fit on it.
			CurveFitFactory.ApplyConstraints(
				curveFit,
				ZContainerIndex,
				ZTransformIndex,
				ClassName,
				Curve.TransformSettings.FitConstraints,
				Logger
			);

			return curveFit;
		}

		private void CalculateCurveFit(ITransformCurveFit transformCurveFit)
		{
			var fittingLogger = Logger.Write($"{Curve.TransformSettings.FactoryFitMethod} fitting", CalculationLogLevel.Detailed);
			// Axis transforms that are not specified fall back to linear.
			var xLogType = Curve.TransformSettings.XTransformSpecified
				? CurveFitHelper.GetLogType(Curve.TransformSettings.XTransform)
				: LogTransform.LogType.Linear;

			var yLogType = Curve.TransformSettings.YTransformSpecified
				? CurveFitHelper.GetLogType(Curve.TransformSettings.YTransform)
				: LogTransform.LogType.Linear;

			try
			{
				transformCurveFit.Fit(xLogType, yLogType);
				// A fit that runs but reports failure is turned into the configuration exception
				// carrying the fit's own error message.
				if (transformCurveFit.FittedResult.IsSuccess)
				{
					fittingLogger.Write($"{Curve.TransformSettings.FactoryFitMethod} fitted successfully", CalculationLogLevel.Detailed);
					fittingLogger.LogFitData(transformCurveFit.FittedResult);
				}
				else
				{
					LogAndThrowInvalidConfigException(fittingLogger, transformCurveFit.FittedResult.ErrorMessage);
				}
			}
			catch (Exception exception) when (!(exception is InvalidTransformConfigurationException))
			{
				// The exact too-few-points message is matched to give a clearer standard-points
				// error; any other message gets the generic prefix.
				var errorMessage = exception.Message ==
								   "The number of data points must be greater than or equal to the number of curve parameters."
					? $"There are not enough standard data points to fit the {Curve.TransformSettings.FactoryFitMethod} curve to.{Environment.NewLine}{exception.Message}"
					: $"Unable to create curve fit with the current configuration.{Environment.NewLine}{exception.Message}";

				LogAndThrowInvalidConfigException(fittingLogger, errorMessage);
			}
		}

		private void LogAndThrowInvalidConfigException(ICalculationLoggerBase logger, string message)
		{
			logger.Write(message, CalculationLogLevel.Error);
			// The transform index is reported one-based, so index 0 appears as 1.
			throw new InvalidTransformConfigurationException(message, DisplayClassName, ZTransformIndex + 1);
		}

		private IEnumerable<CurveFitDataPoint> GenerateCurvePoints()
		{
			// Unless replicates are requested, averages are used, and replicates are used when no
			// averages exist. An average list that is empty after filtering is kept and then fails
			// the check below.
			var points = Curve.TransformSettings.FitToStandard != CurveTransformSettingsFitToStandard.Replicates
				? Curve.GetAverage() ?? Curve.GetReplicates()
				: Curve.GetReplicates();

			// An empty point list throws here, before CurveFitData is built.
			if (!points.Any())
			{
				LogAndThrowInvalidConfigException(Logger,
					$"There are not enough standard data points to fit the {Curve.TransformSettings.FactoryFitMethod} curve to.");
			}

			return points;
		}

		private Weights GetWeight()
		{
			if (string.IsNullOrEmpty(Curve.TransformSettings.FactoryWeightMethod))
			{
				// No weight method means default weights.
				return new Weights();
			}

			if (!Curve.TransformSettings.WeightInfinityResolutionSpecified)
			{
				// Without an explicit infinity resolution, infinite weights resolve to Zero with a
				// factor of 1.0.
				return new Weights(Curve.TransformSettings.FactoryWeightMethod, InfinityWeightResolution.Zero, 1.0);
			}

			var weightInfinityResolution = Curve.TransformSettings.WeightInfinityResolution == CurveTransformSettingsWeightInfinityResolution.Zero
				? InfinityWeightResolution.Zero
				: InfinityWeightResolution.FiniteMax;

			// FiniteMax uses the configured factor only when that factor is specified. Every other
			// case, including FiniteMax without a factor, resolves to Zero with a factor of 1.0.
			return weightInfinityResolution == InfinityWeightResolution.FiniteMax && Curve.TransformSettings.WeightInfinityReplacementFiniteMaxFactorSpecified
				? new Weights(Curve.TransformSettings.FactoryWeightMethod, weightInfinityResolution, Curve.TransformSettings.WeightInfinityReplacementFiniteMaxFactor)
				: new Weights(Curve.TransformSettings.FactoryWeightMethod, InfinityWeightResolution.Zero, 1.0);
		}
	}
}
