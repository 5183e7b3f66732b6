/*
 * Turns one plate's raw endpoint readings into a percent-growth analysis. For compound wells, each
 * replicate becomes percent growth relative to the same group's zero-reference and
 * positive-control values. Each compound group's values are then fitted point to point against
 * log10 concentration levels. Each fit is interpolated at 50, 0 and -50 percent growth to fill the
 * GI50, TGI and LC50 matrices. Calculate drives this path and returns the report XML.
 * BuildFitSeriesForReport runs twice: once for the report chart, which also fills the interpolant
 * matrices, and once for the analysis control chart, which is written to a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.Analysis;
using AssayPlugIns.ReportElements;
using AssayRun;
using NormeRex.PlugIns.Interfaces;
using AssayPlugIns.Utility;

namespace AssayPlugIns
{
    /// <summary>
    /// Overrides Calculate from the base class and reports through the AnalysisControlChartProduced
    /// flag whether an analysis control file was written.
    /// </summary>
    class PercentageGrowthInhibition : MantaFitPlugInBase, IAnalysisPlugIn, IAnalysisAdvice
    {
        /// <summary>
        /// Sample type ids used to select wells; the growth formula pairs each compound group with
        /// the positive-control and zero-reference values that have the same group number.
        /// </summary>
        private const int COMPOUND_TYPE_ID = 5;
        private const int POSITIVE_CONTROL_TYPE_ID = 4;
        private const int ZERO_REFERENCE_TYPE_ID = 27;

        #region Properties

        /// <summary>
        /// Set in Calculate once at least one compound group fits; WasAnalysisControlProduced
        /// returns this value.
        /// </summary>
        public Boolean AnalysisControlChartProduced { get; set; } // for IAnalysisAdvice

        #endregion
        
        #region Protected Methods

        /// <summary>
        /// The matrix indexes 0 to 4 are fixed positions that later code relies on:
        /// BuildFitSeriesForReport reads index 1, and AddFailedFit and AddInterpolants write to
        /// indexes 2 to 4.
        /// </summary>
        protected override XDocument Calculate()
        {
            // define report section to produce.
            ReportResults results = new ReportResults(5, false, LayoutWidth, LayoutHeight);
            results.ReplicateOrienatation = ReportResults.Orientation.Horizontal;
            results.IncludeSampleIcon = false;
            results.IncludePositions = false;

            // The raw matrix at index 0 is the input for the growth transform below.
            InitMatrix(results, 0, "Raw", true, false);
            Matrix matrixGrowth = InitMatrix(results, 1, "% Growth", true, false);
            matrixGrowth.NumberFormattingOptions = NumberFormattingOptions.DecimalPlaces(0);     // override default 1dp
            Matrix matrixGI50 = InitMatrix(results, 2, "GI50", true, false);
            matrixGI50.NumberFormattingOptions = NumberFormattingOptions.Exponent(2);
            Matrix matrixTGI = InitMatrix(results, 3, "TGI", true, false);
            matrixTGI.NumberFormattingOptions = NumberFormattingOptions.Exponent(2);
            Matrix matrixLC50 = InitMatrix(results, 4, "LC50", true, false);
            matrixLC50.NumberFormattingOptions = NumberFormattingOptions.Exponent(2);

            var plateNum = 0; // we only support one plate -index zero.
            PopulateRawDataEndpointMatrix(results[0], plateNum);

            const int INPUT_SERIES_INDEX = 1;   // we only produce a fit chart for the cmpounds, not the controls.
            // Only compound wells are transformed. Every other sample type becomes NA, and a
            // compound entry also becomes NA when its group has no valid positive-control or
            // zero-reference value.
            PopulateMatrixAsSimpleTransformWithReplicates(results[0], matrixGrowth, (sampleType, groupNum, inputReplicate) =>
            {
                if (sampleType.Id == COMPOUND_TYPE_ID)
                {
                    // need to fetch two other values from the results.
                    double controlValue;
                    bool isValidControl = (ResultsAccessRawDataEndpoint.GetGroupValue(plateNum, POSITIVE_CONTROL_TYPE_ID, groupNum, out controlValue));
                    double zeroValue;
                    bool isValidZero = (ResultsAccessRawDataEndpoint.GetGroupValue(plateNum, ZERO_REFERENCE_TYPE_ID, groupNum, out zeroValue));  // zero well 
                    if (!isValidControl || !isValidZero)
                    {
                        return ResultEndpoint.CreateNA();
                    }
                    // Each replicate passes separately through CalculateGrowthFactorTuple, so a
                    // bad control or zero value marks individual replicates with an error text
                    // instead of dropping the group.
                    return PerformOperationOnReplicate(inputReplicate, x => CalculateGrowthFactorTuple(x, zeroValue, controlValue), matrixGrowth.NumberFormattingOptions);
                }
                else
                {
                    return ResultEndpoint.CreateNA();
                }
            }
                                                       , plateNum);

            // Concentration levels come from table series 1 and are treated as log10 values; Min
            // and Max throw if that table yields no levels.
            var concLevels = GetTableDataAsDouble(INPUT_SERIES_INDEX);
            var minX = concLevels.Min();
            var maxX = concLevels.Max();
            const bool forAnalysisControl = false;
            // ToList forces the iterator to run now, so the interpolant and "Fit failed" rows are
            // added in group order before the results table is built. An empty list means no group
            // fitted.
            var series = BuildFitSeriesForReport(results, concLevels, minX, maxX, forAnalysisControl, plateNum).ToList();
            var isValid = series.Count > 0;
            if (isValid)
            {
                // We produce an analysis control chart in this case.
                AnalysisControlChartProduced = true;
                // The second pass repeats the fits with forAnalysisControl true, which skips
                // writing to the matrices, so the GI50/TGI/LC50 rows are not added twice.
                var seriesAnalCont = BuildFitSeriesForReport(results, concLevels, minX, maxX, !forAnalysisControl, plateNum).ToList();
                BuildFitChartAnalysisControl(minX, maxX, seriesAnalCont, LayoutWidth, plateNum);
            }
            // Generate 'AllSamples' table
            var replicatesToInclude = new List<Int32> { COMPOUND_TYPE_ID }; // only concerned with compound replicates
            // When no group fitted, the chart argument is null, which XElement ignores, so the
            // report holds only the table. The table lists compound replicates only.
            return new XDocument(new XElement("Report", isValid ? BuildFitChart(minX, maxX, series, false) : null,
                                              CreateResultsGroupTableForAllSamples(results, plateNum, replicatesToInclude, "")
                                                ));
        }

        /// <summary>
        /// Lazy iterator over compound groups, numbered from 1. A group whose point-to-point fit
        /// fails yields no series. In the report pass, a failed fit adds "Fit failed" labels and a
        /// successful fit adds interpolated concentrations, so each group adds one row to every fit
        /// matrix.
        /// </summary>
        private IEnumerable<XElement> BuildFitSeriesForReport(ReportResults results, Double[] concLevels, Double minX, Double maxX, Boolean forAnalysisControl, Int32 plateNum)
        {
            const int INDEX_RAW = 0;
            Matrix matrix = results[1];  // growth inhibition matrix, as built above.
            IEnumerator<Tuple<string, string>> colorSchemeEnumerator = ExcelChart.GetMarkerEnumerator();
            var numGroups = GetNumGroupsOfType(COMPOUND_TYPE_ID, plateNum);
            var showEquation = false;

            for (var groupNum = 1; groupNum <= numGroups; groupNum++)
            {
                // Points are read from the percent-growth matrix, not the raw one, paired with the
                // concentration levels.
                var points = BuildPointsListFromGroup(matrix, COMPOUND_TYPE_ID, groupNum, concLevels, INDEX_RAW, true);
                var mantaFit = new MantaFit(points.ToList());
                if (!mantaFit.PointToPoint())
                {
                    if (!forAnalysisControl)
                    {
                        AddFailedFit(results);
                    }
                    continue;
                }
                if (!forAnalysisControl)
                {
                    AddInterpolants(results, mantaFit);
                }
                String colourName;
                String colourId;
                // A marker colour is taken only for groups that fitted, so failed groups do not
                // use up a colour.
                ExcelChart.GetNextMarker(colorSchemeEnumerator, out colourId, out colourName);
                String seriesName = GetSampleId(COMPOUND_TYPE_ID, groupNum, 0, COMPOUND_TYPE_ID);


                // The analysis control chart draws the fit's own points as a line. The report
                // chart uses the input points, and the series is hidden further down.
                IEnumerable<XElement> fitDataSeries = forAnalysisControl
                                                          ? FitChart.BuildDataPoints(mantaFit.DataPoints, showEquation, false, true, true)
                                                          : mantaFit.CreateInputDataPoints();
                yield return new XElement("Series",
                                          new XAttribute("Name", seriesName),
                                          new XAttribute("Type", (forAnalysisControl ? "Line" : "General")),	// b.t.w. 'Line' has obvious theoretical meaning and ScatterXY means pair of points referring to each other.
                                          forAnalysisControl ? null : new XAttribute(ReportElementHelpers.XNamespaceExr + "Hidden", true), // hide it so that the datapoints are not show, just the fit line and curve.
                                          new XElement("Appearance",
                                                       new XAttribute("MarkerColour", colourId),
                                                       new XAttribute("Marker", colourName),
                                                       new XAttribute("LineShow", "true"),
                                                       new XAttribute("LineColour", colourId)),
                                                       fitDataSeries);


            }
        }



        #endregion

        #region Private Methods

        /// <summary>
        /// When we failed to find a fit for this input, just add extra table cells (few) and labels
        /// </summary>
        /// <param name="results"></param>
        private void AddFailedFit(ReportResults results)
        {
            // Indexes 2, 3 and 4 are GI50, TGI and LC50. One label in each keeps their rows in
            // step with the groups that did fit.
            for (int i = 2; i < 5; i++) // from GI50 (2) to LC50
            {
                results[i].Add(ResultEndpointGroup.CreateLabel("Fit failed"));
            }
        }

        private void AddInterpolants(ReportResults results, MantaFit fit)
        {
            // Incremented after each call: 2 gets the 50% target (GI50), 3 gets 0% (TGI), and 4
            // gets -50% (LC50).
            var fitGiTgiLc = 2; // the matrix index for the fit data

            AddInterpolant(/* GI50 */ results, fit, fitGiTgiLc++, 50);
            AddInterpolant(/* TGI */ results, fit, fitGiTgiLc++, 0);
            AddInterpolant(/* LC50 */ results, fit, fitGiTgiLc, -50);
        }

        /// <summary>
        /// Adds one cell to the matrix at index: either the concentration where the fit reaches the
        /// target percent growth, or a red label explaining why there is none.
        /// </summary>
        private static void AddInterpolant(ReportResults results, MantaFit fit, int index, double value)
        {
            Matrix matrixFit = results[index];
            var xInterpolant = fit.CalculateX(value);
            if (xInterpolant.valid)
            {
                // CalculateX returns a log10 concentration, so x = -6 becomes 1.00E-06.
                var concentration = Math.Pow(10, xInterpolant.x);
                matrixFit.Add(new ResultEndpointGroup(concentration, NumberFormattingOptions.Exponent(2)));
            }
            else
            {
                var ys = fit.DataPoints.Select(point => point.Y).ToArray();
                var xs = fit.DataPoints.Select(point => point.X).ToArray();
                var total = ys.Count();
                String yMessage;
                // Comparisons are strict. If every Y is above the target, the curve never falls to
                // it, so the result is reported as beyond the highest concentration; for example,
                // all values above 50 with a highest x of -4 gives "> 1.00E-04". A point exactly
                // equal to the target falls through to the fit's own message.
                if (ys.Where(y => y > value).Count() == total)
                {
                    var maxX = xs.Max();
                    yMessage = String.Format("> {0:0.00E+00}", Math.Pow(10, maxX));
                }
                else if (ys.Where(y => y < value).Count() == total)
                {
                    var minX = xs.Min();
                    yMessage = String.Format("< {0:0.00E+00}", Math.Pow(10, minX));
                }

                else
                {
                    yMessage = xInterpolant.message;
                }
                matrixFit.Add(ResultEndpointGroup.CreateLabel(yMessage, "Red"));
            }
        }

        /// <summary>
        /// Configures the matrix at the given index with a title, visibility, replicate/average
        /// flags and auto-fit, then returns it so the caller can override number formatting.
        /// </summary>
        private static Matrix InitMatrix(ReportResults results, Int32 index, string name, bool includeReplicates,
                                         bool includeAverage)
        {
            var m = results[index];
            m.Title = name;
            m.Include = true;
            m.IncludeReplicates = includeReplicates;
            m.IncludeAverage = includeAverage;
            m.AutoFit = true;
            return m;
        }


        private void BuildFitChartAnalysisControl(Double minX, Double maxX, List<XElement> series, Int32 layoutWidth, Int32 plateNum)
        {
            // Writes the chart with index 0's analysis control path, together with the
            // flagged-position info, to its own XML file rather than the report.
            string filePathAnalCount = GetAnalysisControlFilePath(0);
            var doc = new XDocument(new XElement("AnalysisControl", BuildFitChart(minX, maxX, series, true), CreateFlagInfo(layoutWidth, plateNum)));
            WriteXmlToFile(filePathAnalCount, doc);
        }

        protected XElement CreateFlagInfo(Int32 layoutWidth, Int32 plateNum)
        {
            // Flagged positions are turned into position ids using the layout width, so the ids
            // match the plate grid.
            var flaggedPositions = ResultsAccessRawDataEndpoint.GetFlaggedPositions(plateNum).ToArray();
            var positionDescriptors = flaggedPositions.Select(x => LayoutDetails.GetPositionId(x, layoutWidth));
            return CreateFlagInfoElement(flaggedPositions, positionDescriptors);
        }

        /// <summary>
        /// The X axis is linear over log10 concentrations, bounded by the level range. The Y axis
        /// is fixed at -100 to 100. Only the report chart gets a PNG size in centimetres; the
        /// analysis control chart has none.
        /// </summary>
        private static XElement BuildFitChart(Double minX, Double maxX, List<XElement> series, bool forAnalysisControl)
        {
            return new XElement("Chart",
                                ReportElementHelpers.NewAttributeId("Chart"),
                                forAnalysisControl ? null : new XAttribute(ReportElementHelpers.XNamespaceExr + "Width", "14"), // PNG cm
                                forAnalysisControl ? null : new XAttribute(ReportElementHelpers.XNamespaceExr + "Height", "25"), // PNG cm
                                new XAttribute("Type", "ScatterXY"),
                                new XAttribute("LegendPosition", "Right"),
                                new XElement("Axis",
                                             ReportElementHelpers.NewAttributeId("X"),
                                             new XAttribute("Type", "Lin"),
                                             new XAttribute("Title", "Log10 of Sample Concentration (Molar)"),
                                             new XAttribute("Min", minX.ToString()),
                                             new XAttribute("Max", maxX.ToString())),
                                new XElement("Axis",
                                             ReportElementHelpers.NewAttributeId("Y"),
                                             new XAttribute("Type", "Lin"),
                                             new XAttribute("Title", "Percentage Growth"),
                                             new XAttribute("Min", "-100"),
                                             new XAttribute("Max", "100")),
                                new XElement("FitLine", new XAttribute("Type", "Defined")),
                                new XElement("Data", series));
        }

        private Tuple<double, string> CalculateGrowthFactorTuple(double x, double zeroValue, double controlValue)
        {
            var ok = false;
            // ok is false only when the control and zero-reference values are effectively equal,
            // and that case gets an error text instead of a number.
            var value = CalculateGrowthFactor(x,zeroValue,controlValue, out ok);
            if(ok){
                return CreateTupleForValidResult(value);
            }
            else{
                return CreateTupleForInvalidResult("(Error Control = Zero)");
            }
        }

        public override bool WasAnalysisControlProduced(Int32 id)
        {
            // The id is ignored; the same flag is returned for any id.
            return AnalysisControlChartProduced;
        }
        /// <summary>
        /// ti is the test reading, tz the zero-reference reading and c the control reading. At or
        /// above tz, growth is scaled against the control range: with tz=20, c=120 and ti=70, the
        /// result is 100*50/100 = 50. Below tz, the result is the loss relative to tz: with ti=10
        /// and tz=20, it is 100*(-10)/20 = -50.
        /// </summary>
        static double CalculateGrowthFactor(double ti, double tz, double c, out bool isValid)
        {
            isValid = true;
            if (ti >= tz)
            {
                // A control within 1E-06 of the zero reference would give a near-zero divisor, so
                // the result is flagged invalid and returns 0.
                if (Math.Abs(c - tz) < 1E-06)
                {
                    isValid = false;
                    return 0;
                }
                return 100*(ti - tz) / (c - tz);
            }
            return 100*(ti - tz) / (tz);
        }
        #endregion
    }
}
