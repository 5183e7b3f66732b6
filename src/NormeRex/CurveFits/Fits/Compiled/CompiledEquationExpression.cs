/*
 * Wraps a user-typed curve equation as a compiled function of its coefficients and x. The
 * constructor optionally translates the text from invariant culture, prepares it, and then
 * validates and compiles it through GetCompiledEquationExpression, throwing on any error. Evaluate
 * builds the input array with GetIntermediates, which slots x among the coefficient values in the
 * order the compiled expression expects, and then calls the compiled delegate. CompilationResult
 * carries either the compiled pieces or an error message between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Extreme.Mathematics;

using NormeRex.CurveFits.Utility;
using NormeRex.ExpressionCompiler;

namespace NormeRex.CurveFits.Fits.Compiled
{
    public class CompiledEquationExpression
    {
        /// <summary>
        /// Input names in the order the compiled delegate reads its array; GetIntermediates expects
        /// them to be the coefficient names plus one extra entry for x.
        /// </summary>
        private readonly List<string> _compiledVariableNames;
        private readonly Func<double[], double> _compiledExpression;
        private readonly string[] _coefficients;

        public CompiledEquationExpression(string equation, bool invariantExpressions, bool inTermsOfX = true)
        {
            // Translation runs first, so preparation, validation and compilation all see the
            // translated text.
            if (invariantExpressions)
            {
                equation = CultureTranslationHelpers.TranslateFromInvariantToCurrent(equation);
            }

            equation = UserDefinedEquation.PrepareEquation(equation, inTermsOfX);
            var logBaseExpression = GetCompiledEquationExpression(equation, inTermsOfX);
            var errorMsg = logBaseExpression.ErrorMessage;
            if (errorMsg != null)
            {
                // Any validation or compile error surfaces as an exception, so a constructed
                // instance always holds a compiled delegate and coefficient names.
                throw new ArgumentException(@"Error in equation expression: " + equation + @" :- " + errorMsg);
            }
            _coefficients = logBaseExpression.Coefficients.ToArray();
            _compiledExpression = logBaseExpression.CompiledExpression;
            _compiledVariableNames = logBaseExpression.CompiledVariableNames;
        }

        /// <summary>
        /// Checks the string as given, without the culture translation or PrepareEquation step that
        /// the constructor applies.
        /// </summary>
        public static bool IsEquationValid(string equation, bool inTermsOfX = true) => GetCompiledEquationExpression(equation, inTermsOfX).ErrorMessage == null;

        private static CompilationResult GetCompiledEquationExpression(string equation, bool inTermsOfX)
        {
            var coefficients = UserDefinedEquation.Coefficients(equation, inTermsOfX, false, true);
            var length = coefficients.Count();
            if (length == 0)
                return new CompilationResult("The curve equation must contain at least one coefficient to compute.");

            // The two coefficient lists differ only in the third argument; when both have the same
            // count, the equation is rejected as not referencing x.
            if (UserDefinedEquation.Coefficients(equation, inTermsOfX, true, true).Count() == length)
                return new CompilationResult("The curve equation must reference x.");

            var errorMsg = UserDefinedEquation.Compile(equation, out var expressionBaseCompiled, out var variableNames);
            if (errorMsg != null)
                return new CompilationResult(@"Error in equation expression: " + equation + @" :- " + errorMsg);

            return new CompilationResult(expressionBaseCompiled, variableNames, coefficients);
        }

        private List<string> CompiledVariableNames => _compiledVariableNames;
        private Func<double[], double> CompiledExpression => _compiledExpression;
        public string[] Coefficients => _coefficients;

        public int ParameterIndexFromCoefficientName(string name)
        {
            // Returns the position of the first exact match, or -1 when the name is not a
            // coefficient.
            return Array.FindIndex(Coefficients, c => c == name);
        }

        public double Evaluate(Vector<double> coefficientValues, double x)
        {
            return Evaluate(coefficientValues.ToArray(), x);
        }

        public double Evaluate(double[] coefficientValues, double x)
        {
            var intermediates = GetIntermediates(coefficientValues, x);
            return CompiledExpression(intermediates);
        }

        private double[] GetIntermediates(double[] coefficientValues, double x)
        {
            return GetIntermediates(Coefficients, coefficientValues, CompiledVariableNames, x);
        }

        /// <summary>
        /// Example: coefficients [a,b] with variable names [a,x,b] give [a, x, b], because the
        /// mismatch at i=1 puts x there and shifts b right by one. Names [a,b,x] have no mismatch
        /// and give [a, b, x], with x appended.
        /// </summary>
        private static double[] GetIntermediates(string[] coefficients, double[] coefficientValues, List<string> variableNames, double x)
        {
            // The parameter names should be the same and in the same order as the user defined equation variables
            // But just in case they're not, this makes sure coefficient values are matched correctly
            var variablesLength = variableNames.Count;
            var coefficientsLength = coefficients.Length;
            var intermediates = new double[variablesLength];
            var coefficientDiff = 0;
            for (var i = 0; i < coefficientsLength; i++)
            {
                // A mismatch marks the slot where x sits; later coefficient values are written one
                // place further right.
                if (coefficients[i] != variableNames[i + coefficientDiff])
                {
                    intermediates[i] = x;
                    coefficientDiff++;
                    // Only one extra name, the x variable, can be absorbed, so a second mismatch
                    // means the two name lists do not line up.
                    if (coefficientDiff > 1)
                        throw new CurveFitException("Too many differences in variable names");
                }
                intermediates[i + coefficientDiff] = coefficientValues[i];
            }

            // With no mismatch, x is taken to be the last input, at index coefficientsLength.
            if (coefficientDiff == 0)
                intermediates[coefficientsLength] = x;

            return intermediates;
        }

        /// <summary>
        /// Holds either a success (delegate, input names, coefficients) or an error message; the
        /// error constructor leaves the other properties null, so callers check ErrorMessage first.
        /// </summary>
        private class CompilationResult
        {
            private readonly Func<double[], double> _compiledExpression;
            private readonly List<string> _compiledVariableNames;
            private readonly IEnumerable<string> _coefficients;
            private readonly string _errorMessage;

            public CompilationResult(Func<double[], double> compiledExpression, List<string> compiledVariableNames, IEnumerable<string> coefficients)
            {
                _compiledExpression = compiledExpression;
                _compiledVariableNames = compiledVariableNames;
                _coefficients = coefficients;
                _errorMessage = null;
            }

            public CompilationResult(string errorMessage)
            {
                _errorMessage = errorMessage;
            }

            public Func<double[], double> CompiledExpression => _compiledExpression;
            public List<string> CompiledVariableNames => _compiledVariableNames;
            public IEnumerable<string> Coefficients => _coefficients;
            public string ErrorMessage => _errorMessage;
        }
    }
}
