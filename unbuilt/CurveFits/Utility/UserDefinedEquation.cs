using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Syncfusion.Calculate;

namespace CurveFits.Utility
{
    /// <summary>
    /// Utility functions for parsing, translating and performing syntax checks on user defined y equations.
    /// 
    /// Notes:  We use Syncfusion library for evaluating user defined equations.  This is licensed and tested.
    /// 
    /// </summary>
    public static class UserDefinedEquation
    {
        /// <summary>
        /// Regular expression that matches x/X, but not in square braces.  Remaining characters are unambigious
        /// variable names whereas [x] may have specific meaning.
        /// </summary>
        private const string xX = @"(?<=[^\w])(x|X)(?=[^]\w])|^(x|X)|(x|X)$";

        /// <summary>
        /// Prepare equation for use in curve fit.  Normalise x terms and replace all single letter coefficents
        /// with square-bracketed.
        /// </summary>
        /// <param name="equation">
        /// The user defined equation to prepare.
        /// </param>
        /// <returns>
        /// The prepared equation.
        /// </returns>
        public static string NormaliseXTerms(string equation)
        {
            // [X] is lowercased first so that it becomes the same name as bracketed and bare x
            // terms.
            equation = equation.Replace("[X]", "[x]");

            Regex r = new Regex(xX); // Define your regex rule
            return r.Replace(equation, "[x]");
        }


        /// <summary>
        /// Single letters are bracketed first, which turns a bare x into [x]. The x step then only
        /// has to normalise case and whatever remains.
        /// </summary>
        public static string PrepareEquation(string equation)
        {
            return NormaliseXTerms(ConvertSingleLetterCoefficientsToSquareBracketed(equation));
        }


        /// <summary>
        /// Count the number of coefficents identified in the given equation.  Includes square bracket and single
        /// letter coefficient syntax.
        /// </summary>
        /// <param name="equation">
        /// The equation to parse for the coefficient syntax.
        /// </param>
        /// <returns>
        /// The number of parameters.
        /// </returns>
        public static int CountCoefficients(string equation)
        {
            var coefficents = Coefficients(equation, false, true);
            int count = coefficents.Count();
            return count;
        }

        /// <summary>
        /// Convert single letter coefficients to square bracket wrapped for simple, regex-based parsing.
        /// </summary>
        /// <param name="equation">
        /// A string equation that may have prepared coefficients for use in regrssion.
        /// </param>
        /// <returns>
        /// The equation string that includes square bracket wrapped single letter coefficients.
        /// </returns>
        public static string ConvertSingleLetterCoefficientsToSquareBracketed(string equation)
        {
            //(?<=[^\p{L}\[]|^)     look behind for any character not within Unicode letter, not '[' or start of line
            //[\p{L}]               match any single single Unicode letter
            //(?=[^\p{L}\]]|$)      look ahead for any character not within Unicode letter, not ']' or end of line
            string pattern = @"(?<=[^\p{L}\[]|^)[\p{L}](?=[^\p{L}\]]|$)";
            // Only isolated single letters are wrapped. Multi-letter names and letters that are
            // already bracketed are left as they are. Example: "a*x+b" becomes "[a]*[x]+[b]".
            string result = Regex.Replace(equation, pattern, match => String.Format("[{0}]", match.ToString()));
            return result;
        }

        /// <summary>
        /// Retrieve the unique coefficents within the given equation block.
        /// </summary>
        /// <param name="equation">
        /// The equation bock to parse.
        /// </param>
        /// <param name="includeX">
        /// Whether to include 'X'/'x' terms.
        /// </param>
        /// <param name="convertSingleLetter">
        /// Whether to convert any single-letter coefficients into square bracket coefficient syntax.
        /// </param>
        /// <returns>
        /// The unique coefficients within the given equation block.
        /// </returns>
        public static IEnumerable<string> Coefficients(string equation, bool includeX = false, bool convertSingleLetter = true)
        {
            if (convertSingleLetter)
            {
                equation = ConvertSingleLetterCoefficientsToSquareBracketed(equation);
            }

            const string pattern = @"\[(.*?)\]";
            // The lazy match takes the shortest text between brackets, so "[a]+[b]" gives "a" and
            // "b" rather than one long name. Distinct then drops names that appear more than once.
            var allCoeffs = Regex.Matches(equation, pattern).Cast<Match>().Select(m => m.Groups[1].ToString());
            var uniqueCoeffs = allCoeffs.Distinct();
            if (includeX)
            {
                return uniqueCoeffs;
            }
            var removedX = uniqueCoeffs.Where(c => !IsX(c));
            return removedX;
        }


