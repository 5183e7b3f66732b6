/*
 * Turns one token into an expression. A token wrapped in square brackets is looked up by its inner
 * name in the supplied variables, and any other token must parse as a double and becomes a
 * constant.
 */
using NormeRex.ExpressionCompiler;
using System;
using System.Linq.Expressions;

namespace ExpressionParsing
{
    class ConstantOrVariableParser : ExpressionParser
    {
        private string Item { get; }

        public ConstantOrVariableParser(string item) { Item = item; }

        bool TryParseVariable(out string variableName)
        {
            variableName = null;
            if(Item.StartsWith("["))
            {
                if(Item.EndsWith("]"))
                {
                    // Drops the first and last characters, so "[Rate]" (length 6) gives
                    // Substring(1, 4) = "Rate".
                    variableName = this.Item.Substring(1, Item.Length - 2);
                    return true;
                }
            }
            return false;
        }

        protected override Expression ParseExpression(string expression, ref int index, ExpressionVariables expVariables)
        {
            string token;
            if (TryParseVariable(out token))
            {
                // we need to lookup the expression that is known as this token.
                return expVariables.GetExpressionVariable(token);
            }
            double val;
            // A token that is neither bracketed nor numeric throws here.
            if (!double.TryParse(Item, out val))
            {
                throw new ArgumentException($"Could not parse expected constant: {Item}");
            }
            return Expression.Constant(val);
        }
    }
}
