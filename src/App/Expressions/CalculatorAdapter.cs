/*
 * Evaluates expression text with a Syncfusion CalcEngine and wraps the outcome in a
 * CalculationResult. Both public entry points share one Calculate path. Literal constants are
 * answered without the engine; anything else goes to the engine, and its value is parsed as a
 * double. If the engine throws, the expression is evaluated again with library exceptions
 * suppressed to get error text, and a handler specific to the entry point maps that text to an
 * error or NaN. The engine's RethrowLibraryComputationExceptions flag is shared state that
 * GetErrorText changes and then sets back to true.
 */
using NormeRex.PlugIns.Expressions;
using Syncfusion.Calculate;
using System;

namespace App.Expressions
{
    internal class CalculatorAdapter : ICalculator
    {
        private readonly CalcEngine mEngine;
        private readonly ExpressionErrorClassifier mValidator;
        private readonly string mTrueValue;
        private readonly string mFalseValue;

        public CalculatorAdapter(CalcEngine engine, ExpressionErrorClassifier validator)
        {
            mEngine = engine ?? throw new ArgumentNullException(nameof(engine));
            mValidator = validator ?? throw new ArgumentNullException(nameof(validator));
            // Cached once so TryGetConstant can compare text against the engine's own boolean
            // strings without calling the engine on every evaluation.
            mTrueValue = Engine.ComputeTrue("");
            mFalseValue = Engine.ComputeFalse("");
        }

        public string ArgumentSeparator => CalcEngine.ParseArgumentSeparator.ToString();

        private CalcEngine Engine => mEngine;
        private ExpressionErrorClassifier Validator => mValidator;

        private string TrueValue => mTrueValue;
        private string FalseValue => mFalseValue;

        public CalculationResult CalculateArgument(string expression) => Calculate(expression, HandleArgumentError);

        /// <summary>
        /// Arguments report only divide-by-zero; any other error text becomes NaN rather than an
        /// error.
        /// </summary>
        private CalculationResult HandleArgumentError(string errorText)
        {
            if (!Validator.TryGetDivideByZeroError(errorText, out var error))
            {
                return CalculationResult.NaN();
            }
            return CalculationResult.Error(error);
        }

        public CalculationResult CalculateExpression(string expression) => Calculate(expression, HandleExpressionError);

        /// <summary>
        /// Unlike argument handling, any error the classifier recognizes is reported.
        /// </summary>
        private CalculationResult HandleExpressionError(string errorText)
        {
            if (!Validator.TryGetError(errorText, out var error))
            {
                return CalculationResult.NaN();
            }
            return CalculationResult.Error(error);
        }

        private CalculationResult Calculate(string expression, Func<string, CalculationResult> errorHandler)
        {
            if (TryGetConstant(expression, out var value))
            {
                return CalculationResult.Success(value);
            }

            try
            {

                // A non-numeric engine result, such as text, yields NaN instead of an error.
                return double.TryParse(GetValue(expression), out value) ?
                    CalculationResult.Success(value) : CalculationResult.NaN();
            }
            catch (Exception)
            {
                var errorText = GetErrorText(expression);

                return errorHandler.Invoke(errorText);
            }
        }

        private string GetErrorText(string expression)
        {
            try
            {
                // With rethrow suppressed, the engine returns its error text instead of throwing.
                // The finally block sets the flag back to true so later Calculate calls throw
                // again and reach their catch block.
                Engine.RethrowLibraryComputationExceptions = false;
                return GetValue(expression);
            }
            catch (Exception)
            {
                return StringHolder.Text;
            }
            finally
            {
                Engine.RethrowLibraryComputationExceptions = true;
            }
        }

        /// <summary>
        /// Checks run in order: the NAN literal, then the cached true and false strings (giving 1
        /// and 0), then a plain number, so "2.5" gives 2.5. Calculate calls the engine only when
        /// this returns false.
        /// </summary>
        private bool TryGetConstant(string text, out double result)
        {
            result = double.NaN;

            if (IsMatch("NAN"))
            {
                return true;
            }

            if (IsMatch(TrueValue))
            {
                result = 1;

                return true;
            }

            if (IsMatch(FalseValue))
            {
                result = 0;

                return true;
            }

            if (double.TryParse(text, out result))
            {
                return true;
            }

            return false;

            bool IsMatch(string candidate) => string.Equals(
                text, candidate, StringComparison.OrdinalIgnoreCase);
        }

        private string GetValue(string expression) => Engine.GetValueFromArg(expression);
    }
}
