using System;
using NormeRex.CurveFits.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;

namespace Charting
{
    partial class CurveTransformFitter
    {
        /// <summary>
        /// Fits the created curve to its points on the log scales the library curve names (none where it names
        /// none); a failed fit stops the transform with the fit's message.
        /// </summary>
        private void AddCurveFitPointsToTransformCurveFit(ITransformCurveFit transformCurveFit)
        {
            var fittingLogger = this.Logger.Write($"{this.Curve.TransformSettings.FactoryFitMethod} fitting", CalculationLogLevel.Detailed);
            var xLogType = this.Curve.TransformSettings.XTransformSpecified
                ? CurveFitHelper.GetLogType(this.Curve.TransformSettings.XTransform)
                : LogTransform.LogType.None;
            var yLogType = this.Curve.TransformSettings.YTransformSpecified
                ? CurveFitHelper.GetLogType(this.Curve.TransformSettings.YTransform)
                : LogTransform.LogType.None;

            try
            {
                transformCurveFit.Fit(xLogType, yLogType);
            }
            catch (Exception exception) when (!(exception is InvalidTransformConfigurationException))
            {
                this.WriteLoggerAndThrowInvalidConfigException(fittingLogger,
                    $"Unable to create curve fit with the current configuration.{Environment.NewLine}{exception.Message}");
            }

            if (!transformCurveFit.FittedResult.IsSuccess)
            {
                this.WriteLoggerAndThrowInvalidConfigException(fittingLogger, transformCurveFit.FittedResult.ErrorMessage);
            }

            fittingLogger.Write($"{this.Curve.TransformSettings.FactoryFitMethod} fitted successfully", CalculationLogLevel.Detailed);
        }
    }
}
