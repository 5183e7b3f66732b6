/*
 * Builds observation reports by supplying the four collaborators that the base builder asks for
 * through overridden properties. Each collaborator is created once per factory, and the same
 * instance is returned on every call. All but the output factory are configured from settings that
 * the base class exposes.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;
using NormeRex.QualityControl.Reports;

namespace Charts
{
    internal class ObservationReportFactory : ObservationReportBuilderBase
    {
        private readonly IEvaluationSourceFactory observationOutputFactory;
        private readonly ObservationEvaluator observationEvaluator;
        private readonly ExpressionObservationAnalyzer observationAnalyzer;
        private readonly IReportElementFactory reportElementFactory;

        /// <summary>
        /// The base constructor runs before this body, so Style and EvaluatedObservationSettings
        /// are read only after the base has been set up with the observation set and style.
        /// </summary>
        public ObservationReportFactory(ObservationSet observationSet, ReportStyle reportStyle)
            : base(observationSet, reportStyle)
        {
            observationOutputFactory = new ObservationOutputFactory();
            observationEvaluator = new ObservationEvaluator(EvaluatedObservationSettings);
            observationAnalyzer = new ExpressionObservationAnalyzer(EvaluatedObservationSettings);
            reportElementFactory = new ReportTableBuilder(Style, EvaluatedObservationSettings.ObservationSettings);
        }

        protected override IEvaluationSourceFactory ObservationOutputGeneratorFactory => observationOutputFactory;

        protected override ObservationEvaluator RuleValidator => observationEvaluator;

        protected override ExpressionObservationAnalyzer EvaluationValidator => observationAnalyzer;

        protected override IReportElementFactory ReportTableGenerator => reportElementFactory;
    }
}
