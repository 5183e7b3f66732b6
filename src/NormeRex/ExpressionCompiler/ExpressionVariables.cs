/*
 * Maps each variable name to one element of a single double[] parameter named "variables", by its
 * position in the name list. A compiled expression reads variable i from array index i, so callers
 * must pass values in the same order as the names. With names x and y, for example, y reads
 * variables[1].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace NormeRex.ExpressionCompiler
{
    public class ExpressionVariables
    {
        readonly ParameterExpression paramVars;
        readonly Dictionary<string, IndexExpression> variablesDict = new Dictionary<string, IndexExpression>();

        public ExpressionVariables(IEnumerable<string> variableNames)
        {
            string[] rawVariableNames = variableNames.ToArray();

            var variablesArray  = Expression.Parameter(typeof(double[]), "variables");

            int featuresCount =  rawVariableNames.Count();

            // Each element access uses a constant index, so the positions are fixed when the
            // expression is built.
            var features = Enumerable.Range(0, featuresCount)
                                     .Select(i =>
                                                 Expression.ArrayAccess(variablesArray, Expression.Constant(i)))
                                     .ToArray();

            for(int i = 0; i < featuresCount; i++)
            {
                // Dictionary.Add throws when two variable names repeat.
                this.variablesDict.Add(rawVariableNames[i], features[i]);
            }

            paramVars = variablesArray;
        }

        /// <summary>
        /// The lambda built from parsed expressions must take this same parameter for the array
        /// accesses to bind.
        /// </summary>
        public ParameterExpression ParamCoeffsArray
        {
            get { return paramVars; }
        }

        public Expression GetExpressionVariable(string variableName)
        {
            IndexExpression expression;

            // The lookup is case-sensitive under the default string comparer, and an unknown name
            // throws ArgumentException.
            if(!this.variablesDict.TryGetValue(variableName, out expression))
            {
                throw new ArgumentException("Cannot find a variable with name: " + variableName);
            }

            return expression;
        }
    }
}
