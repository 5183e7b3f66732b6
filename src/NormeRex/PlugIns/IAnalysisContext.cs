using System;
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.PlugIns.Expressions;
using NormeRex.Data.Analysis;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for transform execution contextual.
    /// </summary>
    public interface IAnalysisContext : IDisposable
    {
        /// <summary>
        /// Processor data.
        /// </summary>
        IProcessorData ProcessorData { get; }

        /// <summary>
        /// Analysis transforms output.
        /// </summary>
        AnalysisOutputs TransformOutputs { get; }

        /// <summary>
        /// Registers custom functions.
        /// </summary>
        /// <param name="functions">Custom functions' definitions.</param>
        void RegisterCustomFunctions(IEnumerable<CustomFunctionDefinition> functions);

        /// <summary>
        /// Gets evaluator.
        /// </summary>
        /// <returns>Expressions evaluator.</returns>
        IContextualEvaluator GetEvaluator();

        /// <summary>
        /// Adjusts culture.
        /// </summary>
        void AdjustCulture();
    }
}
