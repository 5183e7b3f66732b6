using System;
using System.Linq.Expressions;

using SplitAndMerge;

namespace NormeRex.ExpressionCompiler.FunctionParsing
{
    internal class NegateFunction : ParserFunction
    {
        private string Item { get; }
        private FunctionDefinition FunctionDefinition { get; }

        public NegateFunction(string item, FunctionDefinition functionDefinition)
        {
            Item = item;
            FunctionDefinition = functionDefinition;
        }


        // PRE: NegateFunction.Evaluate has in fact been called, since '-' was found where a new item was expected.
        protected override Expression Evaluate(string data, ref int from, ExpressionVariables expressionVariables)
        {
            // Case 1: A complex expression following a minus
            if (Item == "-")
            {
                // A bare "-" means the negated operand runs to ')' and is parsed as a whole
                // expression.
                return Expression.Negate(Parser.LoadAndCalculate(data, ref from, expressionVariables, ')'));
            }

            // Item has the form "-[name]", so Substring(2, Length - 3) strips the leading "-[" and
            // trailing "]"; for "-[x]" this gives "x".
            if (Item[1] == '[' && Item.EndsWith("]"))
            {
                string variableName = Item.Substring(2, Item.Length - 3);
                return Expression.Negate(expressionVariables.GetExpressionVariable(variableName));
            }

            // Case 2: A negated constant
            if (double.TryParse(Item, out double negatedConstant))
            {
                // No support for negation of fixed constants, so we may as well just convert to double and utilize negative value
                return Expression.Constant(negatedConstant, typeof(double));
            }

            // Case 3: A negated function
            if (Parser.IsFunctionName(Item.Substring(1)))
            {
                // The text from from - 1 on is handed over so the argument count is taken from the
                // call's own bracket.
                int numArgumentsInFunctionCall = GetNumArgumentsInFunctionParameter(data.Substring(from - 1));
                FunctionEvaluation negatedFunction = new FunctionEvaluation(FunctionDefinition, numArgumentsInFunctionCall);
                // GetValue advances from past the function's arguments before the result is
                // negated.
                return Expression.Negate(negatedFunction.GetValue(data, ref from, expressionVariables));
            }

            // Reached when Item is neither a number, a negated variable nor a known function name.
            throw new ArgumentException("Could not parse expected negated constant: " + Item);
        }


    }
}
