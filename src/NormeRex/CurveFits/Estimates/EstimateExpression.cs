/*
 * Evaluates a user expression against curve data by replacing named estimates such as averagex or
 * slope with numbers computed from that data. Evaluate lowercases the text and can translate it
 * from invariant to current-culture form. It then computes only the estimates whose names occur in
 * the text, stores each one as a calculator variable, and rewrites its references before handing
 * the text to the Syncfusion calculator. With null data every estimate becomes 1, which lets
 * SyntaxCheck parse an expression without real values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using CurveFitSupport;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.CurveFits.Utility;
using NormeRex.ExpressionCompiler;
using Syncfusion.Calculate;

namespace NormeRex.CurveFits.Estimates
{
    public class EstimateExpression
    {
        /// <summary>
        /// Names are matched as substrings, so "yatmaxx" also triggers "maxx", and both are
        /// computed. On empty data the LINQ Average, Max, Min and First calls throw. The yat/xat
        /// entries return the first point whose X or Y equals the extreme.
        /// </summary>
        private static readonly IEnumerable<Tuple<string, Func<CurveFitData, double>>> EstimateFunctions = new List<Tuple<string, Func<CurveFitData, double>>>
        {
            new Tuple<string, Func<CurveFitData, double>>("averagex", d => d.X.Average()),
            new Tuple<string, Func<CurveFitData, double>>("averagey", d => d.Y.Average()),
            new Tuple<string, Func<CurveFitData, double>>("intercept", GetIntercept),
            new Tuple<string, Func<CurveFitData, double>>("slope", GetSlope),
            new Tuple<string, Func<CurveFitData, double>>("medianx", d => SequenceExtensions.Median(d.X)),
            new Tuple<string, Func<CurveFitData, double>>("mediany", d => SequenceExtensions.Median(d.Y)),
            new Tuple<string, Func<CurveFitData, double>>("maxy", d => d.Y.Max()),
            new Tuple<string, Func<CurveFitData, double>>("miny", d => d.Y.Min()),
            new Tuple<string, Func<CurveFitData, double>>("maxx", d => d.X.Max()),
            new Tuple<string, Func<CurveFitData, double>>("minx", d => d.X.Min()),
            new Tuple<string, Func<CurveFitData, double>>("yatminx", d => d.XY.First(xy => xy.Item1 == d.X.Min()).Item2),
            new Tuple<string, Func<CurveFitData, double>>("yatmaxx", d => d.XY.First(xy => xy.Item1 == d.X.Max()).Item2),
            new Tuple<string, Func<CurveFitData, double>>("xatminy", d => d.XY.First(xy => xy.Item2 == d.Y.Min()).Item1),
            new Tuple<string, Func<CurveFitData, double>>("xatmaxy", d => d.XY.First(xy => xy.Item2 == d.Y.Max()).Item1),
        };

        public static double Evaluate(string expression, CurveFitData data, bool invariantExpressions)
        {
            string errorMessage;
            return Evaluate(expression, data, invariantExpressions, out errorMessage);
        }

        public static string SyntaxCheck(string expression, bool invariantExpressions)
        {
            string errorMessage;
            var result = Evaluate(expression, null, invariantExpressions, out errorMessage);
            return errorMessage;
        }

        /// <summary>
        /// Returns 1 when evaluation fails, with the reason in errorMessage.
        /// </summary>
        public static double Evaluate(string expression, CurveFitData data, bool invariantExpressions, out string errorMessage)
        {
            var lowered = expression.ToLower();
            if (invariantExpressions)
            {
                lowered = CultureTranslationHelpers.TranslateFromInvariantToCurrent(lowered);
            }

            var functions = EvaluateEstimateFunction(data, lowered);

            using (var calculator = new CalcQuickBase())
            {
                // This is a static setting, so it affects other calculators as well. It matches
                // the current culture, for which the text was translated; with a ';' list
                // separator, arguments are written as f(a;b).
                CalcEngine.ParseArgumentSeparator = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator[0];
                foreach (var func in functions)
                {
                    // Values are formatted in the current culture, so 2.5 becomes "2,5" under a
                    // comma-decimal culture, consistent with the separator set above.
                    calculator[func.Key] = func.Value.ToString(CultureInfo.CurrentCulture);

                    // Each rewrite works on the text left by the previous one.
                    lowered = UserDefinedEquation.ConvertAlphaReferenceToSquareBracketed(lowered, func.Key);
                }

                double result;
                return ExpressionEvaluatorExtensions.TryEvaluateExpression(calculator, lowered, out errorMessage, out result) ? result : 1;
            }
        }

        private static Dictionary<string, double> EvaluateEstimateFunction(CurveFitData curveFitData, string expression)
        {
            expression = expression.ToLower();

            var result = new Dictionary<string, double>();
            foreach (var func in EstimateFunctions)
            {
                if (expression.Contains(func.Item1))
                {
                    // Table names are distinct, so Add never meets a duplicate key.
                    result.Add(func.Item1, curveFitData == null ? 1 : func.Item2(curveFitData));
                }
            }

            return result;
        }

        private static IEnumerable<string> GetEstimateExpressionVariables()
        {
            return EstimateFunctions.Select(x => x.Item1);
        }

        /// <summary>
        /// Each call runs a fresh fit, so an expression using both intercept and slope fits the
        /// data twice.
        /// </summary>
        private static double GetIntercept(CurveFitData data) => GetFitParameter(data, "c");
        private static double GetSlope(CurveFitData data) => GetFitParameter(data, "m");

        /// <summary>
        /// Fits with no log transform on either axis and reads the named parameter, falling back to
        /// 1 if the fit fails.
        /// </summary>
        private static double GetFitParameter(CurveFitData data, string key)
        {
            var lr = new LinearRegression(data, WeightsStatics.WeightsSlot);
            var result = lr.Fit(LogTransform.LogType.None, LogTransform.LogType.None);
            return result.Success ? result.Fit.FitParameters.ByParameter(key).Value : 1;
        }
    }
}
