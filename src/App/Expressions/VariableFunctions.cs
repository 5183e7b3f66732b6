/*
 * Exposes variable lookups to expressions. Each Evaluate method parses its argument string through
 * the function context's parser, reads the named variable's value or flag from the variable
 * context, and formats the result with the context's formatter. EvaluateIfFlagged combines both
 * reads so that a supplied number replaces the value of a flagged variable.
 */
#region

using System;
using NormeRex.Analysis.Expressions;
using NormeRex.PlugIns.Expressions;

#endregion

namespace App.Expressions
{
    internal class VariableFunctions
    {
        private readonly IFunctionContext functionContext;
        private readonly IVariableContext variableContext;

        public VariableFunctions(IFunctionContext functionContext, IVariableContext variableContext)
        {
            // Both contexts are required. The properties below only read these fields, and Parser
            // and Formatter are fetched from the function context on every use.
            this.functionContext = functionContext ?? throw new ArgumentNullException(nameof(functionContext));
            this.variableContext = variableContext ?? throw new ArgumentNullException(nameof(variableContext));
        }

        private IFunctionContext FunctionContext => functionContext;

        private IVariableContext VariableContext => variableContext;

        private IArgumentsParser Parser => FunctionContext.Parser;

        private IResultFormatter Formatter => FunctionContext.Formatter;

        public string EvaluateVariable(string argumentsString)
        {
            var variableName = ParseArgumentsForString(argumentsString, "evalvariable");
            var v = VariableContext.GetVariableValue(variableName);

            return Formatter.Format(v);
        }

        public string EvaluateIsFlagged(string argumentsString)
        {
            var variableName = ParseArgumentsForString(argumentsString, "IsFlagged");
            // Formats the flag state itself rather than the variable's value.
            var v = VariableContext.GetVariableIsFlagged(variableName);

            return Formatter.Format(v);
        }

        public string EvaluateIfFlagged(string argumentsString)
        {
            var arguments = ParseArguments(argumentsString, "IfFlagged");
            // Because the casts are direct, the parsed arguments must be a string then a number,
            // or an InvalidCastException is thrown.
            var variableName = ((StringArgument)arguments[0]).Value;
            var flaggedValue = ((DoubleArgument)arguments[1]).Value;

            // The value is read only when the variable is not flagged. For example, a flagged
            // variable with a second argument of 5 yields 5.
            var value = VariableContext.GetVariableIsFlagged(variableName) ? flaggedValue : VariableContext.GetVariableValue(variableName);

            return Formatter.Format(value);
        }

        private string ParseArgumentsForString(string argumentsString, string name)
        {
            var special = Array.Empty<ParameterType>();
            var parameters = new ParameterType[] { ParameterType.String };
            var signature = new ComplexFunctionSignature(name, parameters, special);

            // Only the first parsed argument is used, and its string Value is the variable name.
            return ((StringArgument)Parser.Parse(argumentsString, signature)[0]).Value;
        }

        private ArgumentBase[] ParseArguments(string argumentsString, string name)
        {
            var special = Array.Empty<ParameterType>();
            var parameters = new[] { ParameterType.String, ParameterType.Numeric };

            var signature = new ComplexFunctionSignature(name, parameters, special);

            return Parser.Parse(argumentsString, signature);
        }
    }
}
