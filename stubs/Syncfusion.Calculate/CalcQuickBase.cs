// Stand-in for Syncfusion.Calculate's CalcQuickBase (not served by any registry): named values set as text
// and formulas over them, evaluated by the stand-in CalcEngine (NCalc).
using System;
using System.Collections.Generic;

namespace Syncfusion.Calculate
{
    public class CalcQuickBase : IDisposable
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public CalcQuickBase()
        {
            this.Engine = new CalcEngine(this.values);
        }

        public CalcEngine Engine { get; }

        /// <summary>The value of a key, as text; formulas refer to it as [key].</summary>
        public string this[string key]
        {
            get { return this.values.TryGetValue(key, out var value) ? value : string.Empty; }
            set { this.values[key] = value; }
        }

        /// <summary>Computes a formula; the result is a number in the current culture, TRUE/FALSE, or an error text
        /// (#DIV/0!, #NUM!, #NAME?, invalid expression). An unknown key throws ArgumentException("Unknown key: ...").</summary>
        public string ParseAndCompute(string formula)
        {
            return this.Engine.ParseAndCompute(formula);
        }

        public void Dispose()
        {
            this.values.Clear();
        }
    }
}
