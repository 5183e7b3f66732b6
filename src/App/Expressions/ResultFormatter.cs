/*
 * Formats calculator results as text. Booleans use invariant uppercase, such as TRUE. Integers and
 * doubles use the current culture. Sequences are joined with the calculator's argument separator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal class ResultFormatter : IResultFormatter
    {
        private readonly ICalculator _calculator;
        public ResultFormatter(ICalculator calculator)
        {
            if (calculator == null)
                throw new ArgumentNullException(nameof(calculator));
            _calculator = calculator;
        }
        private ICalculator Calculator => _calculator;
        public string Format(bool value) => value.ToString(CultureInfo.InvariantCulture).ToUpperInvariant();
        public string Format(int value) => value.ToString(CultureInfo.CurrentCulture);
        public string Format(double value) => value.ToString(CultureInfo.CurrentCulture);
        /// <summary>
        /// An empty sequence gives an empty string. One value is formatted alone without quotes.
        /// Several values are joined and wrapped in double quotes; for example, 1.5 and 2 with
        /// separator ";" give "1.5;2" in quotes, with each number formatted in the current culture.
        /// </summary>
        public string Format(IEnumerable<double> values)
        {
            var array = values.ToArray();
            if (!array.Any())
                return string.Empty;
            var joined = string.Join(Calculator.ArgumentSeparator, array);
            var count = array.Length;
            if (count == 1)
                return Format(array[0]);
            return '"' + joined + '"';
        }
    }
}
