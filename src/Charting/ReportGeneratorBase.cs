/*
 * Shared pipeline for curve fit report generators. Subclasses supply a map from content item type
 * to generator, plus an analysis control factory. This class sends the context's requested content
 * items through the map, logs what was produced, pairs consecutive equation items, and stamps each
 * item with its transform and container numbers. The logger is fixed at construction, so
 * generation and chart calls write under the same log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    internal abstract class ReportGeneratorBase<TFitSettings>
    {
        private readonly TransformReportGenerator<TFitSettings> _context;
        private readonly int _zContainerIndex;
        private readonly ChartAxisTypeSettings _chartAxisData;
        private readonly ICalculationLoggerBase _logger;

        /// <summary>
        /// Filled by derived constructors, which run after this base constructor, so it is still
        /// unset while the base constructor runs.
        /// </summary>
        protected abstract Dictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators { get; }

        protected abstract IAnalysisControlFactory AnalysisChartGenerator { get; }

        protected ReportGeneratorBase(TransformReportGenerator<TFitSettings> context,
            int zContainerIndex, ChartAxisTypeSettings chartAxisData)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _zContainerIndex = zContainerIndex;
            _chartAxisData = chartAxisData ?? throw new ArgumentNullException(nameof(chartAxisData));

            // With a context logger, this writes a detailed entry and keeps the returned logger so
            // that later entries nest under it. The container index is logged one-based, so index
            // 0 shows as 1. Without a context logger, the global holder's logger is used.
            _logger = context.Logger == null
                ? CalculationLoggerHolder.CalculationLogger
                : context
                    .Logger
                    .Write($"Preparing transform content for '{context.TransformDisplayName}'. Container index: {zContainerIndex + 1}", CalculationLogLevel.Detailed);
        }

        protected TransformReportGenerator<TFitSettings> Context => _context;

        protected int ZContainerIndex => _zContainerIndex;

        protected ChartAxisTypeSettings ChartAxisData => _chartAxisData;

        protected ICalculationLoggerBase Logger => _logger;

        public AnalysisControl GetAnalysisControl(string declaredAssayNameElementSelector)
        {
            if (AnalysisChartGenerator == null)
                return null;

            return AnalysisChartGenerator
                .CreateAnalysisControl(Logger, declaredAssayNameElementSelector);
        }

        public IEnumerable<IReportContent> GetReportContent()
        {
            var reportContents = new List<IReportContent>();

            // Null items give an empty list with no logging, pairing or stamping.
            if (Context.ReportContentItems == null)
                return reportContents;

            foreach (var transformContentItem in Context.ReportContentItems)
            {
                // Item types with no registered generator are skipped without any log entry.
                if (!ReportGenerators.ContainsKey(transformContentItem.Type))
                    continue;

                // ToArray runs the generator once per item, so the emptiness check and AddRange do
                // not each enumerate it again.
                var reportContent = ReportGenerators[transformContentItem.Type]
                    .GenerateReportContents(Logger, transformContentItem)
                    .ToArray();

                if (reportContent.Any())
                    reportContents.AddRange(reportContent);
            }

            LogPreparedContent(reportContents);
            InitializeFlaggedRows(reportContents);

            foreach (var reportContent in reportContents)
            {
                // The transform number is stored one-based (ZTransformIndex 2 gives 3), while the
                // container index is stored unchanged.
                reportContent.UTransformNumber = Context.ZTransformIndex + 1;
                reportContent.ZPlateIndex = ZContainerIndex;
            }

            return reportContents;
        }

        private void LogPreparedContent(IEnumerable<IReportContent> reportContent)
        {
            var reportGenerationLogger = Logger.Write("Report content generation", CalculationLogLevel.Detailed);

            // ReSharper disable once UnusedVariable
            foreach (var contentItem in reportContent)
            {
                var logger =
                    reportGenerationLogger.Write($"'{contentItem.ID}' generated", CalculationLogLevel.Detailed);
            }
        }

        /// <summary>
        /// Within each run of consecutive EquationContent items, every second one gets Float set to
        /// true, and any other content ends the run. For [Eq, Eq, Eq, Table, Eq, Eq], the second
        /// and sixth items float. Float is only ever set, never cleared.
        /// </summary>
        private void InitializeFlaggedRows(IReadOnlyList<IReportContent> reportContents)
        {
            var isFlagged = false;

            foreach (var equationContent in reportContents.Select(reportContent => reportContent as EquationContent))
            {
                if (equationContent == null)
                {
                    isFlagged = false;
                    continue;
                }

                if (isFlagged)
                {
                    equationContent.Float = true;
                    isFlagged = false;
                }
                else
                {
                    isFlagged = true;
                }
            }
        }
    }
}
