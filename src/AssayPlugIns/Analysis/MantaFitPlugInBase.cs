/*
 * Fits a calibration curve to calibrator data and turns that fit into concentrations, back-fitted
 * values, recovery percentages and report XML. Each public or protected MantaFit overload gathers
 * x values, grouped y values and group labels in its own way: from one plate's input matrix, from
 * caller-supplied x values, from several plates joined together, or from bare arrays. All but the
 * array overload end in the private full overload, which builds fit points, can average them per
 * x, configures a MantaFit object, selects the fit method, writes concentrations into the output
 * matrix and builds back-fit, recovery and standard-error groups. It packs all of this into a
 * MantaFitResult, which the chart, parameter-table and data-table builders further down then read.
 * A plateNum of -1 marks a fit that pools several plates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Analysis;
using AssayPlugIns.ReportElements.Chart;
using AssayRun;
using NormeRex.PlugIns;
using AssayPlugIns.Utility;

namespace AssayPlugIns.Analysis
{
    /// <summary>
    /// Abstract base for analysis plug-ins that fit curves; it adds fitting and fit-report helpers
    /// on top of AnalysisPlugInBase and keeps only two mutable fields, the concentration captions
    /// used by the tables.
    /// </summary>
    public abstract class MantaFitPlugInBase : AnalysisPlugInBase
    {
        /// <summary>
        /// Default concentration caption; CreateFitDataTable compares the current fit-data caption
        /// with it to tell the table whether a custom caption is in use.
        /// </summary>
        private const string concentrationTextDefault = "Conc.";
        /// <summary>
        /// Caption for the group table, stored as set; the property getter turns each literal
        /// backslash-n pair into a real newline when it is read.
        /// </summary>
        private string concentrationTextForGroupTable = "Conc.";
        /// <summary>
        /// Caption for the fit data table; it starts equal to the default and changes only through
        /// the ConcentrationTextForFitDataTable setter.
        /// </summary>
        private string concentrationTextForFitDataTable = "Conc.";

        /// <summary>
        /// Immutable bundle of fit options, so a plug-in can build the settings once and pass them
        /// to the settings-based MantaFit overloads, which unpack every field into the long
        /// parameter lists.
        /// </summary>
        public class QuantitativeFitSettings
        {
            internal readonly string fitMethod;
            internal readonly string weightMethod;
            /// <summary>
            /// Forwarded as the transNumXValues argument, which chooses where GetXYValuesForType
            /// reads the calibrator x values from.
            /// </summary>
            internal readonly int transNumConcentrations;
            /// <summary>
            /// A value of -1 turns dilution factors off in the replicate output path and when
            /// points on the curve are built; any other value is passed to
            /// GetDilutionFactorsOfUnknowns.
            /// </summary>
            internal readonly int transNumDilutionFactors;
            /// <summary>
            /// Copied onto MantaFit.RejectYValuesOutsideCalibrators before the fit runs.
            /// </summary>
            internal readonly bool rejectYValuesOutsideCalibrators;
            /// <summary>
            /// Multiplies every calculated concentration; CalculateRecovery divides by it again, so
            /// recovery percentages do not depend on it.
            /// </summary>
            internal readonly double resultConversionFactor;
            /// <summary>
            /// Copied onto MantaFit.LogSmoothness; PerformTypicalLinearRegression passes 0.0 for
            /// it.
            /// </summary>
            internal readonly double logSmoothness;

            /// <summary>
            /// Goes only to the MantaFitResult, and to the factory in the array overload, not to
            /// the MantaFit object; it shapes how the result is shown, not how it is fitted.
            /// </summary>
            internal readonly bool isXAxisLog;
            internal readonly bool logDataX;
            internal readonly bool logDataY;
            /// <summary>
            /// Must be true when fitMethod is "Cubic Spline"; the core overload throws before
            /// fitting otherwise.
            /// </summary>
            internal readonly bool fitToAverage;
            /// <summary>
            /// Chooses between per-replicate and per-group-average paths, both when the output
            /// matrix is filled and when back-fit lists are built.
            /// </summary>
            internal readonly bool concentrationsCalculatesForEachReplicate;
            internal readonly MantaFit.ParameterOptimisationInitialEstimateMethod estimateMethod;
            internal readonly bool extrapolationEnabled;

            /// <summary>
            /// The parameter order differs from the field order: the reject flag is fifth and
            /// logSmoothness is last, so positional callers must follow this signature and not the
            /// field list.
            /// </summary>
            public QuantitativeFitSettings(string fitMethod, string weightMethod, int transNumConcentrations, int transNumDilutionFactors,
                 bool rejectYValuessideCalibrators,
                double resultConversionFactor,
                bool isXAxisLog, bool logDataX, bool logDataY, bool fitToAverage, bool concentrationsCalculatesForEachReplicate,
                MantaFit.ParameterOptimisationInitialEstimateMethod estimateMethod, bool extrapolationEnabled, double logSmoothness)
            {
                this.fitMethod = fitMethod;
                this.weightMethod = weightMethod;
                this.transNumConcentrations = transNumConcentrations;
                this.transNumDilutionFactors = transNumDilutionFactors;
                // The parameter name differs from the field it fills; this assignment is the only
                // link between them.
                this.rejectYValuesOutsideCalibrators = rejectYValuessideCalibrators;
                this.resultConversionFactor = resultConversionFactor;
                this.isXAxisLog = isXAxisLog;
                this.logDataX = logDataX;
                this.logDataY = logDataY;
                this.fitToAverage = fitToAverage;
                this.concentrationsCalculatesForEachReplicate = concentrationsCalculatesForEachReplicate;
                this.estimateMethod = estimateMethod;
                this.extrapolationEnabled = extrapolationEnabled;
                this.logSmoothness = logSmoothness;
            }
        }


        /// <summary>
        /// Settings-based entry point for one plate; it unpacks the settings object into the long
        /// overload and changes no values on the way.
        /// </summary>
        protected bool MantaFit(AssayRun.Matrix matrixNormalised, AssayRun.Matrix inputMatrix,
            AssayRun.Matrix outputMatrix, int type, int layoutWidth,
            QuantitativeFitSettings quantitativeFitSettings, out MantaFitResult resultToDisplay, int plateNum, NumberFormattingOptions backFitRecoveryNumberFormatting,
                            bool skipOutputGeneration = false)
        {
            // The settings field transNumConcentrations lands in the parameter named
            // transNumXValues, and concentrationsCalculatesForEachReplicate lands in
            // calculateResultsForReplicates.
            return MantaFit(matrixNormalised, inputMatrix, outputMatrix, type, layoutWidth,
                quantitativeFitSettings.fitMethod, quantitativeFitSettings.weightMethod,
                quantitativeFitSettings.transNumConcentrations, quantitativeFitSettings.transNumDilutionFactors,
                quantitativeFitSettings.resultConversionFactor, quantitativeFitSettings.isXAxisLog,
                quantitativeFitSettings.logDataX, quantitativeFitSettings.logDataY,
                quantitativeFitSettings.rejectYValuesOutsideCalibrators, quantitativeFitSettings.fitToAverage,
                quantitativeFitSettings.concentrationsCalculatesForEachReplicate, quantitativeFitSettings.estimateMethod,
                quantitativeFitSettings.extrapolationEnabled, quantitativeFitSettings.logSmoothness,
                skipOutputGeneration /*set to true to not output Concentration to output matrix. 
                                    Can set to true e.g. for Pooled Linearity as need Concentration outputs multiplied by the replicate level in PostProcess step*/,
                out resultToDisplay, plateNum, backFitRecoveryNumberFormatting);
        }

        /// <summary>
        /// Matrix-free overload for plain arrays. It skips grouping, averaging, advice and output
        /// writing and hands the points straight to MantaFitFactory.CreateAndIterpolate, which also
        /// interpolates the given y values.
        /// </summary>
        protected bool MantaFit(string fitMethod, string weightMethod, double[] xValues, double[] yValues, double[] yValuesToInterpolate,
            bool isXAxisLog, bool logDataX, bool logDataY, out MantaFitResult resultToDisplay)
        {
            // Zip pairs values by index and stops at the shorter array, so 5 x values with 4 y
            // values give 4 points; every point gets empty label and position text.
            var xyValues = xValues.Zip(yValues, (first, second) => new FitPoint(first, second, "", "")).ToList();
            return MantaFitFactory.CreateAndIterpolate(fitMethod, weightMethod, isXAxisLog, logDataX, logDataY, xyValues, yValuesToInterpolate, null, out resultToDisplay);
        }

        /// <summary>
        /// Reads the calibrator data for the given type from one plate's input matrix and then runs
        /// the core fit; the choice to build points-on-curve series comes from
        /// BuildAnalysisControl, not from a parameter.
        /// </summary>
        protected bool MantaFit(AssayRun.Matrix matrixNormalised, AssayRun.Matrix inputMatrix,
            AssayRun.Matrix outputMatrix, int type, int layoutWidth,
            string fitMethod, string weightMethod,
            int transNumXValues, int transNumDilutionFactors,
            double resultConversionFactor, bool isXAxisLog,
            bool logDataX, bool logDataY,
            bool rejectYValuesOutsideCalibrators, bool fitToAverage,
            bool calculateResultsForReplicates,
            MantaFit.ParameterOptimisationInitialEstimateMethod estimateMethod, bool extrapolationEnabled, double logSmoothness,
            bool skipOutputGeneartion,
            out MantaFitResult resultToDisplay, int plateNum, NumberFormattingOptions backFitRecoveryNumberFormatting)
        {
            double[] xValuesAll;
            ResultEndpointGroup[] yValuesAll;
            string[] groupLabels;

            // Fills the three out arrays for sample groups of the given type on plateNum; the core
            // overload relies on xValuesAll and yValuesAll matching index by index.
            GetXYValuesForType(inputMatrix, type, transNumXValues, out xValuesAll, out yValuesAll, out groupLabels, plateNum);

            return MantaFit(matrixNormalised, inputMatrix, outputMatrix, type, xValuesAll, yValuesAll, groupLabels, layoutWidth, fitMethod, weightMethod,
                transNumDilutionFactors, resultConversionFactor, isXAxisLog, logDataX, logDataY, rejectYValuesOutsideCalibrators, fitToAverage,
                calculateResultsForReplicates, estimateMethod, extrapolationEnabled, logSmoothness, skipOutputGeneartion, buildPointsOnCurveSeries: BuildAnalysisControl, resultToDisplay: out resultToDisplay,
                plateNum: plateNum, backFitRecoveryNumberFormatting: backFitRecoveryNumberFormatting);
        }


        /// <summary>
        /// Pools calibrators from several plates into a single fit. Input matrices and plate
        /// numbers are matched by list position, and the pooled arrays are fitted with plateNum -1,
        /// which turns on the across-plate standard error.
        /// </summary>
        protected bool MantaFit(List<AssayRun.Matrix> inputMatricesForPlates, AssayRun.Matrix outputMatrix, int type, int layoutWidth,
                                QuantitativeFitSettings quantitativeFitSettings,
                                bool skipOutputGeneartion,
                                out MantaFitResult resultToDisplay, List<int> plateNums, NumberFormattingOptions backFitRecoveryNumberFormatting)
        {
            // Every matrix needs its own plate number; a count mismatch throws before any data is
            // read.
            if (!(plateNums.Count == inputMatricesForPlates.Count))
                throw new ArgumentException();
            int numPlates = plateNums.Count;

            List<double> xValuesAll = new List<double>();
            List<ResultEndpointGroup> yValuesAll = new List<ResultEndpointGroup>();
            List<string> groupLabelsAll = new List<string>();
            // plateNum here is only the list index; plateNumActual is the real plate number. With
            // plateNums {2, 5}, the matrix at index 0 is read as plate 2 and the one at index 1 as
            // plate 5.
            for (int plateNum = 0; plateNum < numPlates; plateNum++)
            {
                int plateNumActual = plateNums[plateNum];
                Matrix inputMatrix = inputMatricesForPlates[plateNum];

                double[] xValues;
                ResultEndpointGroup[] yValues;
                string[] groupLabels;
                // Each plate is read with the same transNumConcentrations, so all plates take
                // their x values in the same way.
                GetXYValuesForType(inputMatrix, type, quantitativeFitSettings.transNumConcentrations, out xValues, out yValues, out groupLabels, plateNumActual);
                // Plates are appended one after another in list order, so x value, y group and
                // label that share an index within one plate still share an index in the pooled
                // lists.
                foreach (double currX in xValues)
                    xValuesAll.Add(currX);
                foreach (ResultEndpointGroup currYValue in yValues)
                    yValuesAll.Add(currYValue);
                foreach (string currGroupLabel in groupLabels)
                    groupLabelsAll.Add(currGroupLabel);
            }

            // Hands the pooled lists to the private overload, which fixes plateNum to -1 and
            // passes no matrices except the output matrix.
            return MantaFit(outputMatrix, type, layoutWidth,
                              quantitativeFitSettings, skipOutputGeneartion, out resultToDisplay,
                              xValuesAll, yValuesAll, groupLabelsAll, backFitRecoveryNumberFormatting);
        }


        /// <summary>
        /// Converts the pooled lists to arrays and calls the core overload with null normalised and
        /// input matrices and plateNum -1, so the result counts as an across-plate fit.
        /// </summary>
        private bool MantaFit(AssayRun.Matrix outputMatrix, int type, int layoutWidth,
                                QuantitativeFitSettings quantitativeFitSettings,
                                bool skipOutputGeneartion,
                                out MantaFitResult resultToDisplay, List<double> xValuesAll,
                                List<ResultEndpointGroup> yValuesAll, List<string> groupLabelsAll, NumberFormattingOptions backFitRecoveryNumberFormatting)
        {
            return MantaFit(null, null, outputMatrix, type, xValuesAll.ToArray(), yValuesAll.ToArray(), groupLabelsAll.ToArray(), layoutWidth, quantitativeFitSettings.fitMethod, quantitativeFitSettings.weightMethod,
                quantitativeFitSettings.transNumDilutionFactors, quantitativeFitSettings.resultConversionFactor, quantitativeFitSettings.isXAxisLog,
                quantitativeFitSettings.logDataX, quantitativeFitSettings.logDataY, quantitativeFitSettings.rejectYValuesOutsideCalibrators, quantitativeFitSettings.fitToAverage,
                quantitativeFitSettings.concentrationsCalculatesForEachReplicate, quantitativeFitSettings.estimateMethod, quantitativeFitSettings.extrapolationEnabled, quantitativeFitSettings.logSmoothness,
                skipOutputGeneartion /*set to true to not output Concentration to output matrix. 
                                    Can set to true e.g. for Pooled Linearity as need Concentration outputs multiplied by the replicate level in PostProcess step*/,
                buildPointsOnCurveSeries: BuildAnalysisControl, resultToDisplay: out resultToDisplay, plateNum: -1, backFitRecoveryNumberFormatting: backFitRecoveryNumberFormatting);
        }



        /// <summary>
        /// Overload for callers that already know the x values: only the y groups and labels are
        /// read from the input matrix, and the caller decides directly whether points-on-curve
        /// series are built.
        /// </summary>
        protected bool MantaFit(string fitMethod, string weightMethod, AssayRun.Matrix matrixNormalised, AssayRun.Matrix inputMatrix,
            AssayRun.Matrix outputMatrix, int type, int layoutWidth, double[] xValuesAll,
            int transNumDilutionFactors,
            double resultConversionFactor, bool isXAxisLog,
            bool logDataX, bool logDataY,
            bool rejectYValuesOutsideCalibrators, bool fitToAverage,
            bool calculateResultsForReplicates,
            bool skipOutputGeneartion,
            bool buildPointsOnCurveSeries,
            MantaFit.ParameterOptimisationInitialEstimateMethod estimateMethod,
            bool extrapolationEnabled,
            double logSmoothness,
            out MantaFitResult resultToDisplay,
            int plateNum,
            NumberFormattingOptions backFitRecoveryNumberFormatting)
        {
            ResultEndpointGroup[] yValuesAll;
            string[] groupLabels;

            // This GetXYValuesForType overload takes the x values as input and returns only the y
            // groups and labels that match them.
            GetXYValuesForType(inputMatrix, type, xValuesAll, plateNum, out yValuesAll, out groupLabels);

            return MantaFit(matrixNormalised, inputMatrix, outputMatrix, type, xValuesAll, yValuesAll, groupLabels, layoutWidth, fitMethod, weightMethod,
                transNumDilutionFactors, resultConversionFactor, isXAxisLog, logDataX, logDataY, rejectYValuesOutsideCalibrators, fitToAverage, calculateResultsForReplicates,
                estimateMethod, extrapolationEnabled, logSmoothness, skipOutputGeneartion, buildPointsOnCurveSeries, out resultToDisplay, plateNum, backFitRecoveryNumberFormatting);
        }


        /// <summary>
        /// Core fit. It checks the spline precondition, builds and counts fit points, fits,
        /// optionally writes concentrations, builds back-fit and recovery groups and a
        /// standard-error list, and returns everything in resultToDisplay. It returns false with a
        /// null result when there are too few distinct x values, and false with a partial result
        /// when the fit method fails.
        /// </summary>
        private bool MantaFit(AssayRun.Matrix matrixNormalised, AssayRun.Matrix inputMatrix,
            AssayRun.Matrix outputMatrix, int type, double[] xValuesAll, ResultEndpointGroup[] yValuesAll, string[] groupLabels, int layoutWidth,
            string fitMethod, string weightMethod,
            int transNumDilutionFactors,
            double resultConversionFactor, bool isXAxisLog, bool logDataX, bool logDataY,
            bool rejectYValuesOutsideCalibrators, bool fitToAverage,
            bool calculateResultsForReplicates,
            MantaFit.ParameterOptimisationInitialEstimateMethod estimateMethod, bool extrapolationEnabled, double logSmoothness,
            bool skipOutputGeneartion,
            bool buildPointsOnCurveSeries,
            out MantaFitResult resultToDisplay,
            int plateNum,
            NumberFormattingOptions backFitRecoveryNumberFormatting)
        {
            // The check runs before any points are built, so a spline request without averaging
            // fails fast with an exception and not with a false return.
            if (fitMethod == "Cubic Spline" && !fitToAverage)
            {
                throw new ArgumentException("With Cubic Spline, all x values must be unique so fitToAverage must be set to true.");
            }

            // plateNum -1 is the marker used by the multi-plate path; here it chooses the
            // across-plate standard error and turns off table condensing.
            bool givePlatewiseResultForAcrossPlates = (plateNum == -1);



            // Turns the grouped replicates into fit points; buildPointsOnCurveSeries is passed
            // through and also decides whether chart points are built further down.
            var includedReplicatesPoints = BuildIncludedReplicatesPointsList(xValuesAll, yValuesAll, groupLabels,
                                                                                layoutWidth, buildPointsOnCurveSeries);

            // Materialised once so that the ordering, the distinct count and the MantaFit
            // constructor all work on the same list and do not rebuild the points.
            var ps = includedReplicatesPoints.ToList();
            // Deferred LINQ query: sorting happens each time it is enumerated, by the averaging
            // step and later by whatever reads it inside MantaFitResult.
            var orderedPoints = ps.OrderBy(point => point.X);
            // Counts distinct x values, not points: x values {1, 1, 2} give 2, which is just
            // enough to get past the next check.
            var numUniqueXValues = ps.Select(point => point.X).Distinct().Count();


            // With zero or one distinct x there is nothing to fit, so the method stops before a
            // MantaFit object exists; the advice is only added when the method's required count is
            // above numUniqueXValues.
            if (numUniqueXValues < 2)
            {
                AddAdviceIfNotEnoughUniqueXValues(fitMethod, numUniqueXValues, TipType.Error /*immediately quit: can't fit*/);
                resultToDisplay = null;
                return false;
            }

            // Condensing only applies to single-plate fits where every group of the calibrator
            // type is a singlet; when it applies, the within-plate standard error is skipped.
            bool condenseTableIfSingleReplicate = (!givePlatewiseResultForAcrossPlates && AreAllGroupsOfTypeSinglet(type, plateNum));
            List<FitPoint> averagedList = null;
            if (fitToAverage)
            {
                // Averages points that share an x value, working from the sorted query;
                // averagedList stays null when averaging is off and is passed to the result as
                // null.
                averagedList = GetAverageFitToSinglePlatePoints(orderedPoints).ToList();
            }



            // Fits either the averaged points or all included points. A null or empty weightMethod
            // means no weight function; any other name is looked up through PluginSettingsHelpers.
            MantaFit mantaFit = new MantaFit(fitToAverage ? averagedList : ps, string.IsNullOrEmpty(weightMethod) ? null : PluginSettingsHelpers.GetWeightFunctionFromName(weightMethod))
            {
                LogDataX = logDataX,
                LogDataY = logDataY,
                RejectYValuesOutsideCalibrators = rejectYValuesOutsideCalibrators,
                InitialEstimateMethod = estimateMethod,
                ExtrapolationEnabled = extrapolationEnabled,
                LogSmoothness = logSmoothness,
            };

            // FitMethod both selects and runs the fit by name and reports success. The properties
            // set above must be in place before this call.
            if (!mantaFit.FitMethod(fitMethod))
            {
                // The same advice helper is used here as a warning; processing continues into
                // building a partial result.
                AddAdviceIfNotEnoughUniqueXValues(fitMethod, numUniqueXValues, TipType.Warning);
                /*this is just a warning and we continue, consistent with what the Excel Fit DLL did*/

                resultToDisplay = new MantaFitResult(inputMatrix, outputMatrix, isXAxisLog, fitToAverage, orderedPoints, averagedList,
                    ps, mantaFit, type, xValuesAll, yValuesAll,
                    mantaFit.ErrorMessage, condenseTableIfSingleReplicate, null, plateNum);

                return false;
            }


            List<ResultEndpoint> resultsWithStandardError;
            List<MantaFitResult.PointOnCurve> pointsOnCurveForChartSeries;
            List<ResultEndpointGroup> backFitListGrouped;
            List<ResultEndpointGroup> backFitRecoveryFromGroupedList;
            List<ResultEndpointGroup> backFitRecoveryFromGroupedListAverage;



            // Concentrations are written before the chart points are built, because
            // BuildCalculatedSeriesPoints reads endpoints from outputMatrix; with output skipped
            // it reads whatever the matrix already holds.
            if (!skipOutputGeneartion)
            {
                PopulateOutputMatrixWithMantaFit(calculateResultsForReplicates, inputMatrix, outputMatrix,
                               transNumDilutionFactors, resultConversionFactor,
                               mantaFit, plateNum);
            }

            // Back-fitting runs the calibrators' own y values back through the curve with no
            // dilution factor, so each group's value can be compared with its nominal x as a
            // recovery.
            if (calculateResultsForReplicates)
            {

                //back fitting to create chart series
                backFitListGrouped = PopulateBackFitListWithMantaFitReplicates(yValuesAll,
                    mantaFit, resultConversionFactor, outputMatrix.NumberFormattingOptions);

                // Recovery for each replicate against the nominal x value at the same index;
                // PrepareRecoveryCalc throws if the lengths differ.
                backFitRecoveryFromGroupedList = PopulateBackFitRecoveryListWithMantaFitReplicates(xValuesAll, backFitListGrouped,
                    resultConversionFactor, backFitRecoveryNumberFormatting);
            }
            else
            {
                // The average path converts each group's average y into one back-fitted
                // concentration.
                backFitListGrouped = PopulateBackFitListWithMantaFitAverage(yValuesAll, mantaFit, resultConversionFactor, outputMatrix.NumberFormattingOptions);

                backFitRecoveryFromGroupedList = PopulateBackFitRecoveryListWithMantaFitAverage(xValuesAll, backFitListGrouped,
                    resultConversionFactor, backFitRecoveryNumberFormatting);
            }

            //always average for backFitRecoveryFromGroupedListAverage non-NCDEha (calibrators are control types so this is fine)
            backFitRecoveryFromGroupedListAverage = PopulateBackFitRecoveryListWithMantaFitAverage(xValuesAll, backFitListGrouped,
                resultConversionFactor, backFitRecoveryNumberFormatting);

            // Points on the curve are built only on request, and even then only when outputMatrix
            // holds rows; otherwise the result gets null.
            if (buildPointsOnCurveSeries)
            {
                if (outputMatrix.Count > 0)
                {
                    // ToList forces the iterator at once, so its count checks throw here and not
                    // later inside the result.
                    pointsOnCurveForChartSeries = BuildCalculatedSeriesPoints(inputMatrix, outputMatrix, transNumDilutionFactors, plateNum).ToList();
                }
                else
                {
                    pointsOnCurveForChartSeries = null; //on multi-plate and during preview, not needed anyway
                }
            }
            else
            {
                pointsOnCurveForChartSeries = null;
            }


            //APC plate standard error (across plates), same idea as the NCDEha one below
            //NCDEha (across plate Std Err)
            //it's easier to do that here where we have label group types etc else we'd have to duplicate all the repositioning work if we used the outputs created in MantaFitReport.cs

            resultsWithStandardError = null;

            // Across-plate fits always get a standard error computed across plates; single-plate
            // fits get the within-plate one unless the table is condensed, in which case it stays
            // null. Both are formatted to 3 significant figures.
            if (givePlatewiseResultForAcrossPlates)
            {
                resultsWithStandardError = CalculateSampleStandardErrorAcrossPlates(yValuesAll.ToList(), AssayRun.NumberFormattingOptions.SigFigs(3));
            }
            else
            {
                if (!condenseTableIfSingleReplicate)
                    resultsWithStandardError = CalculateSampleStandardError(yValuesAll.ToList(), AssayRun.NumberFormattingOptions.SigFigs(3));
            }


            // Lists are copied to arrays for the result; the standard-error array stays null when
            // it was not computed.
            resultToDisplay = new MantaFitResult(inputMatrix, outputMatrix, isXAxisLog, fitToAverage, orderedPoints, averagedList,
                ps, mantaFit, type, xValuesAll, yValuesAll,
                backFitListGrouped.ToArray(), backFitRecoveryFromGroupedList.ToArray(), backFitRecoveryFromGroupedListAverage.ToArray(),
                resultsWithStandardError == null ? null : resultsWithStandardError.ToArray(),
                condenseTableIfSingleReplicate, pointsOnCurveForChartSeries, plateNum);

            return true;
        }

        /// <summary>
        /// NB: input and output matricies mush be in the selected plate num
        /// </summary>
        protected void PopulateOutputMatrixWithMantaFit(bool calculateResultsForReplicates, AssayRun.Matrix inputMatrix, AssayRun.Matrix outputMatrix,
           int transNumDilutionFactors,
           double resultConversionFactor, MantaFit mantaFit, int plateNumOutput)
        {
            // Dispatch on the replicate flag. The replicate path treats transNumDilutionFactors of
            // -1 as "no dilution factors", while the average path passes the value straight to
            // GetDilutionFactorsOfUnknowns.
            if (calculateResultsForReplicates)
            {
                PopulateMatrixWithMantaFitReplicates(inputMatrix, outputMatrix, mantaFit, resultConversionFactor,
                    transNumDilutionFactors, plateNumOutput);
            }
            else
            {
                PopulateMatrixWithMantaFitAverage(inputMatrix, outputMatrix, mantaFit, resultConversionFactor, transNumDilutionFactors, plateNumOutput);
            }
        }


        /// <summary>
        /// Iterator that pairs each input row with the matching output row and yields, for each row
        /// where both have an endpoint, a point with X as the calculated concentration and Y as the
        /// fitted input value. Because it is lazy, the count checks throw only when enumeration
        /// starts.
        /// </summary>
        protected IEnumerable<MantaFitResult.PointOnCurve> BuildCalculatedSeriesPoints(AssayRun.Matrix input, AssayRun.Matrix output,
            int transNumDilutionFactors, int plateNum, bool includeContainerInfoInLabel = false)
        {
            // Input, output and the sample-group list must all have one entry per row in the same
            // order; any mismatch throws InvalidProgramException.
            int numResults = input.Count();
            if (numResults != output.Count())
            {
                throw new System.InvalidProgramException();
            }

            // The group list gives each row's sample type and group number; both are used below to
            // pick dilution factors and build labels.
            List<System.Tuple<AnalysisPlugInBase.SampleType, int>> groups = GetSampleGroups(plateNum, null, false).ToList();
            if (numResults != groups.Count())
            {
                throw new System.InvalidProgramException();
            }

            double[] dilutionFactorsOfUnknowns = null;

            bool dilutionFactorApplies;

            // -1 switches dilution handling off completely; an empty factor list from
            // GetDilutionFactorsOfUnknowns also leaves it off and keeps the array null.
            if (transNumDilutionFactors == -1)
            {
                dilutionFactorApplies = false;
            }
            else
            {
                double[] dilutionFactorsOfUnknownsTemp = GetDilutionFactorsOfUnknowns(transNumDilutionFactors, plateNum);
                dilutionFactorApplies = dilutionFactorsOfUnknownsTemp.Any();
                if (dilutionFactorApplies)
                {
                    dilutionFactorsOfUnknowns = dilutionFactorsOfUnknownsTemp.ToArray();
                }
            }


            //plateNum may be -1 for across-plate fits (e.g. ELISA + MBC), but in that mode
            //we don't need to include container data anyway

            if (includeContainerInfoInLabel)
            {
                // A request for container info holds only for plate 0; any other plate number,
                // including -1, clears the flag.
                includeContainerInfoInLabel = plateNum == 0;
            }

            for (int resultIdx = 0; resultIdx < numResults; resultIdx++)
            {

                int groupType = groups[resultIdx].Item1.Id;
                int groupNum = groups[resultIdx].Item2;
                ResultEndpointGroup inputGroup = input[resultIdx];
                ResultEndpointGroup outputGroup = output[resultIdx];

                // Rows where either side lacks an endpoint are skipped, so the number of points
                // yielded can be lower than numResults.
                if (inputGroup.HasEndpoint && outputGroup.HasEndpoint)
                {
                    double yValueForPointOnCurveGraph = inputGroup.Endpoint.Value;
                    double calcOutputForPointOnCurveGraph = outputGroup.Endpoint.Value;

                    // Only unknowns have their dilution divided out. Group numbers start at 1, so
                    // group 3 uses factor index 2; with factor 10 an output of 50 becomes 5.
                    // Factors within 1e-6 of 1 are left alone.
                    if ((groupType == UNKNOWN) && dilutionFactorApplies)
                    {
                        double dilutionFactor = dilutionFactorsOfUnknowns[groupNum - 1];
                        if (Math.Abs(dilutionFactor - 1) > 1e-6)
                        {
                            /*CalculateConcentration returns concentration x dilution. Undo that. */
                            calcOutputForPointOnCurveGraph /= dilutionFactor;
                        }
                    }

                    // Output positions are preferred; input positions are used when the output
                    // group has none.
                    int[] positions = outputGroup.Positions ?? inputGroup.Positions;
                    string label = GetSampleId(groupType, groupNum, plateNum, 5 /*for non-label mode*/);
                    if (includeContainerInfoInLabel)
                    {
                        label += String.Format(" {0}", AnalysisPlugInBase.GetContainerReferenceForUser(plateNum));
                    }

                    // The X/Y order here is concentration first and measured value second,
                    // matching the axes of the fit chart; positions become CSV text for the
                    // point's second string.
                    FitPoint mantaFitPoint = new FitPoint(calcOutputForPointOnCurveGraph, yValueForPointOnCurveGraph, label, AnalysisPlugInBase.ToCsv(positions, false));

                    yield return new MantaFitResult.PointOnCurve(groupType, groupNum, mantaFitPoint);
                }
            }
        }


        /// <summary>
        /// Adds advice only when numUniqueXValues is below the count GetNumRequiredUniqueStandards
        /// gives for fitMethod, so the same helper serves as the hard error before fitting and the
        /// warning after a failed fit.
        /// </summary>
        private void AddAdviceIfNotEnoughUniqueXValues(string fitMethod, int numUniqueXValues,
            NormeRex.PlugIns.TipType tipType)
        {
            int numRequired = AssayPlugIns.Analysis.MantaFit.GetNumRequiredUniqueStandards(fitMethod);
            if (numUniqueXValues < numRequired)
            {
                /*Advice if not enough distinct standards values.
                Will also want to mention the same problem if they have fitted to the standards - 
                backed out values as they pass through the standards would also be single-valued making 
                things ambiguous.*/
                AddAdvice(tipType, AssayPlugIns.Analysis.MantaFit.GetWarningMessageForNotEnoughStandards(fitMethod),
                    string.Empty);
            }
        }


        /// <summary>
        /// Builds one recovery group per back-fitted group, computing recovery replicate by
        /// replicate against the nominal x at the same index, i.
        /// </summary>
        private List<ResultEndpointGroup> PopulateBackFitRecoveryListWithMantaFitReplicates(double[] xValuesAll,
                    List<ResultEndpointGroup> backFitList, double resultConversionFactor, NumberFormattingOptions numberFormattingOptions)
        {
            int numItems;
            // Checks that back-fit groups and x values have equal counts and starts an empty list
            // for the results.
            List<ResultEndpointGroup> backFitRecoveryList = PrepareRecoveryCalc(xValuesAll, backFitList, out numItems);

            for (int i = 0; i < numItems; i++)
            {
                var backFitResultGroup = backFitList[i];

                // Each replicate's back-fitted value becomes a recovery tuple; invalid tuples,
                // such as those for an x of zero, are carried as invalid replicates and not as
                // numbers.
                ResultEndpointGroup recoveryEndpointGroupForSample = CalculateGroupFromReplicates(backFitResultGroup, null, rep =>
                    PerformOperationOnReplicate(rep, x => CalculateRecovery(x, xValuesAll[i], resultConversionFactor), numberFormattingOptions),
                    numberFormattingOptions);
                backFitRecoveryList.Add(recoveryEndpointGroupForSample);
            }
            return backFitRecoveryList;
        }

        /// <summary>
        /// Average variant: one recovery value per group, computed from the group's back-fitted
        /// average against its nominal x.
        /// </summary>
        private List<ResultEndpointGroup> PopulateBackFitRecoveryListWithMantaFitAverage(double[] xValuesAll,
                List<ResultEndpointGroup> backFitList, double resultConversionFactor, NumberFormattingOptions numberFormattingOptions)
        {
            int numItems;
            List<ResultEndpointGroup> backFitRecoveryList = PrepareRecoveryCalc(xValuesAll, backFitList, out numItems);

            for (int i = 0; i < numItems; i++)
            {
                var backFitResultGroup = backFitList[i];

                ResultEndpointGroup recoveryEndpointGroupForSample = PerformOperationOnAverage(backFitResultGroup,
                    averageIn => CalculateRecovery(averageIn, xValuesAll[i], resultConversionFactor), numberFormattingOptions);
                backFitRecoveryList.Add(recoveryEndpointGroupForSample);
            }
            return backFitRecoveryList;
        }

        /// <summary>
        /// Shared guard for both recovery builders: numItems comes from the x values, and a
        /// back-fit list of another length throws ArgumentException.
        /// </summary>
        private static List<ResultEndpointGroup> PrepareRecoveryCalc(double[] xValuesAll, List<ResultEndpointGroup> backFitList, out int numItems)
        {
            numItems = xValuesAll.Length;
            if (!(numItems == backFitList.Count))
                throw new ArgumentException();
            return new List<ResultEndpointGroup>();
        }

        /// <summary>
        /// Recovery in percent: 100 times back-fitted over nominal, then divided by the conversion
        /// factor. The back-fitted value was already multiplied by that factor, so with factor
        /// 1000, nominal 5 and a raw back fit of 4.5, it gives 100 × 4500 / 5 / 1000 = 90.
        /// </summary>
        private Tuple<double, string> CalculateRecovery(double backFittedX, double originalX, double resultConversionFactor)
        {
            // An exact zero nominal x gives an invalid result carrying the NATEXT text, so there
            // is no division by zero.
            if (originalX == 0)
            {
                return CreateTupleForInvalidResult(ResultEndpoint.NATEXT);
            }
            else
            {
                double result = 100 * (backFittedX / originalX);

                //don't think result conversion factor makes sense here as recovery is such a % metric but been doing it for awhile...
                //it was not done before V12.9: tested this introduction on 7 December 2016
                result /= resultConversionFactor;
                return CreateTupleForValidResult(result);
            }
        }

        /// <summary>
        /// Back-fit per group from the group's average y, without dilution factors; invalid
        /// interpolations become invalid endpoints carrying the fit's message.
        /// </summary>
        private List<ResultEndpointGroup> PopulateBackFitListWithMantaFitAverage(AssayRun.ResultEndpointGroup[] yValuesAll, MantaFit mantaFit,
            double resultConversionFactor, NumberFormattingOptions numberFormattingOptions)
        {
            List<ResultEndpointGroup> backfitConcentrationsGroupedByValues = new List<ResultEndpointGroup>();

            foreach (var yValueResult in yValuesAll)
            {
                ResultEndpointGroup resultEndpointGroupForSample = PerformOperationOnAverage(yValueResult, average =>
                    ConvertPolationResultTuple(CalculateConcentrationNoDilutionFactor(average, mantaFit, resultConversionFactor)),
                    numberFormattingOptions);
                backfitConcentrationsGroupedByValues.Add(resultEndpointGroupForSample);

            }

            return backfitConcentrationsGroupedByValues;
        }

        /// <summary>
        /// Back-fit replicate by replicate, so each replicate of a group keeps its own back-fitted
        /// value or its own invalid message.
        /// </summary>
        private List<ResultEndpointGroup> PopulateBackFitListWithMantaFitReplicates(AssayRun.ResultEndpointGroup[] yValuesAll, MantaFit mantaFit,
            double resultConversionFactor, NumberFormattingOptions numberFormattingOptions)
        {

            List<ResultEndpointGroup> backfitConcentrationsGroupedByReplicates = new List<ResultEndpointGroup>();

            foreach (var yValueResult in yValuesAll)
            {
                ResultEndpointGroup resultEndpointGroupForSample = CalculateGroupFromReplicates(yValueResult, null, rep =>
                    PerformOperationOnReplicate(rep, x => ConvertPolationResultTuple(
                            CalculateConcentrationNoDilutionFactor(x, mantaFit, resultConversionFactor)), numberFormattingOptions),
                    numberFormattingOptions);
                backfitConcentrationsGroupedByReplicates.Add(resultEndpointGroupForSample);

            }

            return backfitConcentrationsGroupedByReplicates;
        }

        /// <summary>
        /// Fills the output matrix with one concentration per group, computed from the group's
        /// average y, with dilution factors fetched for plateNum and applied to unknowns.
        /// </summary>
        protected void PopulateMatrixWithMantaFitAverage(AssayRun.Matrix colInput,
            AssayRun.Matrix colOutput, MantaFit mantaFit,
            double resultConversionFactor, int transNumDilutionFactors, int plateNum)
        {
            double[] dilutionFactorsOfUnknowns = GetDilutionFactorsOfUnknowns(transNumDilutionFactors, plateNum);

            PopulateMatrixAsSimpleTransformWithoutReplicates(colInput, colOutput,
                (sampleType, groupNum, input) =>
                PerformOperationOnAverage(input, x => ConvertPolationResultTuple(CalculateConcentration(x, mantaFit,
                    resultConversionFactor, transNumDilutionFactors, dilutionFactorsOfUnknowns, sampleType, groupNum))
                , colOutput.NumberFormattingOptions), plateNum);
        }

        /// <summary>
        /// Fills the output matrix replicate by replicate, so every input replicate gets its own
        /// concentration.
        /// </summary>
        protected void PopulateMatrixWithMantaFitReplicates(AssayRun.Matrix colInput,
            AssayRun.Matrix colOutput, MantaFit mantaFit,
            double resultConversionFactor, int transNumDilutionFactors, int plateNum)
        {
            double[] dilutionFactorsOfUnknowns;
            // -1 means no dilution factors; passing null makes CalculateConcentration skip
            // ApplyDilutionFactorToUnknown.
            if (transNumDilutionFactors == -1)
            {
                dilutionFactorsOfUnknowns = null; //basic Fit plugin
            }
            else
            {
                dilutionFactorsOfUnknowns = GetDilutionFactorsOfUnknowns(transNumDilutionFactors,
                    plateNum);
            }
            PopulateMatrixAsSimpleTransformWithReplicates(colInput, colOutput,
                (sampleType, groupNum, inputReplicate) => PerformOperationOnReplicate(inputReplicate,
                 x => ConvertPolationResultTuple(CalculateConcentration(x, mantaFit, resultConversionFactor, transNumDilutionFactors, dilutionFactorsOfUnknowns, sampleType, groupNum))
                 , colOutput.NumberFormattingOptions), plateNum);
        }

        /// <summary>
        /// Converts an interpolation result into the value/message tuple that the PerformOperation
        /// helpers expect: the value when valid, otherwise only the fit's message with the NaN
        /// dropped.
        /// </summary>
        private Tuple<double, string> ConvertPolationResultTuple(Tuple<double, MantaFit.MantaPolationResult> polationTupleResult)
        {
            if (polationTupleResult.Item2.valid)
            {
                return CreateTupleForValidResult(polationTupleResult.Item1);
            }
            return CreateTupleForInvalidResult(polationTupleResult.Item2.message);
        }

        /// <summary>
        /// Called by CalcPool and CalcPoolToMean
        /// </summary>
        protected Tuple<double, MantaFit.MantaPolationResult> CalculateConcentrationNoDilutionFactor(double yValue, MantaFit mantaFit,
            double resultConversionFactor)
        {
            // A null factor array turns dilution off, so the placeholder type and group arguments
            // have no effect.
            return CalculateConcentration(yValue, mantaFit, resultConversionFactor, 0 /*doesn't apply*/, null, default(AnalysisPlugInBase.SampleType), 0/*don't apply*/);
        }


        /// <summary>
        /// Interpolates x for a y value from the fitted curve, applies the dilution factor to
        /// unknowns when factors are given, clamps negatives to zero and then applies the
        /// conversion factor. With an interpolated x of 2.5, no dilution and factor 1000 the result
        /// is 2500; an x of -0.3 becomes 0.
        /// </summary>
        protected Tuple<double, MantaFit.MantaPolationResult> CalculateConcentration(double yValue, MantaFit mantaFit,
                double resultConversionFactor,
                                            int transNumDilutionFactors, double[] dilutionFactorsOfUnknowns,
                                            AnalysisPlugInBase.SampleType sampleType, int groupNum)
        {
            // CalculateX does the inverse lookup on the fitted curve; its validity flag and
            // message travel along with the returned value.
            MantaFit.MantaPolationResult polationOutput = mantaFit.CalculateX(yValue);

            if (polationOutput.valid)
            {
                double xValue = polationOutput.x;
                if (dilutionFactorsOfUnknowns != null)
                {
                    ApplyDilutionFactorToUnknown(transNumDilutionFactors,
                        dilutionFactorsOfUnknowns, sampleType, groupNum, 
                        ref xValue);
                }

                // The clamp comes after dilution and before conversion, so a negative result ends
                // as exactly 0 whatever the factor.
                if (xValue < 0)
                {
                    /*done in assay Qual Plate plugin we need to play it safe here too - yet to see a 
                    scenario where this will come up, but prior behaviour, was not very useful as typically
                    you need the actual value to be able to troubleshoot (e.g. sample with large activity wouldn't
                    conj curve which would then not be fitted to standards and would all be 0 - TNG-4177,8,9,6389,10427)*/
                    xValue = 0;
                }

                xValue *= resultConversionFactor;

                return new Tuple<double, MantaFit.MantaPolationResult>(xValue, polationOutput);
            }
            else
            {
                // Invalid lookups return NaN together with the original result, so callers can
                // still report its message.
                return new Tuple<double, MantaFit.MantaPolationResult>(double.NaN, polationOutput);
            }
        }

        /// <summary>
        /// Calibrator type 0 is shown as "Calibrator" in red; any other type takes its name and
        /// colour from the sample-type lookups. NumPlates is passed so the chart can take the plate
        /// count into account.
        /// </summary>
        protected XElement CreateFitChart(MantaFitResult mantaFitResult, FitChartSettings chartSettings, string targetSheetName = "",
            int chartWidthExcelColumns = 8, IEnumerable<XElement> additionalSeries = null, bool forAnalysisControl = false)
        {
            string calibratorString = (mantaFitResult.calibratorType == 0) ? "Calibrator" : GetSampleTypeName(mantaFitResult.calibratorType);
            string colorString = (mantaFitResult.calibratorType == 0) ? "Red" : GetSampleTypeColourName(mantaFitResult.calibratorType);
            return FitChart.CreateFitChart(ReportElements.ReportElementHelpers.XNamespaceExr, mantaFitResult, chartSettings,
                this.NumPlates, calibratorString, colorString, targetSheetName, chartWidthExcelColumns,
                additionalSeries, forAnalysisControl);
        }

        /// <summary>
        /// Returns null when the fit produced no coefficients, so callers must be ready to get no
        /// table element.
        /// </summary>
        public XElement CreateFitParametersTable(MantaFit mantaFit, string targetSheetName = "",
                                                    string id = "FitParametersTable", XAttribute attribute = null)
        {
            if (mantaFit.NumCoeffs == 0)
            {
                //we might have used LC1 Ec50, etc, fit methods to produce our chart, but did not get a valid result
                return null;
            }
            return FitParametersTable.CreateFitParametersTable(ReportElements.ReportElementHelpers.XNamespaceExr, mantaFit, targetSheetName, id, attribute);
        }


        /// <summary>
        /// Iterator that yields an optional title header and then the fit data table. Nothing runs
        /// until it is enumerated, including the row-count checks, which throw ArgumentException
        /// for single-plate results whose x or back-fit counts differ from the number of calibrator
        /// groups.
        /// </summary>
        public IEnumerable<XElement> CreateFitDataTable(AssayRun.ReportResults results, MantaFitResult mantaFitResult, string concUnitsXAxis,
            string concUnitsBackFit, string rawText, string curveFitInputText, 
            bool blankCorrectionApplied, string fitDataTableTitle, int plateNumOfCurve, bool includeRaw,
            bool includeRawAverage, bool includeRawPcv, bool includeNormalised,
            bool includeNormalisedAverage, bool rawAndNormalisedButFitToRaw, bool includeStandardError,
            bool includeBackFit, bool includeBackFitAverage, bool includeBackFitPCV,
            string backfitText, bool includeRecovery, bool includeRecoveryAverage, NumberFormattingOptions numberFormattingOptionsForPcv,
                                        string targetSheetName = "", bool floatTable = false,
                                        string id = "FitDataTable")
        {
            if (!string.IsNullOrEmpty(fitDataTableTitle))
            {
                yield return ReportElementHelpers.NewTextElementTableHeader(fitDataTableTitle, false, targetSheetName);
            }

            string sampleIdText = "";
            // The sample ID column caption stays empty unless the results include positions;
            // "Well" is used when every group is a singlet, "Wells" otherwise.
            if (results.IncludePositions)
            {
                sampleIdText = results.AreAllGroupsSinglet ? "Well" : "Wells";
            }


            // Read through the property, so escaped newlines are already converted before the
            // caption is compared with the default below.
            string concentrationText = this.ConcentrationTextForFitDataTable;
            string standardErrorText = AnalysisPlugInBase.TextStandardError;

            int layoutWidth = results.LayoutWidth;
            // A standard plate of -1 marks an across-plate result, which changes how groups and
            // their positions are counted.
            bool acrossPlates = mantaFitResult.plateNumWithStandardOn == -1;

            int numInputRows = mantaFitResult.xValuesAll.Length;
            int numBackfitRows = mantaFitResult.yValuesAll.Length;


            int numGroups;
            List<IEnumerable<string>> groupsWithPositions;

            // For pooled results, plate and group counts are derived from the y groups themselves,
            // and positions come from the averaged replicate layout across those plates.
            if (acrossPlates)
            {
                int numPlates;
                AnalysisPlugInBase.GetNumPlatesNumGroups(mantaFitResult.yValuesAll, out numPlates, out numGroups); //magic to ensure label matches with group after replicate averaging in separate_labels, separate_plates modes

                groupsWithPositions = GetAverageReplicatePositionIds(mantaFitResult.yValuesAll, layoutWidth, numPlates).ToList();
            }
            else
            {
                // For one plate, the group count comes from the calibrator type on
                // plateNumOfCurve, and each group's positions are looked up by group numbers 1 to
                // numGroups on the plate that holds the standard.
                numGroups = GetNumGroupsOfType(mantaFitResult.calibratorType, plateNumOfCurve);
                // the wells of each calibrator group (the base's GetPositionsAsGroup would give a multi-dilution layout's rows)
                groupsWithPositions = Enumerable.Range(1, numGroups).Select(groupNum => LayoutDetails.GetPositionIdsOfGroup(LayoutListPlatePositionsForReport,
                    mantaFitResult.calibratorType, groupNum, layoutWidth, mantaFitResult.plateNumWithStandardOn)).ToList();

                if (!(numInputRows == numGroups))
                    throw new ArgumentException();
                if (!(numBackfitRows == numGroups))
                    throw new ArgumentException();
            }

            // Raw and normalised data are fetched only when the matching options ask for them;
            // otherwise empty sequences are passed in.
            yield return FitDataTable.CreateFitDataTable(new CreateFitDataTableParams(mantaFitResult,

                                                                                     GetRawDataForCalibratorGroupsIfNeeded(results, mantaFitResult, plateNumOfCurve, includeRaw,
                                    includeRawAverage, includeRawPcv),
                                                         GetNormalisedDataNeeded(results, mantaFitResult, plateNumOfCurve, rawAndNormalisedButFitToRaw, blankCorrectionApplied),

                                                         id, floatTable,
                                                         concUnitsXAxis, concentrationText == ConcentrationTextDefault,
                                                         concUnitsBackFit, rawText, curveFitInputText, blankCorrectionApplied, sampleIdText, standardErrorText,
                                                         GetSampleTypeName(mantaFitResult.calibratorType),
                                                         GetSampleTypeColourName(mantaFitResult.calibratorType), concentrationText,
                                                         numGroups, layoutWidth,
                                                         groupsWithPositions, results.IncludeColumnForDilutionFactors,
                                                         includeRaw,
                                                         includeRawAverage, includeRawPcv, includeNormalised, includeNormalisedAverage,
                                                         rawAndNormalisedButFitToRaw,
                                                         includeStandardError, includeBackFit, includeBackFitAverage, includeBackFitPCV,
                                                         backfitText,
                                                         includeRecovery,
                                                        includeRecoveryAverage, numberFormattingOptionsForPcv,
                                                        targetSheetName, DetermineReplicateOrientation(results, targetSheetName), results.GroupSeparatorStyle));
        }

        /// <summary>
        /// Exposes the constant default so subclasses and the data table can compare captions with
        /// it.
        /// </summary>
        protected string ConcentrationTextDefault { get { return concentrationTextDefault; } }

        /// <summary>
        /// Captions may hold a literal backslash followed by n; the getter turns each such pair
        /// into a newline, so the stored text and the returned text can differ.
        /// </summary>
        protected string ConcentrationTextForGroupTable
        {
            get
            {
                //xml holds "\\n" so need to substitute. This is a bit of a hack to move the text to a new line in xaml app tab
                return concentrationTextForGroupTable.Replace("\\n", "\n");
            }
            // Stores the value unchanged; the conversion happens only on read.
            set { concentrationTextForGroupTable = value; }
        }

        protected string ConcentrationTextForFitDataTable
        {
            get
            {
                //xml holds "\\n" so need to substitute. This is a bit of a hack to move the text to a new line in xaml app tab
                return concentrationTextForFitDataTable.Replace("\\n", "\n");
            }
            // Stores the value unchanged; this caption is also compared with the default when the
            // fit data table is built.
            set { concentrationTextForFitDataTable = value; }
        }

        /// <summary>
        /// A table placed on its own named sheet is always horizontal; otherwise it follows the
        /// report's replicate orientation.
        /// </summary>
        private static AssayRun.ReportResults.Orientation DetermineReplicateOrientation(AssayRun.ReportResults results, string targetSheetName)
        {
            if (!string.IsNullOrEmpty(targetSheetName))
            {
                //this table will always appear on a sheet in its own right, so force horizontal as for a group table, so replicates for a given sample will be grouped together
                return AssayRun.ReportResults.Orientation.Horizontal;
            }
            else
            {
                return results.ReplicateOrienatation;
            }
        }

        /// <summary>
        /// Normalised data is shown only in raw-and-normalised mode; it comes from result column 2
        /// when blank correction was applied and column 1 otherwise.
        /// </summary>
        private IEnumerable<ResultEndpointGroup> GetNormalisedDataNeeded(AssayRun.ReportResults results, MantaFitResult mantaFitResult, int plateNumOfCurve, bool rawAndNormalisedButFitToRaw, bool blankCorrectionApplied)
        {
            if (rawAndNormalisedButFitToRaw)
            {
                int reportResultsColumnIdx = blankCorrectionApplied ? 2 : 1;
                return GetResultEndpointGroupsForTypeInMatrix(results, mantaFitResult.calibratorType, reportResultsColumnIdx, plateNumOfCurve);
            }
            else
                return Enumerable.Empty<AssayRun.ResultEndpointGroup>();
        }

        /// <summary>
        /// Raw calibrator data comes from result column 0 and is fetched only when at least one raw
        /// option is on.
        /// </summary>
        private IEnumerable<ResultEndpointGroup> GetRawDataForCalibratorGroupsIfNeeded(AssayRun.ReportResults results, MantaFitResult mantaFitResult, 
            int plateNumOfCurve, bool includeRaw,
            bool includeRawAverage, bool includeRawPcv)
        {
            if (includeRaw || includeRawAverage || includeRawPcv)
            {
                return GetResultEndpointGroupsForTypeInMatrix(results, mantaFitResult.calibratorType, 0, plateNumOfCurve);
            }
            else
                return Enumerable.Empty<ResultEndpointGroup>();
        }


        /// <summary>
        /// Builds a floating fit table with no title. Because the title is null, no header is
        /// yielded, so First returns the table element itself; the normalised, normalised-average,
        /// back-fit-average and back-fit PCV options are forced off.
        /// </summary>
        public XElement CreateFitDataTableFloat(AssayRun.ReportResults results, MantaFitResult mantaFitResult,
                                                 string concUnitsXAxis, string concUnitsBackFit, string rawText,
                        string curveFitInputText, 
                        bool blankCorrectionApplied, int plateNum, bool includeRaw, bool includeRawAverage,
                        bool includeRawPcv,
                        bool rawAndNormalisedButFitToRaw, bool includeStandardError, bool includeBackFit,
                                                 bool includeBackFitAverage, bool includeBackFitPCV,
                                                 string backfitText, bool includeRecovery, bool includeRecoveryAverage,
                                                 NumberFormattingOptions numberFormattingOptionsForPcv,
                                                 string id = "FitDataTable")
        {            
            return CreateFitDataTable(results, mantaFitResult,
                concUnitsXAxis, concUnitsBackFit, rawText, curveFitInputText, blankCorrectionApplied, null, plateNum,includeRaw, includeRawAverage, includeRawPcv,
                false, false, rawAndNormalisedButFitToRaw, includeStandardError, includeBackFit, false, false, "", includeRecovery, includeRecoveryAverage,
                numberFormattingOptionsForPcv, targetSheetName: "", floatTable: true, id: id).First();
                                                        /*targetSheetName: "" assumes we want it to float at the top*/
        }

        /// <summary>
        /// Gets the points on curve series for the non-standard samples.
        /// </summary>
        protected IEnumerable<XElement> BuildNonStandardPointsSeriesForAnalysisControl(MantaFitResult mantaFitResult, 
            FitChartSettings chartSettings, List<MantaFitResult.PointOnCurve> pointsOnCurveForMultiPlate=null)
        {
            // Standard plate numbers below -1 throw; because this is an iterator, the exception
            // appears only when enumeration starts.
            if (!(mantaFitResult.plateNumWithStandardOn >= -1))
                throw new ArgumentException();

            // Pooled fits yield no series at all.
            if (mantaFitResult.plateNumWithStandardOn == -1)
            {
                yield break;
            }

            IEnumerable<MantaFitResult.PointOnCurve> pointOnCurves = mantaFitResult.pointsOnCurve;


            // Series are built only when points exist, chart settings are given, the add option is
            // on and the show count is positive.
            if ((pointOnCurves != null) && (chartSettings != null) && chartSettings.addPointsOnCurveSeriesOnChart &&
                    (chartSettings.showPointsOnCurveSeriesOnChart > 0))
            {
                // Keeps points that are not calibrators and whose X lies inside the result's x1 to
                // x2 range, optionally only passing ones, then groups their fit points by sample
                // type.
                var group =
                     pointOnCurves
                     .Where(point => (point.groupType != SampleTypeIdCalibrator)
                        && (point.fitPoint.X >= mantaFitResult.x1) && (point.fitPoint.X <= mantaFitResult.x2))
                     .Where(point => (chartSettings.behaviour.onlyPassingSamplePoints==false) || (point.IsInErrorAtPlateLevel() == 0))
                     .GroupBy(i => i.groupType, i => i.fitPoint);


                // One scatter series is produced per sample type present after filtering.
                foreach (var spG in group)
                {
                    int groupType = spG.Key;
                    string ss = ReportElementHelpers.XNamespaceExr.NamespaceName;
                    // Each visible point becomes a Data element with the type's colour, a star
                    // symbol, its label and its X and Y values; points that IsIncludedInFit
                    // rejects are dropped.
                    var groupSeries =
                        from gp in spG
                        where IsIncludedInFit(gp) /*filter out non-visible points*/
                        select ReportElementHelpers.NewElement(ReportElementHelpers.XNamespaceExr, "Data",
                                                    ReportElementHelpers.NewAttribute("ss", "Color", GetColorStringForSampleType(groupType, false)),
                                                    ReportElementHelpers.NewAttribute("ss", "Symbol", "Star"), new XElement(ReportElementHelpers.XNamespaceExr + "Label",
                                            gp.Label), gp.X, gp.Y);

                    const string title = "point on curve";

                    // Uses the behaviour settings for marker width and height and the type's
                    // colour, converted for HTML through ChartHelpers.
                    yield return FitChart.CreateScatterChartSeries(mantaFitResult, title, "Star", GetColourStringForSampleTypeInExcel(groupType),
                        groupSeries, false, 0, chartSettings.behaviour.nonStandardPointSeriesShapeWidth, chartSettings.behaviour.nonStandardPointSeriesShapeHeight, 1,
 ChartHelpers.ColourInExcelToHtml[GetColourStringForSampleTypeInExcel(groupType)], false, false, "FitChartColourSettings");
                    /*include first so in default mode legend and stats table ordering is as before where standards were first*/
                }


            }
        }

        /// <summary>
        /// Collects the flagged calibrator positions on plateNum, turns them into position IDs for
        /// the given layout width and passes both to CreateFlagInfoElement.
        /// </summary>
        protected XElement CreateFlagInfo(MantaFitResult mantaFitResult, int layoutWidth, int plateNum)
        {
            int[] positionsOfType = ResultsAccessRawDataEndpoint.GetFlaggedPositionsOfType(plateNum, AnalysisPlugInBase.SampleTypeIdCalibrator).ToArray();

            IEnumerable<string> posIds = positionsOfType.Select(x => LayoutDetails.GetPositionId(x, layoutWidth));

            return CreateFlagInfoElement(positionsOfType, posIds);
        }

        /// <summary>
        /// Linear regression with fixed settings on a log x axis: no weighting, no averaging,
        /// per-replicate results, extrapolation on, conversion factor 1, plate 0, and the
        /// crossing-point matrix used both as normalised and as input data.
        /// </summary>
        protected bool PerformTypicalLinearRegression(AssayRun.Matrix matrixCrossingPoint, AssayRun.Matrix matrixConc, AssayRun.ReportResults results, int transNumXValues, int transNumDilutionFactors, 
            out MantaFitResult linearRegressionResult)
        {
            return MantaFit(matrixCrossingPoint, matrixCrossingPoint, matrixConc,
                                                                AnalysisPlugInBase.SampleTypeIdCalibrator,
                                                                results.LayoutWidth, "LinearRegression", null,

                                                                transNumXValues, transNumDilutionFactors, 1, /*resultConversionFactor*/

                                                                 isXAxisLog: true, logDataX: false, logDataY: false, rejectYValuesOutsideCalibrators: false, fitToAverage: false,
                                                                 calculateResultsForReplicates: true, estimateMethod: AssayPlugIns.Analysis.MantaFit.ParameterOptimisationInitialEstimateMethod.Default,
                                                                 extrapolationEnabled: true,
                                                                 logSmoothness: 0.0 /*not relevant*/,
                                                                 skipOutputGeneartion: false,
                                                                 resultToDisplay: out linearRegressionResult, plateNum:0, backFitRecoveryNumberFormatting: NumberFormattingOptions.SigFigs(4));
        }

        /// <summary>
        /// Reads the y range of the fit's data points into minx and maxx and passes them to the
        /// base helper as max then min, to find matrix rows that fall outside that range.
        /// </summary>
        protected List<int> GetMatrixRowsOutsideStandardsRange(AssayRun.Matrix matrixRaw, MantaFit mantaFit)
        {
            double maxx;
            double minx;
            mantaFit.GetDataPointsMinMaxY(out minx, out maxx);

            var result = AnalysisPlugInBase.GetMatrixRowsOutsideStandardsRange(matrixRaw, maxx, minx);

            return result;
        }
    }
}
