/*
 * Static helpers that handle user-typed curve equations through a bracketed-name form such as
 * "[a]*[x]+[b]". Regex passes remove spaces and bracket single-letter names and the x variable,
 * and Coefficients pulls out the distinct bracket contents. SyntaxCheck first rewrites the
 * equation this way, then assigns placeholder values to every name in a Syncfusion CalcQuickBase
 * and judges the equation by the string that ParseAndCompute returns. Compile runs the same
 * preparation and turns the result into a delegate taking a double array. Each syntax check also
 * sets the static CalcEngine.ParseArgumentSeparator from the current thread's culture, which every
 * calc engine reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using CurveFitSupport;
using NormeRex.CurveFits.Estimates;
using NormeRex.ExpressionCompiler;
using Syncfusion.Calculate;

namespace NormeRex.CurveFits.Utility {
    public static class UserDefinedEquation {
        public static string NormaliseXTerms(string equation) {
            return NormaliseTerms(equation, "X");
        }

        public static string NormaliseYTerms(string equation) {
            return NormaliseTerms(equation, "Y");
        }

        /// <summary>
        /// Brackets each standalone x or X (for upper "X") as the lowercase "[x]". An existing
        /// "[X]" is lowered first. Inside the string the regex needs a non-word character before
        /// the letter and a character after it that is neither a word character nor "]", so "[x]"
        /// and "x1" in "2*x1" stay unchanged. At the very start or end of the string the letter is
        /// bracketed without checking its neighbour. Example: "2*X+x1" becomes "2*[x]+x1".
        /// </summary>
        public static string NormaliseTerms(string equation, string upper) {
            var lower = upper.ToLowerInvariant();
            equation = equation.Replace("[" + upper + "]", "[" + lower + "]");
            var xTerm = new Regex(@"(?<=[^\w])(" + lower + "|" + upper + @")(?=[^]\w])|^(" + lower + "|" + upper + @")|(" + lower + "|" + upper + @")$");
            return xTerm.Replace(equation, "[" + lower + "]");
        }

        /// <summary>Prepare equation string for evaluation by replacing single letter coefficients with bracketed coefficients.</summary>
        public static string PrepareEquation(string equation, bool inTermsOfX = true) {
            // Spaces are removed first so the lookarounds below see operators directly next to
            // names; for example "a*X + b" becomes "a*X+b", then "[a]*[X]+[b]", then
            // "[a]*[x]+[b]".
            equation = equation.Replace(" ", "");
            var result = ConvertSingleLetterCoefficientsToSquareBracketed(equation);
            return inTermsOfX ? NormaliseXTerms(result) : NormaliseYTerms(result);
        }

        public static int CountCoefficients(string equation) {
            // Uses the Coefficients defaults: single letters are bracketed, x and X are left out,
            // and Distinct is case-sensitive, so "[a]" and "[A]" count as two.
            return Coefficients(equation).Count();
        }

        public static string ConvertSingleLetterCoefficientsToSquareBracketed(string equation) {
            // Brackets each lone letter that is not next to another letter or a bracket, so
            // "a*x+exp(b)" becomes "[a]*[x]+exp([b])" and multi-letter function names are left
            // alone.
            return ConvertRegExReferenceToSquareBracketed(equation, @"\p{L}");
        }

        public static string ConvertAlphaReferenceToSquareBracketed(string equation, string reference) {
            // The reference must have no letter or "[" before it and no letter or "]" after it, so
            // names already in brackets are not bracketed again.
            var xTerm = "(?<!\\p{L}|\\[)" + reference + "(?!\\p{L}|\\])";
            return ConvertRegExReferenceToSquareBracketedSub(equation, xTerm);
        }

        public static string ConvertReferencesToSquareBracketed(string equation, IEnumerable<string> references) {
            // Joins the names into one regex alternation; for example "k1" and "k2" give
            // "(k1|k2)".
            var joinedReferences = "(" + string.Join("|", references) + ")";
            return ConvertAlphaReferenceToSquareBracketed(equation, joinedReferences);
        }

        public static string ConvertRegExReferenceToSquareBracketed(string equation, string referenceRegExTerm) {
            // The term is also placed inside negated character classes, so it has to be something
            // valid there, such as \p{L}.
            var xTerm = @"(?<=[^" + referenceRegExTerm + @"\[]|^)" + referenceRegExTerm + @"(?=[^" + referenceRegExTerm + @"\]]|$)";
            return ConvertRegExReferenceToSquareBracketedSub(equation, xTerm);
        }

        private static string ConvertRegExReferenceToSquareBracketedSub(string equation, string regExReferenceTerm) {
            var xTerm = new Regex(regExReferenceTerm, RegexOptions.IgnoreCase);
            // Matching ignores case, and every match is wrapped in square brackets as it stands.
            return xTerm.Replace(equation, m => "[" + m + "]");
        }

        public static IEnumerable<string> Coefficients(string equation, bool inTermsOfX = true, bool includeXorYTerm = false, bool convertSingleLetter = true) {
            if (convertSingleLetter) {
                equation = ConvertSingleLetterCoefficientsToSquareBracketed(equation);
            }
            // The lazy .*? stops at the first "]", so "[a]*[b]" yields "a" and "b" rather than
            // "a]*[b".
            var regex = @"\[(.*?)\]";
            var matches = Regex.Matches(equation, regex);
            var result = matches.Cast<Match>().Select(m => m.Groups[1].ToString()).Distinct();
            if (includeXorYTerm) {
                return result;
            }
            // With inTermsOfX the x variable is dropped; otherwise the y variable is dropped
            // instead and x stays in the list.
            return inTermsOfX ? result.Where(s => !(IsXTerm(s))) : result.Where(s => !(IsYTerm(s)));
        }

        private static bool IsXTerm(string s) {
            return s == "x" || s == "X";
        }

        private static bool IsYTerm(string s) {
            return s == "y" || s == "Y";
        }

        /// <summary>Check syntax of user equation.</summary>
        /// <param name="equation">Equation to be syntax checked.</param>
        /// <returns>Returns empty string if all okay, returns error message otherwise.</returns>
        public static string SyntaxCheck(string equation, bool requireX = true, bool allowCoefficients = true, List<Tuple<string, string>> variables = null) {
            string error;
            if (!SyntaxErrorQuickScan(equation, out error)) {
                return error;
            }
            // convertSingleLetter is false on the next line because PrepareEquation has already
            // bracketed the names, and x is included so the x check below can see it.
            var equationPreppedForCalcEvaluation = PrepareEquation(equation);
            var coefficients = UserDefinedEquation.Coefficients(equationPreppedForCalcEvaluation, true, true, false);
            if (requireX) {
                var coefficientsArray = coefficients.ToArray();
                // must contain x
                if (!coefficientsArray.Any(IsXTerm)) {
                    return "Missing x term.";
                }
                // A list holding only x means the equation has nothing to fit.
                if (coefficientsArray.Count() == 1) {
                    return "No coefficients to calculate.";
                }
            }
            using (var calc = new CalcQuickBase()) {
                // Takes the first character of the culture's list separator, for example ";" where
                // "," is the decimal mark, so function arguments parse the way the user typed
                // them.
                CalcEngine.ParseArgumentSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator[0];
                if (allowCoefficients) {
                    // Every coefficient and x get the value "1", so a formula that is otherwise
                    // valid evaluates to a number.
                    if (!ReplaceCoefficientsWithDummies(equationPreppedForCalcEvaluation, calc, out string errorMessage)) {
                        return errorMessage;
                    }
                }
                if (variables != null) {
                    foreach (var v in variables) {
                        // Runs after the placeholders, so a variable with a coefficient's name
                        // replaces its "1".
                        calc[v.Item1] = v.Item2;
                    }
                }
                try {
                    var calcResult = calc.ParseAndCompute(equationPreppedForCalcEvaluation);
                    if (calcResult == "TRUE" || calcResult == "FALSE") {
                        return "Expression cannot be Boolean.";
                    }
                    if (calcResult == "#NAME?" || calcResult == "invalid expression") {
                        return "Invalid expression.";
                    }
                    // A division by zero can come from the placeholder values alone, for example
                    // "[a]/([b]-1)" with [b]=1, so other values are tried before the equation is
                    // rejected.
                    if (calcResult != "#DIV/0!") {
                        if (!IsStringDoubleNumeric(calcResult)) {
                            return "Expression cannot be evaluated.";
                        }
                    } else if (!AttemptCoefficientSubstitutionWithNumbers(calc, equationPreppedForCalcEvaluation, coefficients, 10)) {
                        return "Expression cannot be evaluated (divide by zero error).";
                    }
                } catch (ArgumentException ex) {
                    var message = ex.Message;
                    if (!allowCoefficients) {
                        // Without placeholders a coefficient name is an unknown key to the engine,
                        // and this message is reported in terms the user understands.
                        if (message.StartsWith("Unknown key:")) {
                            return "A coefficient cannot be used here.";
                        }
                    }
                    if (message.Contains("[X]")) {
                        // The prepared text uses bracketed x, so the message shows plain x unless
                        // the user typed "[X]" themselves.
                        if (!equation.Contains("[X]")) {
                            message = message.Replace("[X]", "x");
                        }
                    }
                    return message.CapitalizeFirst() + ".";
                }
            }
            return "";
        }

        private static bool AttemptCoefficientSubstitutionWithNumbers(CalcQuickBase calc, string equationPreppedForCalcEvaluation, IEnumerable<string> coefficients, int attempts) {
            // Turns the sequence into an array once, so the deferred Coefficients query is not run
            // again on each attempt.
            var coefficientsArray = coefficients as string[] ?? coefficients.ToArray();
            // Stops at the first attempt that gives a number; with attempts at zero or below it
            // returns false without evaluating.
            for (; attempts > 0; attempts--) {
                if (AttemptCoefficientSubstitutionWithNumbers(calc, equationPreppedForCalcEvaluation, coefficientsArray)) {
                    return true;
                }
            }
            return false;
        }

        private static bool AttemptCoefficientSubstitutionWithNumbers(CalcQuickBase calc, string equationPreppedForCalcEvaluation, IEnumerable<string> coefficients) {
            // Each attempt draws fresh values from NextFullRangeDouble and writes them in the
            // invariant culture so the engine reads them with a "." decimal mark.
            var random = new Random();
            foreach (var c in coefficients) {
                calc[c] = random.NextFullRangeDouble().ToString(CultureInfo.InvariantCulture);
            }
            return IsStringDoubleNumeric(calc.ParseAndCompute(equationPreppedForCalcEvaluation));
        }

        private static bool ReplaceCoefficientsWithDummies(string equationPreppedForCalcEvaluation, CalcQuickBase calc, out string errorMessage) {
            // x is excluded here, but y is not, which lets the check below catch a y term.
            var coefficients = Coefficients(equationPreppedForCalcEvaluation, true, false, false).ToArray();
            if (coefficients.Contains("y") || coefficients.Contains("Y")) {
                errorMessage = string.Format("Y cannot be used in curve equation.");
                return false;
            }
            foreach (var coefficient in coefficients) {
                // For example "[k_1]" is rejected because of the underscore, while "[k1]" passes.
                if (!coefficient.All(char.IsLetterOrDigit)) {
                    errorMessage = string.Format("[{0}] is invalid. Coefficient name should contain only alphanumeric characters.", coefficient);
                    return false;
                }
            }
            AssignCoefficientValues(calc, coefficients, "1");
            errorMessage = "";
            return true;
        }

        private static bool HasPregMatch(string regex, string input, out string matchedString) {
            // Matching ignores case, and only the first match is returned; on no match the string
            // is empty.
            var rx = new Regex(regex, RegexOptions.IgnoreCase);
            var match = rx.Match(input);
            var value = match.Value;
            var result = match.Success;
            matchedString = value;
            return result;
        }

        /// <summary>Catch particular syntax errors quickly.</summary>
        private static bool SyntaxErrorQuickScan(string input, out string errorMessage) {
            string matchedString;
            // Catches quoted names such as "['a']" before the engine sees them.
            if (HasPregMatch(@"\['.+'\]", input, out matchedString)) {
                errorMessage = string.Format("{0} is not a valid coefficient name.  Coefficient names should not include quotation marks inside square brackets.", matchedString);
                return false;
            }
            // Spaces are allowed between the brackets, so both ")(" and ") (" are reported.
            if (HasPregMatch(@"\) *\(", input, out matchedString)) {
                errorMessage = string.Format("Unexpected opening bracket immediately after closing bracket. i.e. {0} is invalid.  Please insert operator in between these brackets.", matchedString);
                return false;
            }
            errorMessage = "";
            return true;
        }

        public static string SyntaxCheckEstimatable(string equation, bool isInvariantCulture = true) {
            // The text is lowercased first, and a string of plain digits returns "" without being
            // passed to EstimateExpression.
            equation = equation.ToLowerInvariant();
            if (HasXAssignment(equation)) {
                return "";
            }
            return EstimateExpression.SyntaxCheck(equation, isInvariantCulture);
        }

        /// <summary>
        /// x is assigned after the coefficients, so it always gets the value even when no
        /// coefficients are given.
        /// </summary>
        private static void AssignCoefficientValues(CalcQuickBase calc, string[] coefficients, string valueToAssign) {
            foreach (var c in coefficients) {
                calc[c] = valueToAssign;
            }
            // for the estimates, x must also be assigned.
            calc["x"] = valueToAssign;
        }

        /// <summary>Check each equation of an array for syntax errors.</summary>
        /// <returns>Returns list of error messages if equations contain syntax errors. Returns empty list if all okay. </returns>
        public static IEnumerable<string> SyntaxCheck(string[] equations) {
            // Numbering starts at 1 and moves on for every equation, valid or not, so each message
            // names the equation's real position, for example "2: a*x+ - Invalid expression."
            var equationNumber = 1;
            foreach (var e in equations) {
                var errorMessage = SyntaxCheck(e);
                if (!string.IsNullOrEmpty(errorMessage)) {
                    yield return string.Format("{0}: {1} - {2}", equationNumber, e, errorMessage);
                }
                equationNumber++;
            }
        }

        public static bool IsStringDoubleNumeric(string result) {
            // Parses with the current culture and default styles, so whether "1,5" counts as
            // numeric depends on that culture.
            return double.TryParse(result, out var _);
        }

        /// <summary>Does string effectively represent a number? (exponentials excluded)</summary>
        private static bool HasXAssignment(string c) {
            var culture = new CultureInfo(@"en-US", false) {
                NumberFormat = { NumberGroupSeparator = "" }
            };
            // NumberStyles.None allows digits only: "12" is true, while "-1", "1.5" and " 3" are
            // false.
            if (double.TryParse(c, NumberStyles.None, culture, out var _)) {
                return  true;
            }
            return false;
        }

        public static string DoubleAsDecimalString(double d) {
            // Clones the current culture's format, which may be read-only, so the copy can be
            // changed below.
            var formatInfo = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            if (double.IsPositiveInfinity(d) || double.IsNegativeInfinity(d)) {
                return d.ToString(formatInfo);
            }
            formatInfo.CurrencyGroupSeparator = string.Empty;
            // Going through decimal produces plain digits rather than exponent notation.
            // Infinities are handled above; NaN and values beyond the decimal range, for which
            // Convert.ToDecimal throws too, are written as doubles.
            try {
                return Convert.ToDecimal(d).ToString(formatInfo);
            } catch (OverflowException) {
                return d.ToString(formatInfo);
            }
        }

        /// <summary>Compile expression into a function.</summary>
        /// <returns>Returns null if compiled, returns error message otherwise.</returns>
        public static string Compile(string expression, out Func<double[], double> func, out List<string> variableNames) {
            expression = PrepareEquation(expression, true);
            // Names include x, and single letters are already bracketed by PrepareEquation, so the
            // conversion inside Coefficients finds nothing more to change.
            variableNames = Coefficients(expression, true, true).ToList();
            var voas = new ExpressionVariables(variableNames);
            Expression parsed;
            try {
                parsed = SplitAndMerge.Parse(expression, voas);
            } catch (ArgumentException ex) {
                // variableNames stays filled even when parsing fails.
                func = null;
                return ex.Message;
            }
            // The lambda's one parameter comes from voas, so the compiled delegate takes its
            // values through a single double array.
            var e = Expression.Lambda<Func<double[], double>>(parsed, voas.ParamCoeffsArray);
            func = e.Compile();
            return null;
        }

        internal static bool IsErrorValue(string value) {
            // Returns false for "#VALUE!", "#NUM!" and "#NAME?", and true for any other value,
            // null included.
            if (value != "#VALUE!" && value != "#NUM!") {
                return value != "#NAME?";
            }
            return false;
        }
    }
}
