using System;
using System.Linq.Expressions;

using SplitAndMerge;

namespace NormeRex.ExpressionCompiler.FunctionParsing
{
    /// <summary>
    /// Handles variable references and double values.
    /// </summary>
    internal class StrtodFunction : ParserFunction
    {
        private string Item { get; }

        public StrtodFunction(string item)
        {
            Item = item;
        }
        
        /// <summary>
        /// Bracketed items are variable names, so "[temp]" yields "temp"; any other item is left
        /// for numeric parsing.
        /// </summary>
        private bool IsVariableReference(out string variableName)
        {
            variableName = null;
            if (Item.StartsWith("[") && Item.EndsWith("]"))
            {
                variableName = Item.Substring(1, Item.Length - 2);
                return true;
            }
            return false;
        }

        protected override Expression Evaluate(string data, ref int from, ExpressionVariables expressionVariables)
        {
            // Case 1: Item refers to a variable
            if (IsVariableReference(out string variableName))
            {
                return expressionVariables.GetExpressionVariable(variableName);
            }

            // Case 2: Item refers to a hard-coded value. No support for functions here.
            if (!double.TryParse(Item, out double outVal))
            {
                throw new ArgumentException("Could not parse expected constant: " + Item);
            }

            // The constant is typed double so it matches variables and function results in the
            // tree.
            return Expression.Constant(outVal, typeof(double));
        }

    }
}
