// Stand-in for Syncfusion.Calculate's CalcEngine (not served by any registry): the formula syntax of our callers
// ([name] references, + - * / ^, functions with the culture's argument separator) evaluated by NCalc.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using NCalc;
using NCalc.Exceptions;

namespace Syncfusion.Calculate
{
    public class CalcEngine : IDisposable
    {
        public delegate string LibraryFunction(string args);

        private const string TrueValue = "TRUE";
        private const string FalseValue = "FALSE";

        private readonly IDictionary<string, string> values;
        private readonly Dictionary<string, LibraryFunction> libraryFunctions = new Dictionary<string, LibraryFunction>(StringComparer.OrdinalIgnoreCase);
        private Exception libraryComputationException;

        /// <summary>The error texts results may be (index 1 a syntax error, 3 a division by zero, 5 an unknown name).</summary>
        public ArrayList ErrorStrings { get; } = new ArrayList { "#N/A", "invalid expression", "#VALUE!", "#DIV/0!", "#NUM!", "#NAME?" };

        /// <summary>Whether an exception thrown in a library function reaches the caller (else its message is the result).</summary>
        public bool RethrowLibraryComputationExceptions { get; set; }

        /// <summary>Spreadsheet evaluation rules; the stand-in always follows them (TRUE/FALSE results, #-error texts).</summary>
        public bool ExcelLikeComputations { get; set; }

        public CalcEngine(IDictionary<string, string> values)
        {
            this.values = values;
        }

        /// <summary>The character between function arguments in formulas and in the text handed to library functions.</summary>
        public static char ParseArgumentSeparator { get; set; } = ',';

        /// <summary>The decimal separator of numbers in formulas (the stand-in reads numbers in the current culture).</summary>
        public static char ParseDecimalSeparator { get; set; } = '.';

        /// <summary>The functions formulas may call by name (the stand-in has no built-in library of its own here:
        /// the few NCalc functions and those added).</summary>
        public Dictionary<string, LibraryFunction> LibraryFunctions => this.libraryFunctions;

        /// <summary>Spreadsheet settings our callers turn off; the stand-in has no sheets, ranges or cell formulas.</summary>
        public bool SupportRangeOperands { get; set; }

        public bool SupportsSheetRanges { get; set; }

        public bool UseFormulaValues { get; set; }

        public string ValidPrecedingChars { get; set; }

        /// <summary>Parses and computes a formula (ParseFormula, then ComputeFormula).</summary>
        public string ParseAndComputeFormula(string formula)
        {
            var parsed = this.ParseFormula(formula);
            return this.ErrorStrings.Contains(parsed) ? parsed : this.ComputeFormula(parsed);
        }

        /// <summary>Adds a function that formulas may call by name; it gets its evaluated arguments as text.</summary>
        public bool AddFunction(string name, LibraryFunction func)
        {
            if (string.IsNullOrEmpty(name) || func == null || this.libraryFunctions.ContainsKey(name))
            {
                return false;
            }
            this.libraryFunctions.Add(name, func);
            return true;
        }

        /// <summary>Removes a library function; false when there is none of that name.</summary>
        public bool RemoveFunction(string name)
        {
            return name != null && this.libraryFunctions.Remove(name);
        }

        /// <summary>Checks a formula's syntax and returns it in the form ComputeFormula takes; a syntax error throws, or
        /// with rethrows off is returned as its error text.</summary>
        public string ParseFormula(string formula)
        {
            var text = StripFormula(formula);
            var check = new Expression(text.Replace("^", "**"), ExpressionOptions.IgnoreCaseAtBuiltInFunctions);
            if (check.HasErrors())
            {
                if (this.RethrowLibraryComputationExceptions)
                {
                    throw new FormatException((string)this.ErrorStrings[1] + ": " + check.Error?.Message);
                }
                return (string)this.ErrorStrings[1];
            }
            return text;
        }

        /// <summary>Computes a parsed formula: a number in the current culture, TRUE/FALSE, text or an error text.</summary>
        public string ComputeFormula(string parsedFormula)
        {
            try
            {
                return this.ParseAndCompute(parsedFormula);
            }
            catch (ArgumentException) when (!this.RethrowLibraryComputationExceptions)
            {
                // An unknown name among the values.
                return (string)this.ErrorStrings[1];
            }
        }

        /// <summary>The value of an argument (a number, text or formula); an error value throws, or with rethrows off is
        /// returned as its text.</summary>
        public string GetValueFromArg(string arg)
        {
            var text = (arg ?? string.Empty).Trim();
            var result = this.ErrorStrings.Contains(text) ? text : this.ComputeFormula(text);
            if (this.ErrorStrings.Contains(result) && this.RethrowLibraryComputationExceptions)
            {
                throw new ArgumentException(result);
            }
            return result;
        }

        /// <summary>Forgets the exception a library function threw in an earlier computation.</summary>
        public void ClearLibraryComputationException()
        {
            this.libraryComputationException = null;
        }

