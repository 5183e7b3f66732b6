/*
 * Collects the services an analysis needs from a host container, once, at construction, and
 * exposes them as read-only properties. The curve library, report script, calculation-started
 * script, calculation log service and layout renderer are taken from the container when
 * registered; otherwise a default implementation is built. The notices service and log are only
 * looked up, so they can be absent. Callers such as the adapter check for that before use.
 */
namespace NormeRex.AnalysisPlugins.MatrixTransform
{
    using Analysis.Scripts;
    using Desktop.CalculationLogging;
    using PlugIns;
    using PlugIns.CalculationLogging;
    using PlugIns.LayoutRendering;
    using LayoutRendering;
    using PlugIns.Logging;
    using PlugIns.Scripting;

    public class AnalysisDependencies : IAnalysisDependencies
    {
        private readonly IReportScript _reportScript;
        private readonly ICalculationStartedScript _calculationStartedScript;
        private readonly ICurveLibrary _curveLibrary;
        private readonly ICalculationLogService _calculationLogService;
        private readonly ILayoutRenderer _layoutRenderer;
        private readonly IAnalysisSaamService _analysisSaamService;
        private readonly ILog _log;

        public AnalysisDependencies(IDependencyContainer container)
        {
            // The fallback curve library resolves assay package content from the same container,
            // so that content must be registered whenever no curve library is.
            _curveLibrary = container.ResolveOrCreate<ICurveLibrary>(c => new DiskCurveLibrary(c.Resolve<PlugIns.Packages.IAssayPackageContent>()));
            _reportScript = container.ResolveOrCreate<IReportScript>(c => new DefaultReportScript(c));
            _calculationStartedScript = container.ResolveOrCreate<ICalculationStartedScript>(c => new CalculationStartedScript(c));
            _calculationLogService = container.ResolveOrCreate<ICalculationLogService>(c => new CalculationLogService());
            _layoutRenderer = container.ResolveOrCreate<ILayoutRenderer>(c => new RenderFacade());
            // No fallback is created here, so this and the log below are left at whatever the
            // container returns by default.
            _analysisSaamService = container.ResolveOrDefault<IAnalysisSaamService>();
            _log = container.ResolveOrDefault<ILog>();
        }

        public IReportScript ReportScript => _reportScript;
        public ICalculationStartedScript CalculationStartedScript => _calculationStartedScript;
        public ICurveLibrary CurveLibrary => _curveLibrary;
        public ICalculationLogService CalculationLogService => _calculationLogService;
        public ILayoutRenderer LayoutRenderer => _layoutRenderer;
        public IAnalysisSaamService SaamService => _analysisSaamService;
        public ILog Log => _log;
    }
}
