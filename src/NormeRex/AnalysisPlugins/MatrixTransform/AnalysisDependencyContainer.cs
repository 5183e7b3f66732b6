/*
 * Builds the dependency container for a single analysis run. First it registers the given objects
 * as instances: the dependency bundle, its log and notices service, the processor data and the
 * calculation logger. Then it registers the pipeline services as singletons, among them the
 * contexts, transform factories, report generators, fonts and report conversion. Because each run
 * gets a new container, these singletons are shared only within that run.
 */
namespace NormeRex.AnalysisPlugins.MatrixTransform
{
    using Analysis.Context;
    using Analysis.Core;
    using Analysis.Core.Generators;
    using Analysis.Core.Transforms;
    using Analysis.Core.TransformContentGeneration;
    using Analysis.Fitting;
    using Analysis.Reports;
    using Analysis.Transforms;
    using PlugIns.CalculationLogging;
    using Data.Analysis;
    using PlugIns.Logging;
    using PlugIns;
    using PlugIns.Fitting;
    using PlugIns.TransformDataCaching;
    using PlugIns.TransformReportItemGeneration;

    public class AnalysisDependencyContainer : DependencyContainer
    {
        public AnalysisDependencyContainer(IAnalysisDependencies analysisDependencies, IProcessorData processorData, ICalculationLogger logger)
        {
            RegisterInstance(analysisDependencies);
            // The log may be absent in the dependency bundle, and it is registered exactly as
            // provided.
            RegisterInstance(analysisDependencies.Log);
            // The generator context takes the notices service the dependencies hold (optional too).
            RegisterInstance(analysisDependencies.SaamService);
            RegisterInstance(processorData);
            RegisterInstance(logger);

            RegisterSingleton<AnalysisSessionData>();
            RegisterSingleton<IAnalysisContextFactory, AnalysisContextFactory>();
            // The analysis context is built once, on first resolve, from the registered processor
            // data and a new AnalysisOutputs. Every consumer therefore shares one context and one
            // outputs object.
            RegisterFactory<IAnalysisContext>(x => x.Resolve<IAnalysisContextFactory>().Build(x.Resolve<IProcessorData>(), new AnalysisOutputs()), FactoryLifetimes.Singleton);
            RegisterSingleton<IGeneratorContext, GeneratorContext>();
            RegisterSingleton<ITransformContext, TransformContext>();
            RegisterSingleton<ITransformCurveFitFactory, TransformCurveFitFactory>();
            RegisterSingleton<ITransformFactory, TransformFactory>();
            RegisterSingleton<ITransformReportGeneratorFactory, TransformReportGeneratorFactory>();
            RegisterSingleton<ITransformInclusionFactory, TransformInclusionFactory>();
            RegisterSingleton<IReportGeneratorFactory, ReportGeneratorFactory>();
            RegisterSingleton<ITransformReportItemGeneratorFactory, TransformReportItemGeneratorFactory>();
            RegisterSingleton<IFontSource, SystemFontSource>();
            RegisterSingleton<IReportConverter, ReportConverter>();
        }
    }
}
