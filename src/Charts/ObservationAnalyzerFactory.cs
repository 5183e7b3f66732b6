using NormeRex.PlugIns.Logging;
using NormeRex.QualityControl;
using NormeRex.QualityControl.Reports;
using System;
using System.Collections.Generic;

namespace Charts
{
    /// <summary>
    /// Observation analyzer factory.
    /// </summary>
    internal class ObservationAnalyzerFactory : IObservationAnalyzerProvider
    {
        private readonly ILog logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservationAnalyzerFactory"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public ObservationAnalyzerFactory(ILog logger)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        private ILog Logger => logger;

        /// <summary>
        /// Creates the specified measurements.
        /// </summary>
        /// <param name="measurements">The measurements.</param>
        /// <param name="configuration">The configuration.</param>
        /// <returns>
        /// The observation analyzer.
        /// </returns>
        public IObservationAnalyzer Create(IList<IQualityMeasurement> measurements, ReportStyle configuration)
        {
            // Always builds a new ExpressionObservationAnalyzer2 per call, so no analyzer state is
            // shared between analyses.
            return new ExpressionObservationAnalyzer2(Logger, measurements, configuration);
        }
    }
}
