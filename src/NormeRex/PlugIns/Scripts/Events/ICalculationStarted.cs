using NormeRex.PlugIns.Expressions;


namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// An event that is about to calculate transforms and assay equations.
    /// </summary>
    public interface ICalculationStarted<T>: IEventHasIn<T>, IEventBase where T  :IScriptIn
    {
        /// <summary>
        /// Gets the FunctionContext API. 
        /// </summary>
        IFunctionContext FunctionContext { get; }

        /// <summary>
        /// Adds a custom function to the Expression context.
        /// </summary>
        void AddFunction(string name, ExpressionFunc func, bool isGroupListOperation);
    }
}
