/*
 * Runs a quality-control analysis over past measurements. PerformAnalysis checks its arguments,
 * then asks a fresh MeasurementSelector, backed by the injected provider, for the measurements. It
 * marks the last selected measurement as mandatory and hands the list to the base analysis. The
 * base is built with an ObservationAnalyzerFactory that shares the same logger.
 */
using System;
using System.Linq;
using Charts;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Logging;

namespace NormeRex.QualityControl
{
    public class QualityControlAnalysis : QualityControlAnalysisBase
    {
        private readonly IQualityMeasurementProvider qualityMeasurementProvider;

        public QualityControlAnalysis(IQualityMeasurementProvider measurementProvider, ILog logger)
            : base(logger, new ObservationAnalyzerFactory(logger))
        {
            qualityMeasurementProvider = measurementProvider ?? throw new ArgumentNullException(nameof(measurementProvider));
        }

        private IQualityMeasurementProvider MeasurementProvider => qualityMeasurementProvider;

        /// <summary>
        /// currentMeasurement is optional and is passed to the selector unchanged. Both other
        /// arguments throw ArgumentNullException when null.
        /// </summary>
        public QualityControlAnalysisResult PerformAnalysis(NormeRex.Data.Xml.QualityControl invariantSettings, QcConfiguration configuration,
            IQualityMeasurement currentMeasurement = null)
        {
            if (invariantSettings == null)
            {
                throw new ArgumentNullException(nameof(invariantSettings));
            }

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            var historicalMeasurements = CreateMeasurementSelector()
                .SelectMeasurements(invariantSettings, currentMeasurement);

            // This runs before the base analysis, so the base already sees the flag.
            FlagLastMeasurementAsMandatory(historicalMeasurements);
            return base.PerformAnalysis(historicalMeasurements, invariantSettings, configuration);
        }

        /// <summary>
        /// Changes the measurement object in place. An empty list leaves everything unchanged.
        /// </summary>
        private void FlagLastMeasurementAsMandatory(System.Collections.Generic.IList<IQualityMeasurement> paramHistoricalMeasurements)
        {
            var lastMeasurement = paramHistoricalMeasurements.LastOrDefault();

            if (lastMeasurement != null)
            {
                lastMeasurement.IsMandatory = true;
            }
        }

        /// <summary>
        /// Each analysis gets a new selector, so no selection state carries over between calls.
        /// </summary>
        private IMeasurementSelector CreateMeasurementSelector()
        {
            return new MeasurementSelector(MeasurementProvider);
        }
    }
}
