/*
 * Wraps a Syncfusion calculator's ParseAndCompute in a try-pattern. A numeric result string is
 * parsed into value and returns true. Non-numeric results and ArgumentExceptions become
 * user-facing error messages, and the method returns false.
 */
using System;
using Syncfusion.Calculate;

namespace CurveFitSupport
{
    internal static class ExpressionEvaluatorExtensions
    {
        internal static bool TryEvaluateExpression(
            this CalcQuickBase calculator,
            string text,
            out string errorMessage,
            out double value)
        {
            var result = "";
            errorMessage = "";
            value = double.NaN;
            try
            {
                result = calculator.ParseAndCompute(text);
                if (NormeRex.CurveFits.Utility.UserDefinedEquation.IsStringDoubleNumeric(result))
                {
                    errorMessage = "";
                    value = double.Parse(result);
                    return true;
                }
                else
                {
                    // Non-numeric output is matched against the calculator's result strings, and
                    // anything unrecognised gets the generic message.
                    if (result == "TRUE" || result == "FALSE")
                    {
                        errorMessage = "Expression cannot be Boolean.";
                    }
                    else if (result == "#NAME?" || result == "invalid expression")
                    {
                        errorMessage = "Invalid expression.";
                    }
                    else if (result == "#DIV/0!")
                    {
                        errorMessage = "Expression cannot be evaluated (divide by zero error).";
                    }
                    else
                    {
                        errorMessage = "Expression cannot be evaluated.";
                    }
                }
            }
            catch (ArgumentException excptn)
            {
                // The exception text becomes a sentence by uppercasing its first letter and
                // appending a period, while exception types other than ArgumentException
                // propagate.
                errorMessage = (excptn.Message.CapitalizeFirst() + ".");
            }

            // Every failure path reaches this line, so value is NaN whenever false is returned.
            value = double.NaN;
            return false;
        }
    }
}
