/*
 * Builds a quality control report for one observation from a stored list of measurements. By
 * default Analyze gets an evaluator from the subclass's provider and runs it over every
 * measurement. It wraps the flattened results with the settings in an ObservationSet and passes
 * that, with the stored style, to a report factory. Configuration errors are logged and returned
 * as an error report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Logging;
using NormeRex.QualityControl;
using NormeRex.QualityControl.Reports;

namespace Charts
{
    /// <summary>
    /// Analyzes a quality control observation.
    /// </summary>
    abstract class ObservationAnalyzerBase : IObservationAnalyzer
    {
        private readonly ILog _logger;
        private readonly IList<IQualityMeasurement> _measurements;

        protected ObservationAnalyzerBase(
            ILog logger, IList<IQualityMeasurement> measurements, ReportStyle style)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");
            
            _logger = logger;
            _measurements = measurements;
            Style = style;
        }
        protected abstract IEvaluatorProvider EvaluatorProvider { get; }
        protected ILog Logger
        {
            get { return _logger; }
        }
        protected IList<IQualityMeasurement> Measurements
        {
            get { return _measurements; }
        }
        protected ReportStyle Style { get; private set; }
        public ObservationReport Analyze(ObservationSettings observationSettings, int uIndex)
        {
            try
            {
                // The default implementation creates its evaluator at once but evaluates
                // measurements lazily, as the sequence is enumerated.
                var observationAnalysisResults = 
                    GetMeasurementResults(observationSettings);
                return new ObservationReportFactory(
                    new ObservationSet(observationSettings, observationAnalysisResults), Style)
                    .CreateReport(uIndex);
            }
            catch (ConfigurationException ex)
            {
                Logger.Error("QC analysis failed.", ex);
                // Only ConfigurationException is caught, and other exceptions reach the caller.
                // The message names the observation and repeats the exception text after a blank
                // line.
                return ObservationReport.CreateError(
                    CreateErrorMessage(observationSettings, ex.Message));
            }
        }
        private string CreateErrorMessage(ObservationSettings observationSettings, string exceptionMessage)
        {
            return string.Format(
                "The QC analysis failed due to a configuration error in the observation {0}:\r\n\r\n{1}",
                observationSettings.Name,
                exceptionMessage);
        }
        protected virtual IEnumerable<MeasurementResult> GetMeasurementResults(
            ObservationSettings observationSettings)
        {
            var evaluator = EvaluatorProvider.CreateEvaluator(observationSettings);
            // Each measurement can yield several results, and SelectMany flattens them in
            // measurement order into one sequence.
            return Measurements.SelectMany(_ => 
                evaluator.Evaluate(_, observationSettings));
        }
    }
}
