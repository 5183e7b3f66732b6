using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.LayoutRendering;
using NormeRex.PlugIns.Scripting;
using NormeRex.PlugIns.Logging;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for transform dependencies.
    /// </summary>
    public interface IAnalysisDependencies
    {
        /// <summary>
        /// Gets report script.
        /// </summary>
        IReportScript ReportScript { get; }

        /// <summary>
        /// Gets calculation lifetime script.
        /// </summary>
        ICalculationStartedScript CalculationStartedScript { get; }

        /// <summary>
        /// Gets curve library.
        /// </summary>
        ICurveLibrary CurveLibrary { get; }

        /// <summary>
        /// Gets service for calculation logging.
        /// </summary>
        ICalculationLogService CalculationLogService { get; }

        /// <summary>
        /// Gets layout renderer.
        /// </summary>
        ILayoutRenderer LayoutRenderer { get; }

        /// <summary>
        /// Gets SAAM service.
        /// </summary>
        IAnalysisSaamService SaamService { get; }

        /// <summary>
        /// Gets log.
        /// </summary>
        ILog Log { get; }
    }
}
