using NormeRex.Data.Analysis;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for analysis context factory.
    /// </summary>
    public interface IAnalysisContextFactory
    {
        /// <summary>
        /// Builds analysis context.
        /// </summary>
        /// <param name="processorData">Assay processor data.</param>
        /// <param name="analysisOutputs">Analysis transforms output.</param>
        IAnalysisContext Build(IProcessorData processorData, AnalysisOutputs analysisOutputs = null);
    }
}
