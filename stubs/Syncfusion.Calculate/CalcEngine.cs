// Stand-in for Syncfusion.Calculate's CalcEngine (not served by any registry): the formula syntax of our callers
// ([name] references, + - * / ^, functions with the culture's argument separator) evaluated by NCalc.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NCalc;
using NCalc.Exceptions;

namespace Syncfusion.Calculate
{
    public class CalcEngine
    {
        public delegate string LibraryFunction(string args);

        private readonly IDictionary<string, string> values;
        private readonly Dictionary<string, LibraryFunction> libraryFunctions = new Dictionary<string, LibraryFunction>(StringComparer.OrdinalIgnoreCase);

        public CalcEngine(IDictionary<string, string> values)
        {
            this.values = values;
        }

        /// <summary>The character between function arguments in formulas and in the text handed to library functions.</summary>
        public static char ParseArgumentSeparator { get; set; } = ',';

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

        internal string ParseAndCompute(string formula)
        {
            var text = (formula ?? string.Empty).Trim();
            if (text.StartsWith("="))
            {
                text = text.Substring(1);
            }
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
                    var result = function(string.Join(ParseArgumentSeparator.ToString(), arguments.Select(ToText)));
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
                    return b ? "TRUE" : "FALSE";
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
