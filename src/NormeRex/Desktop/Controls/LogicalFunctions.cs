/*
 * Implements any, all, not and in for the include-condition engine. The boolean functions split
 * their raw argument text on ',', resolve each piece through the engine's GetValueFromArg and
 * return "TRUE" or "FALSE". The in function compares two packed value lists instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Data;
using NormeRex.Desktop.Controls.Helpers;

namespace NormeRex.Desktop.Controls
{
    internal class LogicalFunctions
    {
        public LogicalFunctions(IncludeConditionCalcEngine calcEngine)
        {
            CalcEngine = calcEngine ?? throw new ArgumentNullException(nameof(calcEngine));
        }

        private IncludeConditionCalcEngine CalcEngine { get; }

        /// <summary>
        /// For example, "true, FALSE" splits into "true" and " FALSE" and both parse, so any gives
        /// "TRUE" and all gives "FALSE".
        /// </summary>
        public string AnyFunction(string args)
        {
            return ExpressionFunc(args, booleans => booleans.Any(b => b));
        }

        public string AllFunction(string args)
        {
            return ExpressionFunc(args, booleans => booleans.All(b => b));
        }

        public string NotFunction(string arg)
        {
            var boolValue = ParseBooleanArgument(arg);
            return Format(!boolValue);
        }

        /// <summary>
        /// Strips all quotes, then treats the first two comma-separated pieces, which must exist,
        /// as packed lists. It returns "TRUE" when any item occurs in both lists, compared ignoring
        /// case; further pieces are ignored.
        /// </summary>
        public string InFunction(string args)
        {
            var arrays = SplitArguments(RemoveQuotes(args));
            var leftArray = ReadCsv(arrays[0]);
            var rightArray = ReadCsv(arrays[1]);
            var intersect = leftArray.Intersect(rightArray, StringComparer.OrdinalIgnoreCase);
            return intersect.Any().ToString().ToUpperInvariant();
        }

        /// <summary>
        /// Reverses what xpathvalue produces: unescape, trim quotes, then unpack into items.
        /// </summary>
        private string[] ReadCsv(string args)
        {
            var value = TrimArg(StringHelpers.UnescapeDataString(args));
            return Arrays.Unpack(value);
        }

        private string ExpressionFunc(string args, Func<IEnumerable<bool>, bool> func)
        {
            args = TrimArg(args);
            var args2 = SplitArguments(args).Where(arg => !string.IsNullOrEmpty(arg)).Select(ParseBooleanArgument).ToArray();
            // Empty arguments are dropped, and with none left both all and any give "FALSE".
            return Format(args2.Any() && func(args2));
        }

        private string TrimArg(string arg) => arg.Trim().Trim('\"');

        private string RemoveQuotes(string args) => args.Replace("\"", string.Empty).Replace("\'", string.Empty);

        /// <summary>
        /// The invariant group separator is ',', the same character the culture changer sets as the
        /// engine's argument separator.
        /// </summary>
        private static string[] SplitArguments(string args) => args.Split(new[] { CultureInfo.InvariantCulture.NumberFormat.NumberGroupSeparator }, StringSplitOptions.None);

        /// <summary>
        /// A non-boolean value throws ArgumentException rather than counting as false.
        /// </summary>
        private bool ParseBooleanArgument(string arg)
        {
            arg = CalcEngine.GetValueFromArg(TrimArg(arg).ToUpperInvariant());
            if (!ExpressionParser.TryParseBoolean(arg, out bool boolValue))
            {
                throw new ArgumentException("Input arg is not boolean. Arg: " + arg);
            }

            return boolValue;
        }

        private string Format(bool value) => value.ToString().ToUpperInvariant();
    }
}
