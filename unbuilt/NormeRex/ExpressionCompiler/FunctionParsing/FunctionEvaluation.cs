/*
 * Turns a function call in expression text into a LINQ call expression. Evaluate hands the stored
 * method, its declared argument count and the argument count seen at the call site to
 * EvaluateMathMethod, which parses each argument with Parser.LoadAndCalculate. All parsing
 * advances the shared from index. Arguments before the last stop at the list separator, and the
 * last stops at ')'. A declared count of -1 marks a method that takes its arguments as one double
 * array.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

using SplitAndMerge;

namespace NormeRex.ExpressionCompiler.FunctionParsing
{
    internal class FunctionEvaluation : ParserFunction
    {
        private FunctionDefinition FunctionDefinition { get; }
        /// <summary>
        /// The number of arguments written at the call site. It is only read when the definition's
        /// count is -1, since fixed counts already say how many to parse.
        /// </summary>
        private int NumArgumentsInFunctionCall { get; }

        public FunctionEvaluation(FunctionDefinition functionDefinition, int numArgumentsInFunctionCall)
        {
            FunctionDefinition = functionDefinition;
            NumArgumentsInFunctionCall = numArgumentsInFunctionCall;
        }

        /// <summary>
        /// Builds the call expression for a function, parsing as many arguments as the function expects.
        /// </summary>
        private static Expression EvaluateMathMethod(MethodInfo methodInfo, int numArgsFunctionDefinition, int numArgumentsInFunctionCall, string data, ref int from,
                                                     ExpressionVariables expressionVariables)
        {
            int numFuncArgs = numArgsFunctionDefinition;

            switch (numFuncArgs)
            {
                case 0:
                    // No argument is parsed here, so from is moved past one character by hand,
                    // where the other cases consume text up to ')'.
                    from += 1;
                    return Expression.Call(methodInfo);
                case 1:
                    Expression argument0 = Parser.LoadAndCalculate(data, ref from, expressionVariables, ')');
                    return Expression.Call(methodInfo, argument0);
                case 2:
                    Expression argument0_2 = Parser.LoadAndCalculate(data, ref from, expressionVariables, ListSeparatorChar);
                    Expression argument1_2 = Parser.LoadAndCalculate(data, ref from, expressionVariables, ')');
                    return Expression.Call(methodInfo, argument0_2, argument1_2);
                case 3:
                    Expression argument0_3 = Parser.LoadAndCalculate(data, ref from, expressionVariables, ListSeparatorChar);
                    Expression argument1_3 = Parser.LoadAndCalculate(data, ref from, expressionVariables, ListSeparatorChar);
                    Expression argument2_3 = Parser.LoadAndCalculate(data, ref from, expressionVariables, ')');
                    return Expression.Call(methodInfo, argument0_3, argument1_3, argument2_3);
                // Here the call-site count decides how many arguments to parse. For example, with
                // 3, two arguments end at separators and one at ')', all packed into one array
                // argument.
                case -1:
                    // A count of zero is rejected up front. Without this check the helper would
                    // still parse one element up to ')'.
                    if (numArgumentsInFunctionCall == 0)
                    {
                        throw new ArgumentException("The method " + methodInfo.Name + " expects 1 or more arguments.");
                    }
                    NewArrayExpression arrayExpression = NewArrayExpressionFromArguments(numArgumentsInFunctionCall, data, ref from, expressionVariables);
                    return Expression.Call(methodInfo, arrayExpression);
                // Declared counts above 3 or below -1 are not handled.
                default:
                    throw new NotSupportedException();
            }
        }

        private static NewArrayExpression NewArrayExpressionFromArguments(int numArgumentsInFunctionCall, string data, ref int from,
                                                                          ExpressionVariables expressionVariables)
        {
            List<Expression> arrayElements = new List<Expression>();
            // Runs count minus one times, so a single argument skips the loop and is parsed only
            // by the final ')' step.
            for (int i = 0; i < numArgumentsInFunctionCall - 1; i++)
            {
                arrayElements.Add(Parser.LoadAndCalculate(data, ref from, expressionVariables, ListSeparatorChar));
            }
            arrayElements.Add(Parser.LoadAndCalculate(data, ref from, expressionVariables, ')'));
            // NewArrayInit requires every element to be of type double, so an argument expression
            // of another type makes this call throw.
            return Expression.NewArrayInit(typeof(double), arrayElements);
        }


        /// <summary>
        /// Builds the expression that calls the function.
        /// </summary>
        protected override Expression Evaluate(string data, ref int from, ExpressionVariables expressionVariables)
        {
            return EvaluateMathMethod(FunctionDefinition.MethodInfo, FunctionDefinition.NumArguments, NumArgumentsInFunctionCall, data,
                                      ref from, expressionVariables);
        }

    }
}
