/*
 * Runs a QC analysis for each observation in a QC definition over a list of measurements and packs
 * the per-observation reports into one result. PerformAnalysis first validates its input, then
 * builds a report style from the measurements, the report definition and the configuration. It
 * obtains one analyzer from the provider and calls it once per observation. An exception along the
 * way is logged and turned into an error result instead of propagating.
 */
using NormeRex.Data.Xml;
using NormeRex.QualityControl.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Logging;

namespace NormeRex.QualityControl
{
    /// <summary>
    /// The <see cref="QualityControlAnalysisBase"/> base class.
    /// </summary>
    public abstract class QualityControlAnalysisBase
    {
        private readonly ILog logger;
        private readonly IObservationAnalyzerProvider analyzerProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="QualityControlAnalysisBase"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="analyzerProvider">The analyzer provider.</param>
        protected QualityControlAnalysisBase(ILog logger, IObservationAnalyzerProvider analyzerProvider)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.analyzerProvider = analyzerProvider ?? throw new ArgumentNullException(nameof(analyzerProvider));
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        private ILog Logger => logger;

        /// <summary>
        /// Gets the analyzer provider.
        /// </summary>
        private IObservationAnalyzerProvider AnalyzerProvider => analyzerProvider;

        protected QualityControlAnalysisResult PerformAnalysis(IList<IQualityMeasurement> measurements, NormeRex.Data.Xml.QualityControl qc, QcConfiguration qcConfiguration)
        {
            try
            {
                validateRequiredInput(measurements, qc);

                // The analyzer is created once and reused for every observation, so all reports
                // share the same measurements and style.
                var analyzer = AnalyzerProvider.Create(measurements, createReportStyle(measurements, qc.Report, qcConfiguration));

                // Observations are numbered from 1. ToArray forces every Analyze call to run
                // inside the try, so a failure in any observation yields an error result rather
                // than a partial set of reports. Without a report definition, print scaling falls
                // back to None.
                return QualityControlAnalysisResult.FromReports(
                    qc.Observations.Select((observationSettings, index) => analyzer.Analyze(observationSettings, index + 1)).ToArray(),
                    qc.Report?.SheetPrintScaling ?? SheetPrintScaling.None);
            }
            catch (Exception exception)
            {
                // Only the message reaches the result; the full exception goes to the log.
                Logger.Error("QC analysis failed.", exception);

                return QualityControlAnalysisResult.FromError(exception.Message);
            }
        }

        /// <summary>
        /// An empty measurements list passes, while a null qc is reported as missing observations.
        /// </summary>
        private void validateRequiredInput(IList<IQualityMeasurement> measurements, NormeRex.Data.Xml.QualityControl qc)
        {
            if (measurements == null)
            {
                throw new InvalidOperationException("Measurements must be specified.");
            }

            if (qc?.Observations == null || qc.Observations.Any() == false)
            {
                throw new InvalidOperationException("Observations must be specified.");
            }
        }

        /// <summary>
        /// With no report definition there are no page breaks and the arrangement is Compact.
        /// Otherwise both page breaks and the defined arrangement need IsReportStyled; for example,
        /// SetPageBreaks true with IsReportStyled false gives no page breaks and Compact.
        /// </summary>
        private ReportStyle createReportStyle(IList<IQualityMeasurement> measurements, QualityControlReport reportDefinition, QcConfiguration executorConfiguration)
        {
            bool showsDrift = hasCurrentUnsupportedMeasurement(measurements);

            if (reportDefinition == null)
            {
                return new ReportStyle(showsDrift, false, ObservationsArrangement.Compact);
            }

            return new ReportStyle(
                showsDrift,
                reportDefinition.SetPageBreaks && executorConfiguration.IsReportStyled,
                executorConfiguration.IsReportStyled ? reportDefinition.Arrangement : ObservationsArrangement.Compact);
        }

        /// <summary>
        /// Looks only at the last measurement; an empty list, or a last measurement that is not
        /// current, gives false.
        /// </summary>
        private bool hasCurrentUnsupportedMeasurement(IList<IQualityMeasurement> measurements)
        {
            var last = measurements.LastOrDefault();
            if (last != null && last.IsCurrent)
            {
                return !last.IsExpressionSupported;
            }

            return false;
        }
    }
}
