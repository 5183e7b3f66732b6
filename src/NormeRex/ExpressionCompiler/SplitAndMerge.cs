/*
 * Static entry point that passes an expression string and its variable map to
 * ExpressionParser2.ParseExpression and returns the expression tree it builds.
 */
using System.Linq.Expressions;
using ExpressionParsing;

namespace NormeRex.ExpressionCompiler
{
    public class SplitAndMerge
    {
        public SplitAndMerge()
        { }

        public static Expression Parse(string expression, ExpressionVariables variables)
        {
            return ExpressionParser2.ParseExpression(expression, variables);
        }
    }
}