        /// <summary>
        /// Whether the given string is equivalent to the desired x variable name, case insensitive.
        /// </summary>
        /// <param name="c">
        /// The candidate string to check.
        /// </param>
        /// <returns>
        /// TRUE if the string matches the desired x variable name, otherwise FALSE.
        /// </returns>
        private static bool IsX(string c)
        {
            return c == "x" || c == "X";
        }

        /// <summary>
        /// Perform a syntax check on the given equation.  The number of parameters required in equation can be
        /// optionally specified.  Also, we can optionally insist that the 'x' term must be included and whether
        /// or not to include coefficients w/in expression.
        /// </summary>
        /// <param name="equation">
        /// The equation to syntax check.
        /// </param>
        /// <param name="requireX">
        /// Whether an 'x' term should be required to be included in this equation.
        /// </param>
        /// <param name="allowCoefficients">
        /// Whether to allow coefficient terms to be included in the equation.
        /// </param>
        /// <returns>
        /// Any error message from the syntax check or nothing (i.e. the empty string) if there is no syntax issue.
        /// </returns>
        public static string SyntaxCheck(string equation, bool requireX = true, bool allowCoefficients = true)
        {
            string specialCaseError;
            // These patterns are checked first because the evaluator does not reject them itself.
            if(!SpecialCaseSyntaxErrorChecks(equation, out specialCaseError))
                return specialCaseError;

            // allCoeffs includes the x terms, and convertSingleLetter is false because
            // PrepareEquation has already bracketed single letters.
            string preparedEquation = PrepareEquation(equation);
            var allCoeffs = Coefficients(preparedEquation, true, false);
           
            if (requireX)
            {
                var coeffArray = allCoeffs as string[] ?? allCoeffs.ToArray();
                if (!coeffArray.Any(IsX))
                {
                    return "Missing x term.";
                }
                
                // When x is the only bracketed name, nothing is left for the fit to estimate.
                if (coeffArray.Count() == 1)
                {
                    return "No coefficients to calculate.";
                }
            }

            // The evaluator is disposed after each check, so coefficient values set here do not
            // carry over between equations.
            using (var calculate = new CalcQuickBase())
            {
                if (allowCoefficients)
                {
                    string errorString;
                    // Without coefficient values the evaluator reports unknown names. When
                    // coefficients are not allowed this step is skipped, and any coefficient then
                    // surfaces as an "Unknown key:" exception further down.
                    if (!PrepareAndCheckCoefficients(preparedEquation, calculate, out errorString))
                        return errorString;
                }

                try
                {
                    var result = calculate.ParseAndCompute(preparedEquation);
                    // The evaluator returns some failures as result strings rather than
                    // exceptions, so those strings are matched here.
                    switch (result) // For some reason, Syncfusion doesn't throw an error for non-numerics
                    {
                        case "TRUE":
                        case "FALSE":
                            return "Expression cannot be Boolean.";
                        case "#NAME?":
                        case "invalid expression":
                            return "Invalid expression.";
                    }

                    // This parse uses the current culture.
                    var isNumeric = IsStringDoubleNumeric(result);
                    if (!isNumeric)
                    {
                        return "Expression cannot be evaluated.";
                    }
                }
                catch (ArgumentException e)
                {
                    string syntaxException = e.Message;
                    if (!allowCoefficients)
                    {
                        if (syntaxException.StartsWith("Unknown key:"))
                        {
                            return "A coefficient cannot be used here.";
                        }
                    }
                    
                    // Report the x term as the user wrote it when it was not given as [X]
                    if (syntaxException.Contains("[X]") && !equation.Contains("[X]"))
                    {
                        syntaxException = syntaxException.Replace("[X]", "x");
                    }

                    // The evaluator's message is passed on with a capital letter and a full stop
                    // added.
                    return syntaxException.FirstCharToUpper() + ".";
                }
            }

            return "";
        }

