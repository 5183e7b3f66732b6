using System;
using System.Collections.Generic;

using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.SampleTable
{
    /// <summary>
    /// Provides access to the calculation and logging environment.
    /// </summary>
    public class ColumnBuilderContext
    {
        /// <summary>
        /// Generator context holding layout, processor data and matrices that builders read from.
        /// </summary>
        private readonly IGeneratorContext genFields;

        private readonly IReadOnlyList<IReportContent> content;

        private readonly ICalculationLoggerBase logger;

        private readonly string reportItemId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnBuilderContext"/> class.
        /// </summary>
        /// <param name="generatorContext">Provides access to generated output.</param>
        /// <param name="reportContent">Provides access to content from the report sections.</param>
        /// <param name="logger">Provides a mechanism for logging calculation details.</param>
        /// <param name="reportItemId">Identifies the report item to which this instance relates.</param>
        public ColumnBuilderContext(IGeneratorContext generatorContext, IReadOnlyList<IReportContent> reportContent, ICalculationLoggerBase logger, string reportItemId)
        {
            // The item id is checked before the other arguments, so an empty id is reported even
            // when other arguments are also null.
            if (string.IsNullOrEmpty(reportItemId))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(reportItemId));
            }

            // Each dependency is required up front so builders can read these properties without
            // null checks of their own.
            this.genFields = generatorContext ?? throw new ArgumentNullException(nameof(generatorContext));
            this.content = reportContent ?? throw new ArgumentNullException(nameof(reportContent));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.reportItemId = reportItemId;
        }

        /// <summary>
        /// Gets the generator context.
        /// </summary>
        public IGeneratorContext GeneratorContext => this.genFields;

        /// <summary>
        /// Gets the upstream report section content.
        /// </summary>
        public IReadOnlyList<IReportContent> ReportContent => this.content;

        /// <summary>
        /// Gets the logger.
        /// </summary>
        public ICalculationLoggerBase Logger => this.logger;

        /// <summary>
        /// Gets the identifier of the corresponding report item.
        /// </summary>
        public string ReportItemId => this.reportItemId;
    }
}
