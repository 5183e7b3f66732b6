/*
 * Bundles the collaborators a transform needs (analysis dependencies, curve-fit and report-item
 * generator factories, report converter, calculation logger, analysis and generator contexts) into
 * one object that is passed around as ITransformContext. Each collaborator is supplied once at
 * construction, checked for null, stored in a readonly field and then exposed unchanged through a
 * get-only property, so callers share the very instances given to the constructor.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.TransformReportItemGeneration;
using System;

namespace NormeRex.Analysis.Transforms
{
    public class TransformContext : ITransformContext
    {
        private readonly IAnalysisDependencies _analysisDependencies;
        private readonly ITransformCurveFitFactory _transformCurveFitFactory;
        private readonly ITransformReportItemGeneratorFactory _transformReportItemGeneratorFactory;
        private readonly IReportConverter _reportConverter;
        private readonly ICalculationLogger _logger;
        private readonly IAnalysisContext _analysisContext;
        private readonly IGeneratorContext _generatorContext;

        /// <summary>
        /// Every argument is required: the checks run in parameter order, so when several are null
        /// the ArgumentNullException names the first one, and no instance is ever built with a
        /// missing collaborator.
        /// </summary>
        public TransformContext(IAnalysisDependencies analysisDependencies,
            ITransformCurveFitFactory transformCurveFitFactory,
            ITransformReportItemGeneratorFactory transformReportItemGeneratorFactory,
            IReportConverter reportConverter,
            ICalculationLogger logger,
            IAnalysisContext analysisContext,
            IGeneratorContext generatorContext)
        {
            _analysisDependencies = analysisDependencies ?? throw new ArgumentNullException(nameof(analysisDependencies));
            _transformCurveFitFactory = transformCurveFitFactory ?? throw new ArgumentNullException(nameof(transformCurveFitFactory));
            _transformReportItemGeneratorFactory = transformReportItemGeneratorFactory ?? throw new ArgumentNullException(nameof(transformReportItemGeneratorFactory));
            _reportConverter = reportConverter ?? throw new ArgumentNullException(nameof(reportConverter));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _analysisContext = analysisContext ?? throw new ArgumentNullException(nameof(analysisContext));
            _generatorContext = generatorContext ?? throw new ArgumentNullException(nameof(generatorContext));
        }

        /// <summary>
        /// These properties return the stored fields as they are, so none of them can be null and
        /// each keeps returning the same object for the context's whole lifetime.
        /// </summary>
        public IAnalysisDependencies AnalysisDependencies => _analysisDependencies;
        public ITransformCurveFitFactory TransformCurveFitFactory => _transformCurveFitFactory;
        public ITransformReportItemGeneratorFactory TransformReportItemGeneratorFactory => _transformReportItemGeneratorFactory;
        public IReportConverter ReportConverter => _reportConverter;
        public ICalculationLogger Logger => _logger;
        public IAnalysisContext AnalysisContext => _analysisContext;
        public IGeneratorContext GeneratorContext => _generatorContext;
    }
}
