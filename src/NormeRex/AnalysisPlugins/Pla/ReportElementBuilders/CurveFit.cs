/*
 * Builds the XML report elements for a curve fit: a scatter chart of the fitted line with the
 * calibration points, and a table of fit parameters and goodness measures. Build yields the chart
 * first and then the table. Both elements get a sheet target from the same targetSheetName through
 * TargetSheetNameOrNull.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using Pla.ReportElementBuilders;
using NormeRex.AnalysisPlugins.Pla.ReportElementBuilders;

namespace NormeRex.AnalysisPlugins.Pla.ReportElementBuilders
{
    public static class CurveFit
    {
        /// <summary>
        /// This is an iterator, so nothing is built until the result is enumerated. Any exception
        /// from BuildChart, such as one from an empty point set, appears at enumeration rather than
        /// at this call.
        /// </summary>
        public static IEnumerable<XElement> Build(CurveFitBase curveFit, string targetSheetName = "")
        {
            yield return BuildChart(curveFit, targetSheetName);
            yield return CombinedCoefficientsAndGoodnessMeasures(curveFit, "Fit Results (Standards)", targetSheetName);
        }
        #region Table(s)
        #region Helpers
        /// <summary>
        /// Only the Hidden attributes on the chart series use this namespace; every other attribute
        /// name is unqualified.
        /// </summary>
        private static readonly XNamespace Exr = (XNamespace)"http://www.labreports.example/ReportExcelRender";
        #endregion
        /// <summary>
        /// Fit parameter rows come first, then goodness measure rows; XElement flattens each query
        /// into child Row elements. A parameter row holds its value and its plus-minus error as two
        /// Rep elements in one Col. If either collection is empty, it adds no rows, but the Header
        /// is still emitted.
        /// </summary>
        private static XElement CombinedCoefficientsAndGoodnessMeasures(CurveFitBase curveFit, string tableTitle, string targetSheetName)
        {
            return new XElement("GroupTable",
                                new XAttribute("Id", "CoefficientsAndGoodnessMeasuresTable"),
                                targetSheetName.TargetSheetNameOrNull(),
                                new XAttribute("RepOrientation","Horizontal"),
                               new XElement("Header", new XAttribute("TitleHeader", tableTitle)),
                               from coeff in curveFit.FitParameters
                               select new XElement("Row",
                                    new XElement("Col", coeff.Parameter),
                                    new XElement("Col",
                                        new XElement("Rep", coeff.Value.ResultValue()),
                                        new XElement("Rep", coeff.ErrorValue.PlusMinusErrorValue()))),
                               from measure in curveFit.GoodnessMeasures
                               select new XElement("Row",
                                                   new XElement("Col", measure.ShortName),
                                                   new XElement("Col", measure.Value.ResultValue())));
        }

        #endregion
        #region Chart(s)
        private static XElement BuildChart(CurveFitBase curveFit, string targetSheetName)
        {
            // The array is materialized once because it is read twice: for the axis bounds and for
            // the fit line series.
            var curvePoints = FitLinePoints.CreateFitLineDataPointsTuple(curveFit, true, false, 0).ToArray();
            var xs = curvePoints.Select(point => point.Item1).ToArray();
            // Min and Max throw InvalidOperationException when no fit line points are returned.
            // The bounds come only from the fit line X values, not from the calibration points;
            // for example, X values 0.1, 1 and 100 give Min 0.1 and Max 100.
            var xMin = xs.Min();
            var xMax = xs.Max();
            return new XElement("Chart",
                            new XAttribute("Id", "StandardsChart"),
                            targetSheetName.TargetSheetNameOrNull(),
                            new XAttribute("Type", "ScatterXY"),
                            new XAttribute("Title", "Standards Curve"),
                            new XElement("Axis",
                                new XAttribute("Id", "X"),
                                new XAttribute("Type", "Log"),
                                new XAttribute("Title", "Concentration (ng/mL)"),
                                new XAttribute("Min", xMin),
                                new XAttribute("Max", xMax)),
                            new XElement("Axis",
                                new XAttribute("Id", "Y"),
                                new XAttribute("Type", "Lin"),
                                new XAttribute("Title", "Measurement")),
                            new XElement("FitLine",
                                new XAttribute("Type", "Defined")),
                            new XElement("Data",
                                new XElement("Series",
                                    new XAttribute("Name", "4PL"),
                                    new XAttribute("Type", "FitLine"),
                                    new XAttribute(Exr + "Hidden", "true"),
                                    curvePoints.Select(point => new XElement("Point",
                                        new XAttribute("X", point.Item1),
                                        new XAttribute("Y", point.Item2)))),
                                new XElement("Series",
                                    new XAttribute("Name", "Standard"),
                                    new XAttribute("Type", "InputPoints"),
                                    new XAttribute(Exr + "Hidden", "true"),
                                    curveFit.DataCalibration.Select(point =>
                                        new XElement("Point",
                                            new XAttribute("X", point.X),
                                            new XAttribute("Y", point.Y)))))
                           );
        }
        #endregion
    }
}
