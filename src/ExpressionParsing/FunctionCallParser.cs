/*
 * Builds a method call expression for a known function and parses its arguments from the
 * expression text in order, passing the same index by reference to ExpressionParser2.ParseCells.
 * Every argument but the last ends at ExpressionParser.ListSeparatorChar, and the last ends at
 * ')'. Signatures with 0 to 3 parameters get one parsed argument per parameter. A declared count
 * of -1 instead packs however many arguments the caller counted into one double array.
 */
using NormeRex.ExpressionCompiler;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace ExpressionParsing
{
    class FunctionCallParser : ExpressionParser
    {
        private readonly FunctionSignature FunctionDefinition;
        /// <summary>
        /// Number of arguments written in this particular call. Only the -1 signature case uses it,
        /// since fixed signatures take their count from the method.
        /// </summary>
        private readonly int NumArgumentsInFunctionCall;

        public FunctionCallParser(FunctionSignature functionDefinition, int numArgumentsInFunctionCall)
        {
            FunctionDefinition = functionDefinition;
            NumArgumentsInFunctionCall = numArgumentsInFunctionCall;
        }

        private static Expression FunctionCall(MethodInfo methodInfo, int numArgumentsInMethodDefinition, int numArgumentsInFunctionCall, string expression, ref int index, ExpressionVariables expVariables)
        {
            switch (numArgumentsInMethodDefinition)
            {
                case 0:
                    // for a method that takes no inputs, just increment the index by 1.
                    index++;
                    // just shortcut to return the method call
                    return Expression.Call(methodInfo);
                case 1:
                    var expression1 = ExpressionParser2.ParseCells(expression, ref index, expVariables, ')');
                    return Expression.Call(methodInfo, expression1);
                case 2:
                    // These calls must stay in this order because each one continues from the
                    // index the previous one left behind.
                    var expression2a = ExpressionParser2.ParseCells(expression, ref index, expVariables, ExpressionParser.ListSeparatorChar);
                    var expression2b = ExpressionParser2.ParseCells(expression, ref index, expVariables, ')');
                    return Expression.Call(methodInfo, expression2a, expression2b);
                case 3:
                    var expression3a = ExpressionParser2.ParseCells(expression, ref index, expVariables, ExpressionParser.ListSeparatorChar);
                    var expression3b = ExpressionParser2.ParseCells(expression, ref index, expVariables, ExpressionParser.ListSeparatorChar);
                    var expression3c = ExpressionParser2.ParseCells(expression, ref index, expVariables, ')');
                    return Expression.Call(methodInfo, expression3a, expression3b, expression3c);
                    
                case -1:
                    // Rejected here because CreateArrayExpression always parses at least one
                    // argument, ending at ')'.
                    if(numArgumentsInFunctionCall == 0)
                    {
                        throw new ArgumentException("The method " + methodInfo.Name + " expects 1 or more arguments.");
                    }
                    var expressionArray = CreateArrayExpression(numArgumentsInFunctionCall, expression, ref index, expVariables);
                    return Expression.Call(methodInfo, expressionArray);

                default:
                    // Signatures with more than three parameters, or any negative count other than
                    // -1, reach this branch.
                    throw new NotSupportedException("The method " + methodInfo.Name + " has an unsupported number of arguments.");
            }
        }

        /// <summary>
        /// Given an array, create the array, then parse its arguments.
        /// </summary>
        private static NewArrayExpression CreateArrayExpression(int numArgumentsInFunctionCall, string expression, ref int index, ExpressionVariables expVariables)
        {
            List<Expression> arguments = new List<Expression>();

            // For 3 arguments the loop runs twice, reading two separator-terminated arguments, and
            // the ParseCells call after it reads the third up to ')'.
            for(int i = 0; i < numArgumentsInFunctionCall - 1; i++)
            {
                var arg = ExpressionParser2.ParseCells(expression, ref index, expVariables, ExpressionParser.ListSeparatorChar);
                arguments.Add(arg);
            }

            // parse the last input, terminated by the closing bracket.
            var lastArgs = ExpressionParser2.ParseCells(expression, ref index, expVariables, ')');
            arguments.Add(lastArgs);

            // Every parsed argument must be a double expression for this array initialiser to
            // build.
            return Expression.NewArrayInit(typeof(double), arguments);
        }

        protected override Expression ParseExpression(string expression, ref int index, ExpressionVariables expVariables)
        {
            // The declared count chooses how the arguments are parsed, and the call's own count
            // only matters when the declared count is -1.
            return FunctionCall(FunctionDefinition.MethodInfo, 
                FunctionDefinition.NumArguments,
                NumArgumentsInFunctionCall,
                expression, 
                ref index, expVariables);
        }
    }
}
