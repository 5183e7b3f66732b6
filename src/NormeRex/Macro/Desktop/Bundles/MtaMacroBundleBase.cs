/*
 * Exposes the macros of a matrix transform analysis as bundle entries and turns each one into its
 * final text. The subclass supplies the analysis and seeds every evaluator it creates. A macro not
 * marked for evaluation only has its XML-level replacement applied. A macro marked for evaluation
 * is parsed as an expression in the current culture, and its result is written in invariant
 * culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommonHelpers;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Xml;

namespace NormeRex.Macro.Desktop.Bundles
{
    /// <summary>
    /// Bundle for Matrix Transform Analysis.
    /// </summary>
    /// <remarks>Supports expression based macros.</remarks>
    public abstract class MtaMacroBundleBase : MacroBundleBase
    {
        protected abstract MatrixTransformAnalysis MatrixTransformAnalysis { get; }
        protected abstract void SetEvaluatorContext(Evaluator evaluator);

        protected MtaMacroBundleBase(IMacroKeyStyle style) : base(style)
        {
        }

        protected override IEnumerable<IMacro> EnumeratePrivate()
        {
            // A missing analysis or macro list gives an empty sequence, not null. ToArray wraps
            // every macro with this bundle at call time.
            return (MatrixTransformAnalysis?.Macros?.Select(macro => new MatrixTransformMacro(macro, this)).ToArray() as IEnumerable<IMacro>) ?? Enumerable.Empty<IMacro>();
        }

        private Evaluator GetPreConfiguredEvaluator()
        {
            var evaluator = new NormeRex.Analysis.Expressions.Evaluator();
            SetEvaluatorContext(evaluator);
            return evaluator;
        }

        internal string EvaluateMacro(MatrixTransformAnalysisMacro macro)
        {
            if (!macro.Evaluate)
            {
                return this.ReplaceXml(macro.Value);
            }

            // A fresh evaluator is built and disposed for each evaluated macro, so no evaluator
            // state carries over between macros.
            using (var evaluator = GetPreConfiguredEvaluator())
            {
                return GetValue(macro, evaluator);
            }
        }

        private string GetValue(MatrixTransformAnalysisMacro macro, Evaluator evaluator)
        {
            // The call returns an error text rather than throwing, and any non-empty text is
            // treated as failure.
            var ex = evaluator.TryEvaluateInCurrentCulture(macro.Value, out double val);
            if (!string.IsNullOrEmpty(ex))
            {
                throw new CommonConfigurationException(GetMessageForEvaluationFailure(ex, macro.Name), false);
            }

            return DoubleFormattingTypes.Raw(val, CultureInfo.InvariantCulture);
        }

        private string GetMessageForEvaluationFailure(string message, string attributeName)
        {
            return "The data analysis could not be completed because there is a configuration error in the " + attributeName + " macro:" + Environment.NewLine + message;
        }
    }
}
