using System.Linq.Expressions;

using SplitAndMerge;

namespace NormeRex.ExpressionCompiler.FunctionParsing
{
    /// <summary>
    /// Bracketed sub-expression: "(a+b)" is returned as the inner expression with no call node
    /// around it.
    /// </summary>
    internal class IdentityFunction : ParserFunction
    {
        /// <summary>
        /// Returns the value of the expression inside the brackets.
        /// </summary>
        protected override Expression Evaluate(string data, ref int from, ExpressionVariables expressionVariables)
        {
            // Parsing stops at the matching ')', leaving from after it.
            return Parser.LoadAndCalculate(data, ref from, expressionVariables, ')');
        }
    }
}
