/*
 * Collects custom expression functions that a script registers when calculation starts, and hands
 * them on as definitions that receive a function context. AddFunction only stores each name,
 * delegate and group-list flag. GetContextualFunctions wraps every stored entry in a delegate that
 * takes a function context and a value token. While a wrapped function runs, that context is
 * exposed through FunctionContext, so the script's function can read it without receiving it as an
 * argument.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Scripts;
using NormeRex.PlugIns.Scripts.Events;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class CalculationStartedEventModel : EventBaseWithIn<CalculationStartedEventIn>, ICalculationStarted<CalculationStartedEventIn>
    {
        private IFunctionContext _functionContext;

        private readonly List<ExpressionFunctionDefinition> _customFunctions = new List<ExpressionFunctionDefinition>();
        public CalculationStartedEventModel(EventParametersBase parameters) : base(parameters)
        {
            In = new CalculationStartedEventIn(parameters);
        }

        public IFunctionContext FunctionContext { get { return _functionContext; } private set { _functionContext = value; } }

        public void AddFunction(
            string name,
            ExpressionFunc func,
            bool isGroupListOperation)
        {
            var customFunctionDefinition = new ExpressionFunctionDefinition(
                name,
                func,
                isGroupListOperation);
            _customFunctions.Add(customFunctionDefinition);
        }

        public List<CustomFunctionDefinition> GetContextualFunctions()
        {
            return _customFunctions.Select(
                customFunction => new CustomFunctionDefinition(customFunction.Name,
                    (functionContext, valueToken) =>
                    {
                        // FunctionContext is a single slot shared by every wrapped function, so
                        // locking on this instance lets only one call set, use and clear it at a
                        // time.
                        lock (this)
                        {
                            FunctionContext = functionContext;
                            var result = customFunction.Func(valueToken);
                            FunctionContext = null;
                            return result;
                        }
                    }, customFunction.IsGroupListOperation)).ToList();
        }

    }
}
