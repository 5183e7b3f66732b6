/*
 * Picks which parser node handles one token of an expression string, judging by the token text and
 * the character that ended it. The main constructor chooses, in this order, an argument-list node,
 * a negated node, a function-call node or a constant/variable node, and keeps it in _node. Parse
 * then hands the work to that node's ParseExpression override. ArgumentListParser's implicit
 * constructor calls the parameterless one, so its _node is itself and its own override runs.
 * Function argument counts come from the bracketed text that starts one character before
 * mergeIndex, split on the current culture's list separator.
 */
#region

using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using NormeRex.ExpressionCompiler;

#endregion

namespace ExpressionParsing
{
    internal class ExpressionParser
    {
        /// <summary>
        /// The object Parse forwards to: either this instance or a subclass instance built by the
        /// main constructor.
        /// </summary>
        private readonly ExpressionParser _node;

        //constructor used by derived nodes
        public ExpressionParser()
        {
            // Pointing at itself makes Parse reach the subclass override; without this, _node
            // would stay null and Parse would throw.
            _node = this;
        }

        //main constructor
        internal ExpressionParser(string fullExpression, int mergeIndex, string expression, char mergeChar)
        {
            // An empty token ended by '(' is a grouping bracket with no function name in front of
            // it.
            if(expression.Length == 0 && mergeChar == '(')
            {
                _node = CreateBracketParser();
                return;
            }
            
            // The minus test runs before the function lookup, so "-sin" goes down the negated path
            // and never reaches the plain function path.
            if(expression.StartsWith("-"))
            {
                _node = CreateNegatedParser(fullExpression, mergeIndex, expression);
                return;
            }

            if(ExpressionParser2.IsKnownFunction(expression))
            {
                _node = CreateFunctionParser(fullExpression, mergeIndex, expression);
                return;
            }
            
            _node = CreateConstantOrVariableParser(expression);
        }

        ////////////////////////////////////////
        public static int CountArguments(string expression)
        {
            // The "()" test must come first, because the split below would count one argument for
            // an empty list.
            if(expression.StartsWith("()")) //empty argument list
            {
                return 0;
            }

            // Only separators at the outer bracket level count: "(a,b,(c,d))" reduces to "a,b,"
            // and gives 2 + 1 = 3 arguments.
            return BracketHelpers.GetStringAtBracketLevel(expression).Count(c => c == ListSeparatorChar) + 1;
        }

        public static char ListSeparatorChar
        {
            get //list separator of the current culture
            {
                // The argument separator therefore changes with CurrentCulture, and a separator
                // longer than one character is rejected with an exception.
                var numberSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                if(numberSeparator.Length != 1)
                {
                    throw new NotImplementedException();
                }
                return numberSeparator[0];
            }
        }

        /// <summary>
        /// mergeIndex is passed by ref so the chosen node can move it past the text it consumes.
        /// </summary>
        public Expression Parse(string fullExpression, ref int mergeIndex, ExpressionVariables variables)
        {
            return _node.ParseExpression(fullExpression, ref mergeIndex, variables);
        }

        /// <summary>
        /// The base version throws, so only nodes that override this method can be parsed.
        /// </summary>
        protected virtual Expression ParseExpression(string fullExpression, ref int mergeIndex,
            ExpressionVariables variables)
        {
            throw new NotImplementedException();
        }

        private ExpressionParser CreateBracketParser()
        {
            return new ArgumentListParser();
        }

        private ExpressionParser CreateNegatedParser(string fullExpression, int mergeIndex, string expression)
        {
            FunctionSignature function = FindNegatedFunction(fullExpression, mergeIndex, expression);
            return new NegatedExpressionParser(expression, function);
        }

        private ExpressionParser CreateFunctionParser(string fullExpression, int mergeIndex, string expression)
        {
            // The text from mergeIndex - 1 must begin with '(' unless it begins with "()";
            // otherwise GetStringAtBracketLevel throws.
            int numParams = CountArguments(fullExpression.Substring(mergeIndex - 1));

            FunctionSignature function = ExpressionParser2.FindFunction(expression, numParams);

            // A null result means the name is known but has no overload taking numParams
            // arguments.
            if(function != null)
                return new FunctionCallParser(function, numParams);

            throw new ArgumentException(
                $"Incorrect number of arguments in call to function {expression} ({numParams} arguments provided");
        }

        private ExpressionParser CreateConstantOrVariableParser(string expression)
        {
            return new ConstantOrVariableParser(expression);
        }

        private FunctionSignature FindNegatedFunction(string fullExpression, int mergeIndex, string expression)
        {
            // For "-sin" this looks up "sin", using the same bracketed argument count as an
            // un-negated call.
            string potentialFunction =
                expression.Substring(1); //If the string is -x, we want to look for the exp "x"
            if(ExpressionParser2.IsKnownFunction(potentialFunction))
            {
                int numParams = CountArguments(fullExpression.Substring(mergeIndex - 1));
                return ExpressionParser2.FindFunction(potentialFunction, numParams);
            }
            // Null is passed on to NegatedExpressionParser when the text after the minus is not a
            // known function.
            return null;
        }
    }

    internal class ArgumentListParser : ExpressionParser
    {
        protected override Expression ParseExpression(string fullExpression, ref int mergeIndex,
            ExpressionVariables variables)
        {
            // ')' is the character that ends the cells of this bracketed group.
            return ExpressionParser2.ParseCells(fullExpression, ref mergeIndex, variables, ')');
        }
    }
}
