/*
 * Fits one transform curve from a curve's standard points. FitTransformCurve stores the curve and
 * its two z indexes in fields. CreateCurve then reads those fields to gather the data points,
 * build the weights, ask the factory for a fit and apply the fit constraints, after which the new
 * fit gets its points added. The fields are cleared in a finally block, so the helpers only work
 * during a FitTransformCurve call, and one instance should not run overlapping fits. Configuration
 * problems are logged at Error level and then raised as InvalidTransformConfigurationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;

namespace Charting
{
    partial class CurveTransformFitter
    {
        private readonly IAnalysisContext analysisContext;
        private readonly ITransformCurveFitFactory curveFitFactory;
        private readonly ICalculationLoggerBase logger;

        private NormeRex.Data.Xml.Curve curve;
        private int zContainerIndex;
        private int zTransformIndex;

        /// <summary>
        /// All three dependencies are checked for null here, so the rest of the class uses them
        /// without further checks.
        /// </summary>
        public CurveTransformFitter(IAnalysisContext analysisContext, ITransformCurveFitFactory curveFitFactory, ICalculationLoggerBase logger)
        {
            if (analysisContext == null)
            {
                throw new ArgumentNullException("analysisContext");
            }
            this.analysisContext = analysisContext;
            this.curveFitFactory = curveFitFactory ?? throw new ArgumentNullException("curveFitFactory");
            this.logger = logger ?? throw new ArgumentNullException("logger");
        }

        private IAnalysisContext Context
        {
            get { return this.analysisContext; }
        }

        private ITransformCurveFitFactory CurveFitFactory
        {
            get { return this.curveFitFactory; }
        }

        private ICalculationLoggerBase Logger
        {
            get { return this.logger; }
        }

        private Curve Curve
        {
            get { return this.curve; }
            set { this.curve = value; }
        }

        private int ZContainerIndex
        {
            get { return this.zContainerIndex; }
            set { this.zContainerIndex = value; }
        }

        private int ZTransformIndex
        {
            get { return this.zTransformIndex; }
            set { this.zTransformIndex = value; }
        }

        /// <summary>
        /// A transform with no type set is treated as the standard curve fit, and that type also
        /// picks the display name used in error reports.
        /// </summary>
        private ClassName TransformType
        {
            get { return Curve.TransformSettings.TransformType ?? ClassName.StandardCurveFit; }
        }

        private string TransformName
        {
            get { return TransformsInformation.DictionaryInfo[TransformType].DisplayName; }
        }

        /// <summary>
        /// The arguments are kept in fields because the helper methods read them from there. On
        /// return or on an exception they are reset to null and -1, so a finished fit leaves no
        /// curve behind.
        /// </summary>
        public ITransformCurveFit FitTransformCurve(Curve curve, int zContainerIndex, int zTransformIndex)
        {
            this.Curve = curve;
            this.ZContainerIndex = zContainerIndex;
            this.ZTransformIndex = zTransformIndex;
            try
            {
                var tCurveFit = this.CreateCurve();
                this.AddCurveFitPointsToTransformCurveFit(tCurveFit);
                return tCurveFit;
            }
            finally
            {
                this.Curve = null;
                this.ZContainerIndex = -1;
                this.ZTransformIndex = -1;
            }
        }

        private ITransformCurveFit CreateCurve()
        {
            // The data points are read before the weights, so an empty point set throws before any
            // weight settings are looked at.
            var data = new CurveFitData(this.GetCurveFitDataPoints());
            var tCurveFit = this.CurveFitFactory.Create(data, this.Curve.TransformSettings.FactoryFitMethod, this.GetWeights(), this.Curve.TransformSettings.EquationInverse);
            // Constraints are applied to the fit the factory just created, with the z indexes and
            // transform type passed along.
            this.CurveFitFactory.ApplyConstraints(tCurveFit, this.ZContainerIndex, this.ZTransformIndex, this.TransformType, this.Curve.TransformSettings.FitConstraints, this.Logger);
            return tCurveFit;
        }

        private void WriteLoggerAndThrowInvalidConfigException(ICalculationLoggerBase logger, string message)
        {
            var calculationLogger = logger.Write(message, CalculationLogLevel.Error);
            // The transform index is reported one-based, so a ZTransformIndex of 0 appears as
            // transform 1.
            throw new InvalidTransformConfigurationException(message, this.TransformName, this.ZTransformIndex + 1);
        }

        private IEnumerable<CurveFitData.CurveFitDataPoint> GetCurveFitDataPoints()
        {
            // Unless the replicates are asked for, averaged points are preferred; a null result falls
            // back to the individual points.
            var standardSamplesData = this.Curve.TransformSettings.FitToStandard != CurveTransformSettingsFitToStandard.Replicates
                ? this.Curve.ToAverageCurveFitPoints() ?? this.Curve.ToCurveFitPoints()
                : this.Curve.ToCurveFitPoints();
            // An empty point set is logged and stops the fit with an exception, so the return
            // below is only reached with at least one point.
            if (!standardSamplesData.Any())
            {
                this.WriteLoggerAndThrowInvalidConfigException(this.Logger, string.Concat("There are not enough standard data points to fit the ",
                    this.Curve.TransformSettings.FactoryFitMethod, " curve to."));
            }
            return standardSamplesData;
        }

        private Weights GetWeights()
        {
            if (String.IsNullOrEmpty(this.Curve.TransformSettings.FactoryWeightMethod))
            {
                return new Weights(); // don't use any weights
            }

            // Without an infinity resolution setting, the weight method is used with no infinity
            // handling and a factor of 1.0.
            if (!this.Curve.TransformSettings.WeightInfinityResolutionSpecified)
            {
                return new Weights(this.Curve.TransformSettings.FactoryWeightMethod, InfinityWeightResolution.None, 1.0);
            }
            else
            {
                // Ignore maps to no handling, and every other setting maps to replacing infinite
                // weights by the largest finite weight times a factor.
                InfinityWeightResolution infinityWeightResolution =
                    this.Curve.TransformSettings.WeightInfinityResolution == CurveTransformSettingsWeightInfinityResolution.Ignore
                    ? InfinityWeightResolution.None
                    : InfinityWeightResolution.MaxFiniteMultipliedByFactor;

                if (infinityWeightResolution == InfinityWeightResolution.MaxFiniteMultipliedByFactor)
                {
                    // The factor-based handling is used only when a replacement factor is also
                    // specified. For example, a non-Ignore resolution with the factor flag set and
                    // a factor of 2 returns MaxFiniteMultipliedByFactor with 2.
                    if (this.Curve.TransformSettings.WeightInfinityReplacementFiniteMaxFactorSpecified)
                    {
                        return new Weights(this.Curve.TransformSettings.FactoryWeightMethod, infinityWeightResolution, this.Curve.TransformSettings.WeightInfinityReplacementFiniteMaxFactor);
                    }
                }
                // Reached for Ignore, and for a non-Ignore resolution whose replacement factor is
                // not specified, which quietly drops back to no handling with 1.0.
                return new Weights(this.Curve.TransformSettings.FactoryWeightMethod, InfinityWeightResolution.None, 1.0);
            }
        }
    }
}
