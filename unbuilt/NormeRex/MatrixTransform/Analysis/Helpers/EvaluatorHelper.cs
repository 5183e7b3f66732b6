/*
 * Wraps an expression evaluator: it builds evaluators over container data and a layout, attaches
 * XML documents from files as evaluation context, and evaluates expressions, turning thrown
 * exceptions into returned error text. SetXmlContext returns the same evaluator, so it can be
 * chained after GetEvaluator.
 */
using System;
using System.IO;
using System.Xml.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;

namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    public static class EvaluatorHelper
    {
        public static string EvaluateSafe(this Evaluator evaluator, string expression, out double result)
        {
            string error = string.Empty;
            // NaN is the fallback result. It stays NaN if Evaluate throws before writing the out
            // value.
            result = double.NaN;

            try
            {
                error = evaluator.Evaluate(expression.TranslateFromInvariantToCurrent(), out result);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Any message that begins with "Syntax error" is cut down to exactly "Syntax error",
            // so callers see one fixed text for every syntax failure.
            if (!string.IsNullOrEmpty(error) && error.StartsWith("Syntax error"))
                error = "Syntax error";

            return error;
        }

        public static Evaluator GetEvaluator(Containers<double> pmc, Layout layout)
        {
            return new Evaluator(pmc, layout, null);
        }

        public static Evaluator SetXmlContext(this Evaluator eval, string matrixAnalysisTransformFilePath, string runDetailsFilePath)
        {
            // A path that is empty or points to no existing file is skipped, and that part of the
            // context is left as it was.
            if (!string.IsNullOrEmpty(matrixAnalysisTransformFilePath) && File.Exists(matrixAnalysisTransformFilePath))
                eval.EvaluationContext.Xml = XDocument.Load(matrixAnalysisTransformFilePath);
            if (!string.IsNullOrEmpty(runDetailsFilePath) && File.Exists(runDetailsFilePath))
                eval.EvaluationContext.Xmls = new System.Collections.Generic.Dictionary<string, XDocument> { { "run", XDocument.Load(runDetailsFilePath) } };

            return eval;
        }
    }
}
