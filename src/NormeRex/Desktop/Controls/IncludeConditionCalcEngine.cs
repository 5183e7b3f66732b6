/*
 * Wraps a Syncfusion CalcEngine stripped of its library functions and of range, sheet and
 * Excel-like computation features, so formulas can call only the functions registered through
 * AddFunction. Disposing the wrapper disposes the engine.
 */
using System;
using Syncfusion.Calculate;

namespace NormeRex.Desktop.Controls
{
    internal class IncludeConditionCalcEngine : IDisposable
    {
        public IncludeConditionCalcEngine()
        {
            Engine = InitializeEmptyCalcEngine();
        }

        private CalcEngine Engine { get; }

        public string ParseAndComputeFormula(string formula) => Engine.ParseAndComputeFormula(formula);

        public string GetValueFromArg(string arg) => Engine.GetValueFromArg(arg);

        /// <summary>
        /// Adapts the Func to the engine's delegate by passing its Invoke method.
        /// </summary>
        public void AddFunction(string name, Func<string, string> function) => Engine.AddFunction(name, function.Invoke);

        private CalcEngine InitializeEmptyCalcEngine()
        {
            var quickBase = new CalcQuickBase();
            var ret = quickBase.Engine;
            ret.SupportRangeOperands = false;
            ret.ExcelLikeComputations = false;
            ret.UseFormulaValues = false;
            ret.ValidPrecedingChars = "";
            ret.SupportsSheetRanges = false;

            // Removes every built-in function, so the names registered afterwards are the only
            // library functions.
            ret.LibraryFunctions.Clear();
            return ret;
        }

        public void Dispose() => Engine?.Dispose();
    }
}
