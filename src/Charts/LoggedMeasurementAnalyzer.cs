using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Logging;
using NormeRex.QualityControl;

namespace Charts
{
    /// <summary>
    /// Evaluates a measurement through its expression observation source.
    /// </summary>
    internal class LoggedMeasurementAnalyzer : IObservationEvaluator
    {
        #region Constructors

        public LoggedMeasurementAnalyzer(ILog logger)
        {
            // The logger is required because every ExpressionObservationSource created in Evaluate
            // receives it.
            if (logger == null)
                throw new ArgumentNullException("logger");

            this.logger = logger;
        }

        #endregion

        #region Properties

        private ILog Logger
        {
            get { return this.logger; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Evaluates the specified measurement.
        /// </summary>
        /// <param name="measurement">The measurement.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>Returns the measurement results.</returns>
        public IEnumerable<MeasurementResult> Evaluate(
            IQualityMeasurement measurement,
            ObservationSettings settings)
        {
            // A new source is built for every measurement on every call. Its results are returned
            // as the source produces them, and may be deferred.
            var source = new ExpressionObservationSource(Logger, measurement, settings);
            return source.GetResults();
        }

        #endregion

        #region Fields

        private readonly ILog logger;

        #endregion
    }
}
