using NormeRex.ExpressionCompiler;
using System;
using System.Linq.Expressions;

namespace ExpressionParsing
{
    class NegatedExpressionParser : ExpressionParser
    {
        private readonly string Item;
        private readonly FunctionSignature FunctionDefinition;

        public NegatedExpressionParser(string item, FunctionSignature functionDefinition)
        {
            Item = item;
            FunctionDefinition = functionDefinition;
        }

        protected override Expression ParseExpression(string expression, ref int index, ExpressionVariables expVariables)
        {
            // A bare "-" token means a negated bracketed sub-expression, parsed up to its matching
            // ')'.
            if(Item == "-")
            {
                // this is the formulation:
                //     -(5 - 1)
                return Expression.Negate(ExpressionParser2.ParseCells(expression, ref index, expVariables, ')'));
            }

            // at this point, the item now is a token like: -[X], in order to evaluate the item it will
            // either be a constant, or a custom token.

            double d;
            // Item[1] assumes the token is at least two characters, a leading '-' followed by the
            // rest of the term.
            if(this.Item[1] == '[')
            {
                // this is the formulation where it can be 
                // -[Absolute] -> the negation of the variable Absolute.
                if (Item.EndsWith("]"))
                {
                    // this is the variable to lookup in the dictionary
                    string nameOfVariable = this.Item.Substring(2, this.Item.Length - 3);
                    return Expression.Negate(expVariables.GetExpressionVariable(nameOfVariable));
                }
            }
            // TryParse keeps the leading minus, so the constant is already negative and needs no
            // Negate node.
            if(double.TryParse(this.Item, out d))
            {
                // a negative constant expression.
                return Expression.Constant(d);
            }
            if(ExpressionParser2.IsKnownFunction(Item.Substring(1)))
            {
                // it is likely a function representation.
                int numArgumentsInFunctionCall = ExpressionParser.CountArguments(expression.Substring(index - 1));
                // The function is parsed with the FunctionDefinition passed in, not looked up
                // again from the token name.
                FunctionCallParser functionExpression = new FunctionCallParser(FunctionDefinition, 
                    numArgumentsInFunctionCall);

                var expr = functionExpression.Parse(expression, ref index, expVariables);

                return Expression.Negate(expr);
            }

            // else we have somehow failed to remove the negation and create a somewhat valid expression.
            throw new ArgumentException($"Could not parse expected negated constant: {this.Item}");
        }
    }
}
