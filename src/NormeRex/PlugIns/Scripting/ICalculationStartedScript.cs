using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.PlugIns.Scripting
{
    /// <summary>
    /// A script which is executed when a transform calculation has started.
    /// </summary>
    public interface ICalculationStartedScript
    {
        /// <summary>
        /// Determines whether the script can be executed.
        /// </summary>
        /// <returns><c>true</c> if the script can be executed, otherwise <c>false</c>.</returns>
        bool CanExecute();

        /// <summary>
        /// Executes the script.
        /// </summary>
        /// <param name="processorData">Plug-in provided processor data.</param>
        /// <param name="evaluatorFacade">The facade for creating evaluators used to execute scripts.</param>
        /// <param name="logNode">The parent node for logging messages.</param>
        /// <returns>The set of custom functions requested by the calculation started script.</returns>
        CustomFunctionDefinition[] Execute(IProcessorData processorData, IEvaluatorFacade evaluatorFacade, ICalculationLoggerBase logNode);
    }
}
