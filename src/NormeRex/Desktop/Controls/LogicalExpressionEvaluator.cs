/*
 * Evaluates logical formulas on a dedicated calculation engine where any, all, in and not are
 * registered at construction, and further named functions can be added. Evaluate escapes XPath
 * characters, switches the engine's static separators to the invariant culture, computes the
 * formula and parses the result. Any failure is logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NormeRex.Common;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Syntax see https://help.syncfusion.com/file-formats/xlsio/calculateengine.
    /// Supported functions: ANY, ALL, IN, NOT.
    /// Syntax example:
    /// ANY(true), NOT(true), ANY(true, ALL(NOT(true), true))
    /// </summary>
    internal class LogicalExpressionEvaluator : IDisposable
    {
        /// <summary>
        /// Function names as written in formulas.
        /// </summary>
        private const string AnyFunctionName = "any";
        private const string AllFunctionName = "all";
        private const string InFunctionName = "in";
        private const string BooleanInversionFunctionName = "not";

        public LogicalExpressionEvaluator()
        {
            Engine = new IncludeConditionCalcEngine();
            InitializeLogicalFunctions();
        }

        private IncludeConditionCalcEngine Engine { get; }

        public bool Evaluate(string conditionExpression)
        {
            try
            {
                return EvaluateUnsafe(conditionExpression);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to evaluate include condition.", ex);
                return false;
            }
        }

        /// <summary>
        /// Call after construction. Each function is registered under its name alongside the
        /// logical functions already present, and a null sequence throws ArgumentNullException.
        /// </summary>
        public void AddCustomFunctions(IEnumerable<NamedCustomFunction> customFunctions)
        {
            if (customFunctions == null)
            {
                throw new ArgumentNullException(nameof(customFunctions));
            }

            InitializeCustomFunctions(customFunctions);
        }

        private bool EvaluateUnsafe(string conditionExpression)
        {
            // The separators are static on CalcEngine. They are set to ',' and '.' only for this
            // computation and restored when the using block ends, even if computing throws.
            using (new CalcEngineCultureChanger(CultureInfo.InvariantCulture))
            {
                // Replaces '/', '[', ']' and '=' with escape forms before the engine sees the
                // formula; the XPath functions unescape their argument before evaluating it.
                conditionExpression = ExpressionParser.EscapeExpression(conditionExpression);
                // bool.Parse accepts "TRUE" or "FALSE" in any case. Any other engine output throws
                // FormatException, which Evaluate logs and turns into false.
                return bool.Parse(Engine.ParseAndComputeFormula(conditionExpression));
            }
        }

        private void InitializeLogicalFunctions()
        {
            var logicalFunctions = new LogicalFunctions(Engine);

            Engine.AddFunction(AnyFunctionName, logicalFunctions.AnyFunction);
            Engine.AddFunction(AllFunctionName, logicalFunctions.AllFunction);
            Engine.AddFunction(InFunctionName, logicalFunctions.InFunction);
            Engine.AddFunction(BooleanInversionFunctionName, logicalFunctions.NotFunction);
        }

        /// <summary>
        /// Registers each function's Evaluate method under its Name.
        /// </summary>
        private void InitializeCustomFunctions(IEnumerable<NamedCustomFunction> customFunctions)
        {
            foreach (var function in customFunctions)
            {
                Engine.AddFunction(function.Name, function.Function.Evaluate);
            }
        }

        public void Dispose() => Engine.Dispose();
    }
}
