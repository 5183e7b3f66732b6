using NormeRex.PlugIns.CalculationLogging;
using NormeRex.Data.Helpers;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for report transform generator context.
    /// </summary>
    public interface IGeneratorContext
    {
        /// <summary>
        /// Dependencies for transform generator.
        /// </summary>
        IAnalysisDependencies AnalysisDependencies { get; }

        /// <summary>
        /// SAAM service.
        /// </summary>
        IAnalysisSaamService SaamService { get; }

        /// <summary>
        /// Transform execution context.
        /// </summary>
        IAnalysisContext AnalysisContext { get; }

        /// <summary>
        /// Calculation logger.
        /// </summary>
        ICalculationLogger Logger { get; }

        /// <summary>
        /// Sample ids data collection.
        /// </summary>
        SampleIdsDataCollection SampleIdsDataCollection { get; }
    }
}
