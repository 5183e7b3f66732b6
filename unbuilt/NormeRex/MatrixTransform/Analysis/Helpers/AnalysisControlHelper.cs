/*
 * Builds chart series for curve-fit results and reference lines, and appends each one to a list
 * the caller supplies. Both CreateFitLine overloads choose one of two ways to draw a fit. One
 * overload works from FitMethod and ChartAxisType enums, and the other from strings.
 * Four-parameter logistic, five-parameter logistic and linear regression fits go to
 * DrawFitLineByEquation when the axis transform is not log. Every other fit becomes a spline
 * through points sampled by FitLinePoints. Series names get a weight-method suffix from the static
 * label map, and DrawHorizontalLine reuses the equation form with a zero slope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    internal class AnalysisControlHelper
    {
        /// <summary>
        /// Maps each weight method to its chart label. HtmlDecode runs once, when the type is
        /// initialized, and turns the numeric character references into superscript-two characters.
        /// None maps to an empty string, so it adds no visible label.
        /// </summary>
        private static readonly Dictionary<CurveFitWeightMethod, string> _weightMethodDisplayName =
            new Dictionary<CurveFitWeightMethod, string>
            {
                {CurveFitWeightMethod.DividedByX, HttpUtility.HtmlDecode("1/x")},
                {CurveFitWeightMethod.DividedBySquareX, HttpUtility.HtmlDecode("1/x&#178;")},
                {CurveFitWeightMethod.DividedByY, HttpUtility.HtmlDecode("1/y")},
                {CurveFitWeightMethod.DividedBySquareY, HttpUtility.HtmlDecode("1/y&#178;")},
                {CurveFitWeightMethod.SquareX, HttpUtility.HtmlDecode("x&#178;")},
                {CurveFitWeightMethod.SquareY, HttpUtility.HtmlDecode("y&#178;")},
                {CurveFitWeightMethod.None, string.Empty}
            };

        /// <summary>
        /// Plain dictionary lookup, so a weight method with no entry here throws
        /// KeyNotFoundException.
        /// </summary>
        internal static string GetWeightMethodString(CurveFitWeightMethod x)
        {
            return _weightMethodDisplayName[x];
        }

        /// <summary>
        /// Adds " (label)" unless the method is None. For example, "Sample" with DividedByX gives
        /// "Sample (1/x)".
        /// </summary>
        internal static string GetSeriesNameWithWeightMethod(string seriesName, CurveFitWeightMethod weightMethod)
        {
            return string.Format("{0}{1}",
                seriesName,
                weightMethod == CurveFitWeightMethod.None
                    ? string.Empty
                    : string.Format(" ({0})", _weightMethodDisplayName[weightMethod]));
        }

        /// <summary>
        /// String form of the same suffix: the weight text is used as given, and a null or empty
        /// weight leaves the name unchanged.
        /// </summary>
        internal static string GetSeriesNameWithWeightMethod(string seriesName, string weightMethod)
        {
            return string.Format("{0}{1}",
                seriesName,
                !string.IsNullOrEmpty(weightMethod)
                    ? string.Format(" ({0})", weightMethod)
                    : string.Empty);
        }

        internal static void CreateFitLine(List<ChartTypeDataSeries> dataSeries, CurveFitBase fitBase,
            double xMin, double xMax,
            FitMethod? fitMethod,
            ChartAxisType xAxisType,
            ChartAxisType yAxistype,
            bool XYAxisTransformIsLog,
            string name = null, string color = null, CurveFitWeightMethod weightMethod = CurveFitWeightMethod.None)
        {
            // An equation series is only built for the three fit kinds whose parameters fully
            // describe the line, and only when XYAxisTransformIsLog is false. Every other case
            // falls back to sampled points.
            var drawByEquation = fitMethod.HasValue &&
                           (fitMethod == FitMethod.FourParamLogistic ||
                            fitMethod == FitMethod.FiveParamLogistic ||
                            fitMethod == FitMethod.LinearRegression) && !XYAxisTransformIsLog;

            var fitMethodStr = string.Empty;
            if (fitMethod.HasValue)
            {
                fitMethodStr = CurveFitHelper.GetFitMethodString(fitMethod.Value);
            }

            // Overrides the helper's text for linear regression so the equation type reads "Linear
            // Regression", the same type DrawHorizontalLine uses.
            if (fitMethod == FitMethod.LinearRegression)
            {
                fitMethodStr = "Linear Regression";
            }

            // The default name comes from the fit method text. When fitMethod is null that text is
            // empty, so the name starts out empty.
            if (string.IsNullOrEmpty(name))
            {
                name = fitMethodStr.AddSpacingBeforeCapitalLetters();
            }

            name = GetSeriesNameWithWeightMethod(name, weightMethod);
            // UrlDecode runs after the suffix is attached, so percent-escapes anywhere in the full
            // name are decoded and any '+' becomes a space.
            name = HttpUtility.UrlDecode(name);

            if (drawByEquation)
            {
                DrawFitLineByEquation(dataSeries, fitBase, fitMethodStr, name, color);
            }
            else
            {
                // The sampling range is xMin to xMax, and the log flags come from each axis type
                // on its own, not from XYAxisTransformIsLog.
                var chartPoints =
                    FitLinePoints.CreateFitLineDataPointsTuple(fitBase, xMin, xMax, xAxisType == ChartAxisType.Log, yAxistype == ChartAxisType.Log).ToList();
                dataSeries.Add(GetChartTypeDataSeries(name, color, chartPoints));
            }
        }

        internal static void CreateFitLine(List<ChartTypeDataSeries> dataSeries, CurveFitBase fitBase,
            double xMin, double xMax,
            string fitMethodStr,
            CurveLibraryChartAxisType xAxisType,
            CurveLibraryChartAxisType yAxisType,
            bool xyAxisTransformIsLog,
            string name = null, string color = null, string weightMethod = "")
        {
            // The literal "None" is treated like the enum's None, so no " (None)" suffix appears.
            if (weightMethod == @"None")
            {
                weightMethod = string.Empty;
            }

            if (string.IsNullOrEmpty(name))
            {
                name = fitMethodStr.AddSpacingBeforeCapitalLetters();
            }

            name = GetSeriesNameWithWeightMethod(name, weightMethod);

            // Same decision as the enum overload, but it compares exact strings. Any other
            // spelling or casing is drawn from sampled points.
            var drawByEquation = xyAxisTransformIsLog == false &&
                                 (fitMethodStr == "4PL" || fitMethodStr == "5PL"
                                                        || fitMethodStr == "LinearRegression");

            if (drawByEquation)
            {
                // The text is converted only after drawByEquation is computed, because that check
                // compares against the unspaced "LinearRegression".
                fitMethodStr = fitMethodStr == "LinearRegression" ? "Linear Regression" : fitMethodStr;
                DrawFitLineByEquation(dataSeries, fitBase, fitMethodStr, name, color);
            }
            else
            {
                var chartPoints =
                    FitLinePoints.CreateFitLineDataPointsTuple(fitBase, xMin, xMax, xAxisType == CurveLibraryChartAxisType.Log,
                        yAxisType == CurveLibraryChartAxisType.Log).ToList();
                dataSeries.Add(GetChartTypeDataSeries(name, color, chartPoints));
            }
        }

        /// <summary>
        /// Builds a spline series with one point per tuple, taking Item1 as X and Item2 as Y. The
        /// colour is applied to both line and marker only when one is given; otherwise Appearance
        /// stays unset.
        /// </summary>
        private static ChartTypeDataSeries GetChartTypeDataSeries(string name, string color,
            List<Tuple<double, double>> chartPoints)
        {
            var series = new ChartTypeDataSeries
            {
                Name = name,
                Type = ChartTypeDataSeriesType.Spline,
                Point = chartPoints.Select(x => new ChartTypeDataSeriesPoint
                {
                    X = x.Item1,
                    Y = x.Item2
                }).ToArray()
            };

            if (!string.IsNullOrEmpty(color))
            {
                series.Appearance = new ChartTypeDataSeriesAppearance { LineColour = color, MarkerColour = color };
            }

            return series;
        }

        /// <summary>
        /// Expresses a horizontal line at height y as a linear-regression equation with intercept c
        /// = y and slope m = 0. For example, y = 0.5 draws the line y = 0·x + 0.5. HiddenSpecified
        /// is true so that Hidden = false is carried along.
        /// </summary>
        internal static void DrawHorizontalLine(List<ChartTypeDataSeries> dataSeries, double y, string name)
        {
            var series = new ChartTypeDataSeries
            {
                Name = name,
                Type = ChartTypeDataSeriesType.Line,
                Hidden = false,
                HiddenSpecified = true,
                Equation = new ChartTypeDataSeriesEquation
                {
                    Type = "Linear Regression"
                },
                Appearance = new ChartTypeDataSeriesAppearance
                {
                    LineColour = "Black"
                }
            };

            SetC(ref series, y);
            SetM(ref series, 0);

            dataSeries.Add(series);
        }

        private static void DrawFitLineByEquation(List<ChartTypeDataSeries> dataSeries, CurveFitBase fitBase,
            string fitMethodStr, string name, string color = null)
        {
            var fitParameters = fitBase.FitParameters;
            // With no fit parameters nothing is added, so the caller's list does not grow for this
            // fit.
            if (fitParameters == null) return;

            var series = new ChartTypeDataSeries
            {
                Name = name,
                Type = ChartTypeDataSeriesType.Line,
                Equation = new ChartTypeDataSeriesEquation
                {
                    Type = fitMethodStr
                }
            };

            if (!string.IsNullOrEmpty(color))
            {
                series.Appearance = new ChartTypeDataSeriesAppearance { LineColour = color, MarkerColour = color };
            }

            // Copies parameters into the equation by name. Names other than a, b, c, d and m are
            // ignored, and a repeated name keeps its last value.
            foreach (FitParameter param in fitParameters)
            {
                switch (param.Parameter)
                {
                    case "a":
                        SetA(ref series, param.Value);
                        break;
                    case "b":
                        SetB(ref series, param.Value);
                        break;
                    case "c":
                        SetC(ref series, param.Value);
                        break;
                    case "d":
                        SetD(ref series, param.Value);
                        break;
                    case "m":
                        SetM(ref series, param.Value);
                        break;
                }
            }

            dataSeries.Add(series);
        }

        /// <summary>
        /// Writes a and sets aSpecified, so the equation reports a as present.
        /// </summary>
        private static void SetA(ref ChartTypeDataSeries series, double a)
        {
            series.Equation.a = a;
            series.Equation.aSpecified = true;
        }

        private static void SetB(ref ChartTypeDataSeries series, double b)
        {
            series.Equation.b = b;
            series.Equation.bSpecified = true;
        }

        private static void SetC(ref ChartTypeDataSeries series, double c)
        {
            series.Equation.c = c;
        }

        private static void SetD(ref ChartTypeDataSeries series, double d)
        {
            series.Equation.d = d;
            series.Equation.dSpecified = true;
        }

        /// <summary>
        /// Writes the slope m and sets mSpecified. DrawHorizontalLine passes zero here to get a
        /// flat line.
        /// </summary>
        private static void SetM(ref ChartTypeDataSeries series, double m)
        {
            series.Equation.m = m;
            series.Equation.mSpecified = true;
        }
    }
}
