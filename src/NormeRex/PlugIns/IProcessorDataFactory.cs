using System.Collections.Generic;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a factory for processor data.
    /// </summary>
    public interface IProcessorDataFactory
    {
        /// <summary>
        /// Creates processor data based on the protocol, RunDetails and OverAllMatrix.
        /// </summary>
        /// <param name="assay">Assay run's original definition.</param>
        /// <param name="runDetails">RunDetails.</param>
        /// <param name="containers">Matrix data.</param>
        /// <param name="fieldContainers">Field data.</param>
        /// <param name="suppressMacroExpansion">Whether or not macros in reports will be expanded.</param>
        /// <returns>Created processor data.</returns>
        IProcessorData Create(assay assay,
                              AssayRunDetails runDetails,
                              Containers<double> containers,
                              FieldContainers fieldContainers,
                              bool suppressMacroExpansion = false);

        /// <summary>
        /// Creates processor data based on the evaluation results, RunDetails.
        /// </summary>
        /// <param name="evaluationResults">Evaluation transform results.</param>
        /// <param name="runDetails">RunDetails.</param>
        /// <param name="vectorProperties">Plate-level vector properties.</param>
        /// <param name="suppressMacroExpansion">Whether or not macros in reports will be expanded.</param>
        /// <returns>Created processor data.</returns>
        IProcessorData Create(EvaluationResults evaluationResults,
                              AssayRunDetails runDetails,
                              IReadOnlyDictionary<string, IEnumerable<double>> vectorProperties = null,
                              bool suppressMacroExpansion = false);
    }
}
