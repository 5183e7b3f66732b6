/*
 * Turns a formula string into a LINQ expression tree. ParseExpression checks that the text is
 * non-empty and that its parentheses balance, then ParseCells walks the text from left to right.
 * It collects characters until it meets an operator, an opening parenthesis or its closing
 * delimiter, hands each run to ExpressionParser and pairs the result with the operator that
 * follows it as a Cell. The shared CellsMerger then combines the list of cells. Function names are
 * resolved against the static _funcDefs table through FindFunction, which binds each name and
 * argument count to a method found by reflection.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Collections.Generic;
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.SpecialFunctions;
using NormeRex.ExpressionCompiler;
using Real = NormeRex.ExpressionCompiler.DerivedMath;

namespace ExpressionParsing
{
    internal static class ExpressionParser2
    {
        public const char CloseParenthesis = ')';
        public const char OpenParenthesis = '(';
        public const char NewLine = '\n';
        private static readonly CellsMerger _merger = new CellsMerger();

        /// <summary>
        /// Order matters because FindFunction returns the first match. The one-argument "log" binds
        /// to Math.Log10, while the two-argument "log" binds to Math.Log. An arity of -1 marks a
        /// list function that takes any positive number of arguments. Every entry resolves its
        /// method while this initializer runs.
        /// </summary>
        private static readonly List<FunctionSignature> _funcDefs = new List<FunctionSignature>
            {
                new FunctionSignature("pow", 2),
                new FunctionSignature("sqrt", 1),
                new FunctionSignature("exp", 1),
                new FunctionSignature("sin", 1),
                new FunctionSignature("sinh", 1),
                new FunctionSignature("cos", 1),
                new FunctionSignature("acos", 1),
                new FunctionSignature("asin", 1),
                new FunctionSignature("atan", 1),
                new FunctionSignature("cosh", 1),
                new FunctionSignature("tan", 1),
                new FunctionSignature("tanh", 1),
                new FunctionSignature("log10", 1),
                new FunctionSignature("log", 1, "Log10"),
                new FunctionSignature("log", 2),
                new FunctionSignature("abs", 1, typeof(Real)),
                new FunctionSignature("erf", 1, typeof(Real)),
                new FunctionSignature("erf", 2, typeof(Real), "Erf2"),
                new FunctionSignature("fact", 1, typeof(Real)),
                new FunctionSignature("pi", 0, typeof(Real)),
                new FunctionSignature("coth", 1, typeof(Real)),
                new FunctionSignature("acosh", 1, typeof(Real)),
                new FunctionSignature("ln", 1, typeof(Real)),
                new FunctionSignature("acoth", 1, typeof(Real)),
                new FunctionSignature("asinh", 1, typeof(Real)),
                new FunctionSignature("atanh", 1, typeof(Real)),
                new FunctionSignature("coth", 1, typeof(Real)),
                new FunctionSignature("sine", 1, typeof(Real)),
                new FunctionSignature("mod", 2, typeof(Real)),
                new FunctionSignature("degrees", 1, typeof(Real)),
                new FunctionSignature("radians", 1, typeof(Real)),
                new FunctionSignature("avg", -1, typeof(ListMath)),
                new FunctionSignature("average", -1, typeof(ListMath)),
                new FunctionSignature("product", -1, typeof(ListMath)),
                new FunctionSignature("sum", -1, typeof(ListMath)),
                new FunctionSignature("min", -1, typeof (ListMath)),
                new FunctionSignature("max", -1, typeof (ListMath))
            };

        /// <summary>
        /// A name matches an entry with the same exact count, or a variadic entry when at least one
        /// argument is given. For example, sum with 3 arguments matches the -1 entry, but sum with
        /// 0 arguments gives null.
        /// </summary>
        public static FunctionSignature FindFunction(string expressionName, int numParams)
        {
            return _funcDefs.FirstOrDefault(
                    op =>
                    op.ExpressionName == expressionName && (op.NumArguments == numParams || op.NumArguments == -1 && numParams > 0));
                 }

        public static bool IsKnownFunction(string expressionName)
        {
            return _funcDefs.Any(op => op.ExpressionName == expressionName);
        }

        /// <summary>
        /// The whole input is parsed as one run of cells that ends at a newline or at the end of
        /// the string.
        /// </summary>
        public static Expression ParseExpression(string expression, ExpressionVariables expressionVariables)
        {
            CheckParenthesis(expression);
            int index = 0;
            return ParseCells(expression, ref index, expressionVariables, NewLine);
        }

        /// <summary>
        /// Consumes characters from index up to and including selfDelimeter, or a closing
        /// parenthesis, and leaves index just past it. An empty input, or one that starts on the
        /// delimiter, is rejected.
        /// </summary>
        public static Expression ParseCells(string expression, ref int index, ExpressionVariables expressionVariables, char selfDelimeter = NewLine)
        {
            if (index >= expression.Length || expression[index] == selfDelimeter)
            {
                throw new ArgumentException("Loaded invalid data: " + expression);
            }

            var cells = new List<Cell>(16);
            var curExpression = new StringBuilder();

            do
            {
                // The character is read and index is advanced before the character is classified,
                // so later code sees index one past it.
                char nextDelimeter = expression[index++];
                if (ValidDelimeter(curExpression.ToString(), nextDelimeter, selfDelimeter))
                {
                    curExpression.Append(nextDelimeter);
                    // Plain text keeps accumulating while more input follows. At the end of the
                    // string or at the delimiter, the loop falls through so that the collected
                    // text is flushed as a final cell.
                    if(index < expression.Length && expression[index] != selfDelimeter)
                    {
                        continue;
                    }
                }

                // ExpressionParser receives the text and the position after the delimiter, and
                // advances index through ref. An operator becomes the cell's operator directly.
                // Otherwise, for example after '(' or at the end, ExtractDelimeter scans ahead for
                // the operator.
                Cell cell = new Cell(new ExpressionParser(expression, index, curExpression.ToString(), nextDelimeter).Parse(expression, ref index, expressionVariables), DelimeterIsOp(nextDelimeter) ? nextDelimeter : ExtractDelimeter(expression, ref index, nextDelimeter, selfDelimeter));
                cells.Add(cell);
                
                curExpression.Clear();
            } while(index < expression.Length && expression[index] != selfDelimeter);

            // The terminating delimiter is consumed here so that a caller resumes after it.
            if(index < expression.Length && (expression[index] == CloseParenthesis || expression[index] == selfDelimeter))
            {
                index++;
            }
            return _merger.Merge(cells);
           
        }

        private static void CheckParenthesis(string expression)
        {
            if(string.IsNullOrEmpty(expression))
            {
                throw new ArgumentException("Loaded empty data");
            }
            // Each '(' adds one and each ')' subtracts one, so "f((x)" ends at 1 and is rejected.
            int depth = 0;
            foreach(char curChar in expression)
            {
                switch(curChar)
                {
                    case OpenParenthesis:
                        depth++;
                        break;
                    case CloseParenthesis:
                        depth--;
                        break;
                    case ' ':
                    case '\t':
                    case NewLine:
                        break;
                }
            }
            if(depth != 0)
            {
                throw new ArgumentException("Uneven parenthesis");
            }
        }

        private static bool ValidDelimeter(string cur, char delimeter, char selfDelimeter)
        {
            // A newline delimiter is treated as ')' for this test, so at the outermost level a ')'
            // also ends the text run.
            char realSelfDelimeter = selfDelimeter == CloseParenthesis || selfDelimeter == '\n' ? CloseParenthesis : selfDelimeter;
            // A '-' or ')' that arrives before any text counts as text, so a leading minus as in
            // "-3" stays with its number.
            if(cur.Length == 0 && (delimeter == '-' || delimeter == CloseParenthesis))
            {
                return true;
            }
            return !DelimeterIsOp(delimeter) && delimeter != OpenParenthesis && delimeter != realSelfDelimeter;
        }

        private static bool DelimeterIsOp(char delimeter)
        {
            return delimeter == '*' || delimeter == '/' || delimeter == '+' || delimeter == '-' || delimeter == '^';
        }

        private static char ExtractDelimeter(string expression, ref int index, char delimeter, char selfDelimeter)
        {
            // At the end of the input, or at a terminator, ')' is returned as the cell's operator,
            // marking the cell as the last one.
            if(index >= expression.Length || (expression[index] == CloseParenthesis || expression[index] == selfDelimeter))
            {
                return CloseParenthesis;
            }
            int end = index;
            char cur = delimeter;
            while(!DelimeterIsOp(cur) && end < expression.Length)
            {
                cur = expression[end++];
            }
            // If an operator was found, index moves past it. For example, with " *c" remaining,
            // end stops at 2 and index points at 'c'. If no operator exists, index rests on the
            // last character read.
            index = DelimeterIsOp(cur) ? end : end > index ? end - 1 : index;
            return cur;
        }
    }
}