        /// <summary>IF(condition, then, else) over evaluated arguments: TRUE or a non-zero number picks the second.</summary>
        public string ComputeIf(string args)
        {
            var parts = (args ?? string.Empty).Split(ParseArgumentSeparator);
            if (parts.Length != 3)
            {
                return (string)this.ErrorStrings[0];
            }
            var condition = parts[0].Trim();
            bool isTrue = string.Equals(condition, TrueValue, StringComparison.OrdinalIgnoreCase)
                || (double.TryParse(condition, NumberStyles.Float, CultureInfo.CurrentCulture, out var number) && number != 0);
            return (isTrue ? parts[1] : parts[2]).Trim();
        }

        public string ComputeTrue(string args)
        {
            return TrueValue;
        }

        public string ComputeFalse(string args)
        {
            return FalseValue;
        }

        public void Dispose()
        {
            this.libraryFunctions.Clear();
            this.libraryComputationException = null;
        }

        private static string StripFormula(string formula)
        {
            var text = (formula ?? string.Empty).Trim();
            if (text.StartsWith("="))
            {
                text = text.Substring(1);
            }
            return text;
        }

        internal string ParseAndCompute(string formula)
        {
            var text = StripFormula(formula);
            // ^ is the power operator here; NCalc spells it **.
            text = text.Replace("^", "**");

            var defaults = ExpressionConfiguration.FromOptions(ExpressionOptions.IgnoreCaseAtBuiltInFunctions);
            var parsing = new LogicalExpressionParserOptions { ArgumentSeparator = ToNCalcSeparator(ParseArgumentSeparator) };
            var expression = new Expression(text, new ExpressionConfiguration(parsing, defaults.Evaluation, false), new ExpressionContext(), CultureInfo.CurrentCulture, null);
            expression.EvaluateParameter += (name, args) =>
            {
                if (!this.values.TryGetValue(name, out var value))
                {
                    throw new ArgumentException("Unknown key: " + name);
                }
                args.Result = double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var number) ? (object)number : value;
            };
            expression.EvaluateFunction += (name, args) =>
            {
                var arguments = Enumerable.Range(0, args.Parameters.Count).Select(i => args.Parameters.Evaluate(i)).ToArray();
                if (this.libraryFunctions.TryGetValue(name, out var function))
                {
                    string result;
                    try
                    {
                        result = function(string.Join(ParseArgumentSeparator.ToString(), arguments.Select(ToText)));
                    }
                    catch (Exception ex)
                    {
                        this.libraryComputationException = ex;
                        throw;
                    }
                    args.Result = double.TryParse(result, NumberStyles.Float, CultureInfo.CurrentCulture, out var number) ? (object)number : result;
                    return;
                }
                var numbers = arguments.Select(a => Convert.ToDouble(a, CultureInfo.CurrentCulture)).ToArray();
                switch (name.ToLowerInvariant())
                {
                    case "ln":
                        args.Result = Math.Log(numbers[0]);
                        break;
                    case "log":
                        args.Result = numbers.Length == 1 ? Math.Log10(numbers[0]) : Math.Log(numbers[0], numbers[1]);
                        break;
                    case "power":
                        args.Result = Math.Pow(numbers[0], numbers[1]);
                        break;
                    case "pi":
                        args.Result = Math.PI;
                        break;
                    case "sum":
                        args.Result = numbers.Sum();
                        break;
                    case "average":
                        args.Result = numbers.Average();
                        break;
                }
            };

            object value;
            try
            {
                value = expression.Evaluate(default);
            }
            catch (Exception) when (this.libraryComputationException != null)
            {
                var libraryException = this.libraryComputationException;
                if (this.RethrowLibraryComputationExceptions)
                {
                    ExceptionDispatchInfo.Capture(libraryException).Throw();
                }
                return libraryException.Message;
            }
            catch (NCalcFunctionNotFoundException)
            {
                return "#NAME?";
            }
            catch (NCalcParserException)
            {
                return "invalid expression";
            }
            catch (NCalcEvaluationException ex) when (ex.InnerException is ArgumentException argumentException)
            {
                throw argumentException;
            }
            catch (DivideByZeroException)
            {
                return "#DIV/0!";
            }

            switch (value)
            {
                case bool b:
                    return b ? TrueValue : FalseValue;
                case string s:
                    return s;
                case null:
                    return string.Empty;
            }
            var result2 = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (double.IsInfinity(result2))
            {
                return "#DIV/0!";
            }
            if (double.IsNaN(result2))
            {
                return "#NUM!";
            }
            return result2.ToString("R", CultureInfo.CurrentCulture);
        }

        private static string ToText(object value)
        {
            return value is IFormattable formattable ? formattable.ToString(null, CultureInfo.CurrentCulture) : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private static ArgumentSeparator ToNCalcSeparator(char separator)
        {
            switch (separator)
            {
                case ';':
                    return ArgumentSeparator.Semicolon;
                case ':':
                    return ArgumentSeparator.Colon;
                default:
                    return ArgumentSeparator.Comma;
            }
        }
    }
}
