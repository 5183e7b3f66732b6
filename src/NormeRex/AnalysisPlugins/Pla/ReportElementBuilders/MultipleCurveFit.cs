/*
 * Builds the report XML for several curve fits shown side by side: one scatter chart with every
 * fit overlaid, then one table comparing their coefficients and goodness measures. Build yields
 * the chart first and the table second. The input sequence is enumerated once for the chart and
 * again for the table, so a lazy source is evaluated on each pass. The chart's X range is pooled
 * from the calibration points of all fits. One marker enumerator is shared across the fits, so
 * each fit gets the next marker in the sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using Pla.Helpers;
using Pla.ReportElementBuilders;

namespace NormeRex.AnalysisPlugins.Pla.ReportElementBuilders
{
    using Common = global::Pla.ReportElementBuilders.Common;

    public static class MultipleCurveFit
    {
        /// <summary>
        /// Lazy: nothing is built until the caller enumerates. An empty curveFits throws
        /// InvalidOperationException at that point, from Min in the chart or First in the table.
        /// </summary>
        public static IEnumerable<XElement> Build(IEnumerable<FitResultInfo> curveFits, string chartTitle, string targetSheetName = null)
        {
            yield return BuildOverlaidChart(curveFits, chartTitle, targetSheetName);
            foreach (var fitResult in FitResults(curveFits, targetSheetName)) 
            {
                yield return fitResult;
            }
        }

        /// <summary>
        /// The first fit is the template for the rows. Its parameter list and goodness measures
        /// give the row labels, and every sample set then fills one column per row by looking up
        /// the same parameter name or measure type in its own fit. A fit missing a measure that the
        /// first fit has would fail in ByMeasure, depending on that method.
        /// </summary>
        private static IEnumerable<XElement> FitResults(IEnumerable<FitResultInfo> curveFitsIn, string targetSheetName)
        {
            FitResultInfo[] curveFits = curveFitsIn.ToArray();
            // First throws on an empty array, so at least one fit is required.
            FitResult firstFit = curveFits.First().FitResult;
            CurveFitBase fit = firstFit.Fit;
            // The header's leading empty Col sits above the row-label column, and one named Col
            // follows per sample set. With fits A and B, each row reads label, A's value, B's
            // value.
            yield return new XElement("GroupTable",
                                      new XAttribute("Id", "FitResultsTable"),
                                      Common.TargetSheetNameOrNull(targetSheetName),
                                      new XAttribute("RepOrientation", "Horizontal"),
                                      new XElement("Header",
                                                   new XElement("Col"),
                                                   from sampleSet in curveFits
                                                   select new XElement("Col", sampleSet.Name)),
                                      from rowCoeff in fit.FitParameters
                                      select
                                          new XElement("Row",
                                                       new XElement("Col", rowCoeff.Parameter),
                                                       from sampleSet in curveFits
                                                       select
                                                           new XElement("Col",
                                                                        Common.BuildCoeffReps(
                                                                            sampleSet.FitResult.Fit.FitParameters,
                                                                            rowCoeff.Parameter))),
                                      from rowGoodnessMeasures in fit.GoodnessMeasures
                                      select
                                          new XElement("Row",
                                                       new XElement("Col", rowGoodnessMeasures.ShortName),
                                                       from sampleSet in curveFits
                                                       select
                                                           new XElement("Col",
                                                                        Common.ResultValue(
                                                                            sampleSet.FitResult.Fit.GoodnessMeasures.
                                                                                ByMeasure(rowGoodnessMeasures.Type).
                                                                                Value))));

        }

        /// <summary>
        /// Flattens the X value of every calibration point of every fit into one sequence, with
        /// duplicates kept, for the chart's shared range.
        /// </summary>
        private static IEnumerable<double> GetAllXPointsFromAllFits(IEnumerable<FitResult> curveFits)
        {
            foreach (var curveFitDataPoint in curveFits.SelectMany(curveFit => curveFit.Fit.DataCalibration.Select(point => point.X)))
            {
                yield return curveFitDataPoint;
            }
        }

        private static XElement BuildOverlaidChart(IEnumerable<FitResultInfo> curveFitsInfo, string chartTitle, string targetSheetName)
        {
            // Materialised once because both Min and Max scan it. For example, fits with X
            // spanning 1–100 and 2–400 give an axis Min of 1 and Max of 400.
            var allXPoints = GetAllXPointsFromAllFits(curveFitsInfo.Select(x => x.FitResult)).ToArray();
            double minX = allXPoints.Min();
            double maxX = allXPoints.Max();
            var markerEnumerator = MarkersSequence.GetMarkerEnumerator();
            return
                new XElement("Chart",
                             new XAttribute("Id", "PLAChart"),
                             Common.TargetSheetNameOrNull(targetSheetName),
                             new XAttribute("Type", "ScatterXY"),
                             new XAttribute("Title", chartTitle),
                             new XElement("Axis",
                                          new XAttribute("Id", "X"),
                                          new XAttribute("Type", "Log"),
                                          new XAttribute("Title", "Dilution"),
                                          new XAttribute("Min", minX),
                                          new XAttribute("Max", maxX)),
                             new XElement("Axis",
                                          new XAttribute("Id", "Y"),
                                          new XAttribute("Type", "Lin"),
                                          new XAttribute("Title", "Measurement")),
                             new XElement("FitLine", new XAttribute("Type", "Defined")),
                             new XElement("Data",
                                          from fit in curveFitsInfo
                                          select BuildSeriesForFit(fit, true, false, minX, maxX, markerEnumerator)));
        }

        /// <summary>
        /// Emits two series for one fit, drawn in the same colour so the line and its points pair
        /// visually. The first is the fitted curve, sampled over the chart-wide minX..maxX with
        /// extrapolation beyond X disallowed. The second is the raw calibration points with this
        /// fit's marker. The log flags passed in must match the axis types for the line points to
        /// be spaced correctly.
        /// </summary>
        private static IEnumerable<XElement> BuildSeriesForFit(FitResultInfo fitResultInfo, bool isXAxisLog, bool isYAxisLog, double minX, double maxX, IEnumerator<Tuple<string, string>> markerEnumerator)
        {
            CurveFitBase fit = fitResultInfo.FitResult.Fit;
            var fitLinePointsPlus = FitLinePoints.CreateFitLineDataPointsTuple(fit, minX, maxX, isXAxisLog, isYAxisLog, allowExtrapolationBeyondX: false).ToArray();
            string markerType;
            string markerPath;
            // Runs on the first MoveNext of this iterator, which advances the shared enumerator
            // exactly once per fit.
            MarkersSequence.GetNextMarker(markerEnumerator, out markerType, out markerPath);
            // The curve series has a fixed name and its legend entry turned off, so the legend
            // lists fits by the point series name instead.
            yield return new XElement("Series",
                                      new XAttribute("Name", "4PL"),
                                      new XAttribute("Type", "FitLine"),
                                      new XAttribute(Common.Exr + "Hidden", "true"),
                                      new XAttribute("ShowLegend", "false"),
                                      new XElement("Appearance", new XAttribute("LineColour", fitResultInfo.Colour)),
                                      from point in fitLinePointsPlus select
                                          new XElement("Point", new XAttribute("X", point.Item1), new XAttribute("Y", point.Item2)));
            yield return new XElement("Series",
                                      new XAttribute("Name", fitResultInfo.Name),
                                      new XAttribute("Type", "InputPoints"),
                                      new XAttribute(Common.Exr + "Hidden", "true"),
                                      new XElement("Appearance", new XAttribute("MarkerColour", fitResultInfo.Colour), new XAttribute("Marker", markerPath)),
                                          from point in fit.DataCalibration select
                                          new XElement("Point", new XAttribute("X", point.X), new XAttribute("Y", point.Y)));
        }
    }
}
