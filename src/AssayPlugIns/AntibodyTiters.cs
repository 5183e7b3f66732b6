/*
 * Works out antibody titers: each diluted sample group gets a linear regression of measurement
 * against log fold dilution, and its titer is the X that the fit's CalculateX returns for the
 * secondary-antibody-only average. Calculate finds the background and secondary-antibody averages
 * and lays out the result matrices. It then enumerates BuildFitSeriesForReport, which appends one
 * row per group to the slope, intercept, R² and titer matrices and yields chart series. A second
 * enumeration with the analysis-control flag rebuilds the series without touching the matrices and
 * writes them to the analysis control file. The report joins the chart, the average texts and a
 * results table.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using System.Linq;

using AssayRun;
using AssayPlugIns.Analysis;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;

namespace AssayPlugIns
{
    internal class AntibodyTiters : MantaFitPlugInBase
    {
        /// <summary>
        /// Set to true only by Calculate, and only when at least one group produced chart series;
        /// it is never reset to false here.
        /// </summary>
        public bool AnalysisControlChartProduced { get; set; }

        /// <summary>
        /// The id argument is ignored, so every id gets the same answer from the last Calculate
        /// run.
        /// </summary>
        public override bool WasAnalysisControlProduced(int id)
        {
            return AnalysisControlChartProduced;
        }

        protected override XDocument Calculate()
        {
            double backgroundAverage;
            // The result decides whether a blank-corrected input matrix exists and shifts every
            // later matrix index by one.
            bool isBlankCorrectionApplicable = IsBlankCorrectionApplicable((int)SampleGroupType.Background, TransformationSetForSettings.ONE_BASED_RESULT_1_TRANS_1_SET, out backgroundAverage);

            bool abIIBackgroundAverageValid;
            // When the group average is valid and blank correction applies, the background is
            // subtracted so it is on the same scale as the corrected points; for example 0.35 −
            // 0.05 gives 0.30. When it is invalid, the titer is solved at a measurement of 0.
            double abIIAverage = GetGroupAverageAndAdvise((int)SampleGroupType.AbIISubstrate, TransformationSetForSettings.ONE_BASED_RESULT_1_TRANS_1_SET, out abIIBackgroundAverageValid);
            if (!abIIBackgroundAverageValid)
            {
                abIIAverage = 0.0;
            }
            else
            {
                if (isBlankCorrectionApplicable)
                {
                    abIIAverage -= backgroundAverage;
                }
            }

            // Six matrices are raw, blank corrected, slope, intercept, R² and titer; without blank
            // correction there are five, and the blank-corrected one is dropped.
            ReportResults results = new ReportResults(isBlankCorrectionApplicable ? 6 : 5, false, LayoutWidth, LayoutHeight);
            results.ReplicateOrienatation = ReportResults.Orientation.Vertical;
            results.IncludePositions = false;
            results.IncludeSampleIcon = false;
 
            // i hands out matrix indices in call order, so the order of the InitMatrix blocks
            // below fixes the layout that BuildFitSeriesForReport and AddErrorMessage index into.
            int i = 0;
            Matrix matrixRaw = results[i++];
            InitMatrix(matrixRaw, "Raw");
            // InitMatrix sets Include to true, so hiding the input matrices must come after it.
            matrixRaw.Include = false;
            int zMatrixNumForInputs;
            Matrix matrixExptInputs;
            if (isBlankCorrectionApplicable)
            {
                matrixExptInputs = results[i++];
                InitMatrix(matrixExptInputs, "Blank Corrected");
                matrixExptInputs.Include = false;
                // This is the index of the Slope matrix, 2 here or 1 below.
                // BuildFitSeriesForReport reads points from the matrix one index before it and
                // writes results from it onward.
                zMatrixNumForInputs = 2;
            }
            else
            {
                // Without blank correction, the raw matrix is the input matrix for the fit.
                matrixExptInputs = matrixRaw;
                zMatrixNumForInputs = 1;
            }

            Matrix matrixSlope = results[i++];
            InitMatrix(matrixSlope, "Slope");
            Matrix matrixIntercept = results[i++];
            InitMatrix(matrixIntercept, "Intercept");
            Matrix matrixR2 = results[i++];
            InitMatrix(matrixR2, "R²");
            Matrix matrixTiter = results[i++];
            InitMatrix(matrixTiter, "Titer");

            // The blank-corrected matrix takes backgroundAverage, and both are filled for plate 0
            // before any fitting reads them.
            PopulateRawDataEndpointMatrix(matrixRaw, 0);
            if (isBlankCorrectionApplicable)
            {
                PopulateBackgroundCorrectedMatrix(matrixExptInputs, backgroundAverage, 0);
            }

            int transNumForDilutionValues = 1;
            // The dilutions give the chart's X axis range; LINQ Min and Max throw
            // InvalidOperationException if the table yields no values.
            double[] dilutions = GetTableDataAsDouble(transNumForDilutionValues);
            double minX = dilutions.Min();
            double maxX = dilutions.Max();

            // Parameters 2 and 3 bound the X window, inclusive at both ends, that points must fall
            // in to be used in the regression.
            double minRegressionX = GetParamDataAsDouble(2);
            double maxRegressionX = GetParamDataAsDouble(3);

            // ensure in environments where the user entered them the wrong way around this doesn't cause us problems.
            if (minRegressionX > maxRegressionX)
            {
                double tmp = maxRegressionX;
                maxRegressionX = minRegressionX;
                minRegressionX = tmp;
            }

            // ToList forces the lazy iterator to run here; the report run adds rows to the result
            // matrices.
            List<XElement> series = BuildFitSeriesForReport(results, zMatrixNumForInputs, transNumForDilutionValues, minX, maxX, minRegressionX, maxRegressionX, abIIAverage).ToList();
            // No series means every group failed its fit, because failing groups yield nothing.
            bool haveChart = series.Count > 0;

            if (haveChart)
            {
                // This is a bit unsatisfactory - have to rebuild some of the data, just to remove the regression lines for the analysis control
                AnalysisControlChartProduced = true;
                // Running the builder a second time for the analysis control adds no rows to the slope,
                // intercept, R² and titer matrices.
                List<XElement> seriesForAnalysisControl = BuildFitSeriesForReport(results, zMatrixNumForInputs, transNumForDilutionValues, minX, maxX, minRegressionX, maxRegressionX, abIIAverage, true).ToList();
                // Written to a separate file, so the analysis control can show the chart without
                // the report's hidden flags.
                BuildFitChartAnalysisControl(minX, maxX, seriesForAnalysisControl, layoutWidth: LayoutWidth);
            }

            // The group table shows the groups of type 5, the diluted samples
            // (SampleGroupType.Concentration) that the result matrices hold a row each for.
            List<int> plateLayoutMatrixIds = new List<int> { 5 };
            // LINQ to XML skips null content, so a missing chart or background text just leaves
            // that element out of the report.
            return new XDocument
            (
                new XElement("Report",
                    haveChart ? BuildFitChart(minX, maxX, series) : null,
                    CreateBackgroundCorrectionTextElement(isBlankCorrectionApplicable, backgroundAverage),
                    CreateAbIITextElement(isBlankCorrectionApplicable, abIIAverage),
                    CreateResultsGroupTableForAllSamples(results, 0, plateLayoutMatrixIds, "[MantaPlate]")
                )
            );
        }

        private XElement CreateBackgroundCorrectionTextElement(bool isBlankCorrectionApplicable, double backgroundAverage)
        {
            // Returns null when no blank correction was applied, which drops the line from the
            // report.
            return isBlankCorrectionApplicable ? ReportElements.ReportElementHelpers.NewTextElementNoRowSpacingAfter("Text", "Average Background: " + NumberFormattingHelpers.SignificantFigures(backgroundAverage)) : null;
        }

        private XElement CreateAbIITextElement(bool isBlankCorrectionApplicable, double abIIAverage)
        {
            // The "(Corrected)" tag appears only with blank correction; a null format argument
            // renders as empty text.
            return ReportElements.ReportElementHelpers.NewTextElementNoRowSpacingBefore("Text", String.Format("Secondary Antibody Only Average {0}: {1}", isBlankCorrectionApplicable ? "(Corrected)" : null, NumberFormattingHelpers.SignificantFigures(abIIAverage)));
        }

        /// <summary>
        /// Sets the title and shows replicates without averages; callers that want a matrix hidden
        /// set Include afterwards.
        /// </summary>
        private static void InitMatrix(Matrix matrix, string blankCorrected)
        {
            matrix.Title = blankCorrected;
            matrix.Include = true;
            matrix.IncludeReplicates = true;
            matrix.IncludeAverage = false;
            matrix.AutoFit = true;
        }

        private void BuildFitChartAnalysisControl(double minX, double maxX, List<XElement> series, int layoutWidth, int plateNum = 0)
        {
            // The chart here omits the report's Width and Height, and flag info for plate 0 by
            // default is appended alongside it.
            string filePath = GetAnalysisControlFilePath();
            XDocument doc = new XDocument(
                    new XElement("AnalysisControl",
                        BuildFitChart(minX, maxX, series, true),
                        CreateFlagInfo(layoutWidth, plateNum)
                    )
                );
            AnalysisPlugInBase.WriteXmlToFile(filePath, doc);
        }

        protected XElement CreateFlagInfo(int layoutWidth, int plateNum)
        {
            // Flagged well indices are turned into position ids using the layout width.
            int[] flaggedPositions = ResultsAccessRawDataEndpoint.GetFlaggedPositions(plateNum).ToArray();
            IEnumerable<string> names = flaggedPositions.Select(x => LayoutDetails.GetPositionId(x, layoutWidth));
            return CreateFlagInfoElement(flaggedPositions, names);
        }

        /// <summary>
        /// The exr Width and Height attributes are added only for the report chart. X is a log axis
        /// spanning the full dilution range, and each fit line is drawn from the series data.
        /// </summary>
        private static XElement BuildFitChart(double minX, double maxX, List<XElement> series, bool forAnalysisControl = false)
        {
            return new XElement("Chart", ReportElementHelpers.NewAttributeId("Chart"),
                forAnalysisControl ? null : new XAttribute(ReportElementHelpers.XNamespaceExr + "Width", "10"),
                forAnalysisControl ? null : new XAttribute(ReportElementHelpers.XNamespaceExr + "Height", "25"),
                new XAttribute("Type", "ScatterXY"),
                new XAttribute("Title", "Antibody Titer Plot"),
                new XAttribute("LegendPosition", "Right"),

                new XElement("Axis", ReportElementHelpers.NewAttributeId("X"), new XAttribute("Type", "Log"), new XAttribute("Title", "Fold Dilution"), new XAttribute("Min", minX.ToString()), new XAttribute("Max", maxX.ToString())),
                new XElement("Axis", ReportElementHelpers.NewAttributeId("Y"), new XAttribute("Type", "Lin"), new XAttribute("Title", "Measurement")),

                new XElement("FitLine", new XAttribute("Type", "Defined")),

                new XElement("Data", series.ToArray()));
        }

        // need background correction for each result
        private IEnumerable<XElement> BuildFitSeriesForReport(ReportResults results, int zMatrixNumForResultsStart, int transNumForDilutionValues, double minX, double maxX, double regressionXMin, double regressionXMax, double abIIAverage, bool forAnalysisControl = false, int plateNum = 0)
        {
            // Points come from the input matrix just before the results: blank-corrected when it
            // exists, otherwise raw.
            Matrix matrix = results[zMatrixNumForResultsStart - 1];

            // A fresh marker enumerator per call, taken once for each group that reaches a fit,
            // gives each such group its own marker and line colour.
            var markers = ExcelChart.GetMarkerEnumerator();

            // Concentration group ids run from 1 to this count on the given plate.
            int numGroups = GetNumGroupsOfType((int)SampleGroupType.Concentration, plateNum);
            double[] concentrations = GetTableDataAsDouble(transNumForDilutionValues);
            // A group is plotted replicate-by-dilution only when its replicate count equals the
            // number of dilution values.
            int requiredNumReplicatesToPlotOnIndividualSample = concentrations.Length;

            for (int id = 1; id <= numGroups; id++)
            {
                int numReplicates = GetNumReplicatesOfGroup((int)SampleGroupType.Concentration, id, plateNum);
                IEnumerable<FitPoint> dataPoints;
                // For example, 8 dilutions and 8 replicates pair each replicate with one dilution;
                // 16 replicates fall back to dilution columns.
                if (numReplicates == requiredNumReplicatesToPlotOnIndividualSample)
                {
                    // A series for each sample group
                    dataPoints = BuildPointsListFromGroup(matrix, (int)SampleGroupType.Concentration, id, concentrations, plateNum, true);
                }
                else
                {
                    // if the num replicates doesn't align with the dilutions, just create one series for each dilution column
                    dataPoints = BuildPointsListFromGroupWithDilutionColumns(matrix, (int)SampleGroupType.Concentration, id, transNumForDilutionValues, plateNum);
                }

                // Only points inside the inclusive regression window are fitted; the input-point
                // series below can still show the others.
                List<FitPoint> pointsToFit = dataPoints.Where(x => x.X >= regressionXMin && x.X <= regressionXMax).ToList();
                var uniqueNumLoggedConcentrations = pointsToFit.Select(x => x.X).Distinct().Count();
                // A line needs two distinct X values. Triplicates at a single dilution inside the
                // window give one distinct X and an error row instead of a fit.
                if (uniqueNumLoggedConcentrations < 2)
                {
                    if (!forAnalysisControl)
                        AddErrorMessage(results, zMatrixNumForResultsStart, "(Not enough points within specified X range)");
                    // Skipping yields no series for this group, while the error row keeps one row
                    // per group in each result matrix.
                    continue;
                }

                // LogDataX fits against the log of the dilution, matching the chart's log X axis.
                var fit = new MantaFit(pointsToFit) {LogDataX = true};

                if (!fit.LinearRegression())
                {
                    string err = string.Format("(Could not perform linear regression - {0})", fit.ErrorMessage);
                    if (!forAnalysisControl)
                        AddErrorMessage(results, zMatrixNumForResultsStart, err);
                
                    continue;
                }

                // Add results matrices for slope, intercept, r2, and titer result 
                int numMatricesForCoeffs = forAnalysisControl ? fit.NumCoeffs : AddMatricesForCoefficients(results, zMatrixNumForResultsStart, fit);
                // With start 2 and two coefficients, R² is matrix 4 and titer is matrix 5, the
                // last matrices Calculate laid out.
                Matrix r2MatrixForResults = results[zMatrixNumForResultsStart + numMatricesForCoeffs];
                if (!forAnalysisControl)
                    r2MatrixForResults.Add(new ResultEndpointGroup(fit.GetR2(), NumberFormattingOptions.SigFigs(4)));

                Matrix titerMatrixForResults = results[zMatrixNumForResultsStart + numMatricesForCoeffs + 1];
                double y = 0;
                string titerErr;
                // The analysis-control pass solves the titer without adding a row, and its error
                // text goes unused.
                if (forAnalysisControl)
                    fit.CalculateX(abIIAverage, out y, out titerErr);
                else
                    y = InterpolateAndAddResult(titerMatrixForResults, abIIAverage, fit);

                // Add last fit chart series for the linear regression results
                string marker, markerLegend;
                ExcelChart.GetNextMarker(markers, out marker, out markerLegend);

                // Each group's series carry its sample id as the name.
                string concentrationId = GetSampleId((int)SampleGroupType.Concentration, id, plateNum, (int)SampleGroupType.Concentration);

                XElement processedDataAppearance = new XElement("Appearance", new XAttribute("LineColour", marker));

                IEnumerable<XElement> inputPoints;
                if (forAnalysisControl)
                {
                    inputPoints = ReportElements.FitChart.BuildDataPoints(fit.DataPoints, true, false, true, true);                    
                }
                else
                {
                    inputPoints = fit.CreateInputDataPoints(); // Unprocessed - allows fit to show data points that were excluded from the regression range
                }

                // Input points are hidden in the report and shown in the analysis control.
                yield return
                    new XElement("Series",
                        new XAttribute("Name", concentrationId),

                        // force series to be unique rather than using automatic colours, plus use the marker specified in the unprocessed data from Excel 
                        // (so don't use a one give on the fit line - otherwise Prism ignores the marker given in the unprocessed data)
                        new XAttribute("Type", "InputPoints"),
                        forAnalysisControl ? null : new XAttribute(ReportElementHelpers.XNamespaceExr + "Hidden", true),
                        new XElement("Appearance", new XAttribute("MarkerColour", marker), new XAttribute("Marker", markerLegend)),
                        inputPoints
                    );
                
                // The fit line spans the whole axis range minX to maxX, not only the regression
                // window.
                yield return
                    new XElement("Series",
                        new XAttribute("Name", "Linear Regression"),
                        new XAttribute("Type", "FitLine"),
                        processedDataAppearance,
                        fit.CreateFitLineDataPoints(minX, maxX, true)
                    );

                // This draws a dashed horizontal line at the secondary-antibody level from the
                // axis start to the titer. For example, minX 100, titer 3200 and level 0.3 give
                // points (100, 0.3) and (3200, 0.3).
                yield return
                    new XElement("Series",
                        new XAttribute("Name", "Titer"),
                        new XAttribute("Type", "General"),
                        forAnalysisControl ? null : new XAttribute(ReportElementHelpers.XNamespaceExr + "Hidden", true),
                        new XElement("Appearance", 
                            new XAttribute("LineColour", marker), 
                            forAnalysisControl ? new XAttribute("MarkerColour", marker) : null, 
                            new XAttribute("Marker", "None"),
                            new XAttribute("LineDashType", "Dash")
                        ),
                        ReportXmlBuilder.CreateDataPointElement(minX, abIIAverage),
                        ReportXmlBuilder.CreateDataPointElement(y, abIIAverage)
                    );
            }
        }

        /// <summary>
        /// Writes into four consecutive matrices from the start index. With start 2, matrices 2, 3
        /// and 4 get empty results and matrix 5 gets the message label, so rows stay aligned across
        /// groups.
        /// </summary>
        private void AddErrorMessage(ReportResults results, int zMatrixNumForResultsStart, string message)
        {
            int matrixNum = zMatrixNumForResultsStart;
            // add an empty result for each of slope, intercept, r2 / titer as well as the error message
            for (int i = 0; i < 3; i++)
            {
                Matrix matrix = results[matrixNum++];
                matrix.Add(ResultEndpointGroup.CreateEmptyResult());
            }
            results[matrixNum++].Add(ResultEndpointGroup.CreateLabel(message));
        }

        /// <summary>
        /// Coefficient i+1, counted from 1, goes to matrix start+i; the returned count lets the
        /// caller find R² and titer.
        /// </summary>
        private int AddMatricesForCoefficients(ReportResults results, int zMatrixNumForResultsStart, MantaFit fit)
        {
            int numMatricesForCoefficients = fit.NumCoeffs;
            for (int i = 0; i < numMatricesForCoefficients; i++)
            {
                Matrix matrix = results[i + zMatrixNumForResultsStart];
                double val = fit.GetCoeffVal(i + 1); // 1-based

                matrix.Add(new ResultEndpointGroup(val, NumberFormattingOptions.SigFigs(4)));
            }
            return numMatricesForCoefficients;
        }

        /// <summary>
        /// Adds either the titer or the error text as the group's titer row. It returns y as
        /// CalculateX left it, even on failure, and the titer series is drawn to that X.
        /// </summary>
        private static double InterpolateAndAddResult(Matrix matrixTiter, double abIIAverage, MantaFit fit)
        {
            double y = 0;
            string err;
            if (fit.CalculateX(abIIAverage, out y, out err))
            {
                matrixTiter.Add(new ResultEndpointGroup(y, NumberFormattingOptions.SigFigs(4)));
            }
            else
            {
                matrixTiter.Add(new ResultEndpointGroup(err));
            }
            return y;
        }
    }
}