        /// <summary>
        /// Perform checks on the coefficients included in the preparedEquation.
        /// </summary>
        /// <param name="preparedEquation">
        /// The equation to do checks on, most notably the coefficients within it.
        /// </param>
        /// <param name="calculate">
        /// CalClc (from Syncfusion library) instance that is referenced in various places.
        /// </param>
        /// <param name="errorMessage">
        /// An message that describes any issues with the coefficients in the provided equation.
        /// </param>
        /// <returns>
        /// A boolean value indicating whether the provided equation was syntactically valid for the
        /// supplied parameters.
        /// </returns>
        private static bool PrepareAndCheckCoefficients(string preparedEquation, CalcQuickBase calculate, out string errorMessage)
        {
            // Names are given without x, so x is handled separately in SetAllCoeffsValue.
            var allCoeffs = Coefficients(preparedEquation, false, false).ToArray(); // Avoid coefficents listed twice
            if (allCoeffs.Contains("y") || allCoeffs.Contains("Y"))
            {
                errorMessage = string.Format("Y cannot be used in curve equation.");
                return false;
            }

            foreach (var coefficent in allCoeffs)
            {
                // Each name must be made only of letters or digits. Anything else inside the
                // brackets is rejected here, before evaluation.
                if (!(coefficent.All(char.IsLetterOrDigit)))
                {
                    errorMessage = string.Format(
                        "[{0}] is invalid. Coefficient name should contain only alphanumeric characters.", coefficent);
                    return false;
                }
            }


            // Every coefficient and x is set to 1 so that the trial evaluation has a value for
            // each name.
            SetAllCoeffsValue(calculate, allCoeffs, "1");
            errorMessage = "";
            return true;
        }


        /// <summary>
        /// Whether the given regular expression matches the equation, ignoring case.
        /// </summary>
        /// <param name="regEx">
        /// The regular expression to match.
        /// </param>
        /// <param name="equation">
        /// The equation to search.
        /// </param>
        /// <param name="matchValue">
        /// The text of the first match, or the empty string if there is none.
        /// </param>
        /// <returns>
        /// TRUE if the expression matched, otherwise FALSE.
        /// </returns>
        private static bool IsRegExMatch(string regEx, string equation, out string matchValue)
        {
            Regex r = new Regex(regEx, RegexOptions.IgnoreCase);
            Match m = r.Match(equation);
            matchValue = m.Value;
            return m.Success;
        }

        /// <summary>
        /// Check the equation for simple, common syntax errors that the Syncfusion library won't pick up.
        /// </summary>
        /// <param name="equation">
        /// The equation to syntax check.
        /// </param>
        /// <param name="error">
        /// An error message for any syntax errors found in the supplied equation.
        /// </param>
        /// <returns>
        /// A boolean value indicating whether the supplied equation is syntactically valid.
        /// </returns>
        private static bool SpecialCaseSyntaxErrorChecks(string equation, out string error)
        {
            const string anySingleQuotedExpressionInsideSquareBrackets = @"\['.+'\]";
            if (IsRegExMatch(anySingleQuotedExpressionInsideSquareBrackets, equation, out error))
            {
                error = string.Format(
                    @"{0} is not a valid coefficient name.  Coefficient names should not include quotation marks inside square brackets.", error);
                return false;
            }

            // This catches two bracket groups placed side by side with no operator, spaces allowed
            // between them.
            const string bracketsPostfixAndPrefix = @"\) *\(";  // Pick errors like '(x+(3)(x-6))'
            if (IsRegExMatch(bracketsPostfixAndPrefix, equation, out error))
            {
                error = string.Format(
                    @"Unexpected opening bracket immediately after closing bracket. i.e. {0} is invalid.  Please insert operator in between these brackets.", error);
                return false;
            }

            error = "";
            return true;
        }

        public static string SyntaxCheckEstimatable(string estimatable)
        {
            // A plain en-US number with no sign, group separator or exponent is accepted without
            // parsing it as an expression.
            if (IsStringEnUsNumberWithNoGroupSeparator(estimatable))
                return "";  // It's a number so always allowed

            // Estimatables need no x term, and coefficients are rejected in them.
            return SyntaxCheck(estimatable, false, false);
        }

        /// <summary>
        /// Set the value of the contained coefficents to the given value.
        /// </summary>
        /// <param name="calculate">
        /// The object that carries out the calculations using the coefficients.
        /// </param>
        /// <param name="coeffs">
        /// A list of coefficients that should have the given value.
        /// </param>
        /// <param name="value">
        /// The value that all the coefficients and original 'x' should be set to.
        /// </param>
        private static void SetAllCoeffsValue(CalcQuickBase calculate, string[] coeffs, string value)
        {
            foreach (var coeff in coeffs)
            {
                calculate[coeff] = value;
            }
            calculate["x"] = value;
        }

        /// <summary>
        /// Carry out a syntax check on the supplied equations.  Reports individual syntax errors per equation.
        /// </summary>
        /// <param name="equations">
        /// The set of equations to syntax check.
        /// </param>
        /// <returns>
        /// An enumerable of strings with individual syntax errors against each of the provided equations.
        /// </returns>
        public static IEnumerable<String> SyntaxCheck(string[] equations)
        {
            for (var i = 0; i < equations.Length; i++)
            {
                var eq = equations[i];
                var result = SyntaxCheck(eq);
                if (!string.IsNullOrEmpty(result))
                {
                    // Numbering starts at 1, and equations that pass produce no entry. The
                    // sequence is lazy, so the checks run as it is enumerated.
                    yield return string.Format("{0}: {1} - {2}",  i + 1, eq, result);
                }
            }
        }

        /// <summary>
        /// Whether the given string can be parsed into a double type successfully.
        /// </summary>
        /// <param name="result">
        /// The string to determine whether its valid double or not.
        /// </param>
        /// <returns>
        /// TRUE if the given string can be parsed as a double, otherwise FALSE.
        /// </returns>
        private static bool IsStringDoubleNumeric(string result)
        {
            double dummy;
            var success = double.TryParse(result, out dummy);
            return success;
        }

        private static bool IsStringEnUsNumberWithNoGroupSeparator(string s)
        {
            // From ULM-529 Do quick check to see if the constants is a number.  If it is, it's valid
            //   so QuickCalc would compute it as a constant.
            // Define culture specific to how QuickCalc parses numbers
            CultureInfo cultureNfI = new CultureInfo("en-US", false) { NumberFormat = { NumberGroupSeparator = "" } };

            double d;
            // NumberStyles.None accepts digits only, so "1.5", "-1" and "1e3" are all rejected
            // here.
            if (double.TryParse(s, NumberStyles.None, cultureNfI, out d))
            {
                return true;
            }

            return false;
        }

        public static string DoubleAsDecimalString(Double d)
        {
            var numberNfi = (NumberFormatInfo) CultureInfo.CurrentCulture.NumberFormat.Clone();
            // The currency group separator is blanked, but number formatting uses the number group
            // separator, so grouping is still decided by the culture.
            numberNfi.CurrencyGroupSeparator = string.Empty;

            // Use decimal to convert because doubles without fractional part convert to "1E+05" instead of "100000"
            string result;
            try
            {
                result = Convert.ToDecimal(d).ToString(numberNfi);
            }
            catch (OverflowException)
            {
                // NaN, infinity and values beyond the decimal range are formatted as doubles
                result = d.ToString(numberNfi);
            }
            return result;
        }
    }
}
