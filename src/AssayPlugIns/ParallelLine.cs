/*
 * Runs a parallel-line potency analysis. It turns each plate's raw endpoint data into
 * dose–response points and fits a 4PL or 5PL logistic curve to the single standard group (type 2,
 * group 1). It then fits every type 5 group on every plate, optionally with A and/or D fixed from
 * settings or from the standard curve. Each non-standard fit's coefficients are compared with the
 * standard's as a percentage difference against the acceptance range. Outcome, IC50 and relative
 * potency go into per-plate result matrices whose row order SetupMatrices fixes. Calculate sets up
 * settings, matrices, x range and dose layout before DoFits, whose fit list then feeds the report
 * chart and the analysis-control file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns;
using AssayPlugIns.Analysis;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;
using AssayRun;
using NormeRex.PlugIns;

namespace AssayPlugIns
{
    class ParallelLine : MantaFitPlugInBase
    {
        protected override XDocument Calculate()
        {
            // Runs before anything below reads LayoutWidth or LayoutHeight.
            UpdateLayoutDimensionsIfNeeded();

            var settings = GetParallelLineSettings();

            var results = CreateResultsForPlates();

            double minX, maxX;
            // Table 1 holds the dose values; the chart's x range and the DoseLayout x values both
            // come from it, so axis and points agree.
            const int transNumForDilutionValues = 1;
            GetMinMaxXRangeToPlot(transNumForDilutionValues, out minX, out maxX);

            var acceptance = settings.Acceptance.PercentageRange;
            var doseLayout = CreateDoseLayout(transNumForDilutionValues);

            List<MantaFitResultForGroup> fitResultsForGroups;
            // False only when the reference curve could not be fitted; fitResultsForGroups is then
            // null and the method returns null, so no report is produced.
            var pass = DoFits(results, doseLayout, acceptance, out fitResultsForGroups);

            if (pass)
            {
                // Report-chart variant of the series, in which input points of groups that were
                // not accepted are hidden.
                var fitSeriesForCheckingAcceptance = BuildFitSeries(fitResultsForGroups, minX, maxX, acceptance, false).ToList();
                var thereWasAtLeastOneCalculatedSeries = fitSeriesForCheckingAcceptance.Count > 0;
                if (thereWasAtLeastOneCalculatedSeries)
                {
                    // Read back by WasAnalysisControlProduced.
                    AnalysisControlChartProduced = true;
                }

                // A second enumeration over the same fit results builds the analysis-control
                // variant, with calculated series and all input points marked hidden.
                var fitSeriesForAnalysisControl = BuildFitSeries(fitResultsForGroups, minX, maxX, acceptance, true).ToList();
                BuildFitChartAnalysisControl(minX, maxX, fitSeriesForAnalysisControl, fitResultsForGroups, LayoutWidth, 0);

                // wasAccepted is false both for groups outside the acceptance range and for groups
                // whose fit failed, so either case adds the note below.
                var fitParameterFlaggedAsNotInAcceptanceCriteria = fitResultsForGroups.Any(x => !x.wasAccepted);

                var tableRows = new List<int>() { 2, 5 };

                // LINQ to XML ignores null content, so the chart and the closing note simply drop
                // out when their conditions are false.
                var reportElements = new XDocument(
                    new XElement("Report",
                                 thereWasAtLeastOneCalculatedSeries ? BuildFitChart(minX, maxX, fitSeriesForCheckingAcceptance, false) : null,
                                 ReportElementHelpers.NewTextElement("Text", string.Format("Acceptance Criteria Range: {0}%", acceptance.ToString()), 0, ""),
                                 CreateResultsGroupTableForAllSamplesAllPlates(results, tableRows),
                                 fitParameterFlaggedAsNotInAcceptanceCriteria
                                     ? ReportElementHelpers.NewTextElement("Text", "Parameter values highlighted in red are outside the acceptance criteria range.", 0, "")
                                     : null
                        ));
                return reportElements;

            }
            return null;
        }

        private PlugInSettings.ParallelLine GetParallelLineSettings()
        {
            // The as cast yields null when Settings is of another type, and
            // UpdateSettingsIfRequired then substitutes defaults.
            var parallelLineSettings = Settings as PlugInSettings.ParallelLine;
            parallelLineSettings = UpdateSettingsIfRequired(parallelLineSettings);
            return parallelLineSettings;
        }

        private PlugInSettings.ParallelLine UpdateSettingsIfRequired(PlugInSettings.ParallelLine parallelLineSettings)
        {
            // Defaults are an unconstrained 4PL fit and an acceptance range read from parameter 2;
            // a new default object is built on every call, so each settings read sees the current
            // parameter value.
            if (parallelLineSettings == null)
            {
                // User has not updated the Settings to use the new format                
                return new PlugInSettings.ParallelLine()
                {
                    Method = new PlugInSettings.ParallelLineMethod()
                    {
                        Fit = PlugInSettings.ParallelLineMethodFit.Item4PL,
                        FitSpecified = true,
                    },
                    Acceptance = new PlugInSettings.ParallelLineAcceptance()
                    {
                        PercentageRange = GetParamDataAsDouble(2)
                    }
                };
            }
            return parallelLineSettings;
        }

        /// <summary>
        /// Immutable description of a group's doses: how many replicates each dose has, whether
        /// they are filled across (fill direction "Across"), and the x value of each dose step.
        /// </summary>
        class DoseLayout
        {
            private int _doseReplicateCount;
            private bool _isDoseReplicateFilleAcross;
            private double[] _xValues;

            public DoseLayout(int doseReplicateCount, bool isDoseReplicateFilleAcross, double[] xValues)
            {
                _doseReplicateCount = doseReplicateCount;
                _isDoseReplicateFilleAcross = isDoseReplicateFilleAcross;
                _xValues = xValues;
            }

            public int DoseReplicateCount
            {
                get { return _doseReplicateCount; }
            }

            public bool IsDoseReplicateFilleAcross
            {
                get { return _isDoseReplicateFilleAcross; }
            }

            public double[] XValues
            {
                get { return _xValues; }
            }
        }

        private DoseLayout CreateDoseLayout(int transNumForDilutionValues)
        {
            int doseReplicateCount;
            string doseReplicateFillDirection;
            GetDoseReplicateSettings(out doseReplicateCount, out doseReplicateFillDirection);

            // Any fill direction other than the exact string "Across" counts as not across.
            return new DoseLayout(doseReplicateCount, doseReplicateFillDirection == "Across", GetTableDataAsDouble(transNumForDilutionValues));
        }

        private void GetDoseReplicateSettings(out int doseReplicateCount, out string doseReplicateFillDirection)
        {
            // The number of user table entries picks the layout: 3 means one replicate per dose
            // filled across, 5 means count and direction come from parameters 3 and 4, and 4 or
            // any other count throws.
            switch (AssayRunDetails.Assay.UserData.TableData.Length)
            {
                // Position 2 may have been modified in Analysis Plug-in Settings 
                case 3:
                    doseReplicateCount = 1;
                    doseReplicateFillDirection = "Across";
                    break;

                case 5:
                    doseReplicateCount = GetParamDataAsInt(3);
                    doseReplicateFillDirection = GetParamDataAsString(4);
                    break;

                case 4: // 3 are used for existing AssayParameters (result)
                default:
                    throw new InvalidProgramException();

            }
        }

        private ReportResults[] CreateResultsForPlates()
        {
            int numPlates = GetNumPlates();
            var results = new ReportResults[numPlates];
            for (var plateNum = 0; plateNum < numPlates; plateNum++)
            {
                // For 4PL this is 8 rows: 0 fit data, 1–4 coefficients, 5 R², 6 result label, 7
                // relative potency; 5PL adds one coefficient row, giving 9.
                var numRows = NumCoeffs + 4; // Fit + Parameters + R2 + 1 'Pass/Fail' + 1 'Relative Potency' (Main result)

                results[plateNum] = new ReportResults(numRows, AreAllGroupsSinglet(plateNum), LayoutWidth, LayoutHeight)
                {
                    IncludePositions = false,
                    IncludeSampleIcon = true
                };
                var matrices = SetupMatrices(results[plateNum]);
                // Fills the row-0 fit matrix returned by SetupMatrices, which DoFits later passes
                // on when building points.
                PopulateRawDataEndpointMatrix(matrices, plateNum);
            }
            return results;
        }

        private void GetMinMaxXRangeToPlot(int transNumForDilutionValues, out double minX, out double maxX)
        {
            var tableData = GetTableDataAsDouble(transNumForDilutionValues);
            // Enumerable.Min and Max throw InvalidOperationException when the table is empty.
            minX = tableData.Min();
            maxX = tableData.Max();
        }

        /// <summary>
        /// Titles the rows in the order AddSuccessFit and AddFailedFit fill them; changing one
        /// order without the others misaligns every result row.
        /// </summary>
        private Matrix SetupMatrices(ReportResults results)
        {
            var position = 0;

            var fitMatrix = results[position++];  // Always the 1st matrix in AssayRun results
            fitMatrix.Include = false; // Not going to include Result Label for this
            for (var a = 0; a < NumCoeffs; a++)
            {
                var matrix = results[a + 1];
                var title = Coeffs[a];
                matrix.Title = title;
                matrix.IncludeReplicates = false;
                matrix.AutoFit = true;
                // position tracks a + 1, so after the loop it equals NumCoeffs + 1, the R² row.
                position++;
            }

            var r2Matrix = results[position++];
            r2Matrix.Title = "R²";
            r2Matrix.IncludeReplicates = false;
            r2Matrix.AutoFit = true;

            var resultMatrix = results[position++];
            resultMatrix.Title = "Result";
            resultMatrix.IncludeReplicates = false;
            resultMatrix.AutoFit = true;

            // No increment here: this is the last row, NumCoeffs + 3, matching numRows - 1 from
            // CreateResultsForPlates.
            var relativePotencyMatrix = results[position];
            relativePotencyMatrix.Title = "Relative Potency";
            relativePotencyMatrix.IncludeReplicates = false;
            relativePotencyMatrix.AutoFit = true;

            return fitMatrix;
        }

        private void BuildFitChartAnalysisControl(double minX, double maxX, List<XElement> series, List<MantaFitResultForGroup> fitResultsForGroups, int layoutWidth, int plateNum)
        {
            // The written document holds the analysis-control chart plus the flagged-position
            // info.
            var filePathForAnalysisControl = GetAnalysisControlFilePath();
            var doc = new XDocument(
                new XElement("AnalysisControl", 
                             BuildFitChart(minX, maxX, series, true),
                             CreateFlagInfo(fitResultsForGroups, layoutWidth, plateNum)
                ));
            WriteXmlToFile(filePathForAnalysisControl, doc);
        }

        protected XElement CreateFlagInfo(List<MantaFitResultForGroup> fitResultsForGroups, int layoutWidth, int plateNum)
        {
            // Flagged positions are turned into position ids using the layout width, and both the
            // raw positions and the ids go into the flag element.
            int[] flaggedPositions = ResultsAccessRawDataEndpoint.GetFlaggedPositions(plateNum).ToArray();
            var flaggedPositionIds = flaggedPositions.Select(x => LayoutDetails.GetPositionId(x, layoutWidth));
            return CreateFlagInfoElement(flaggedPositions, flaggedPositionIds);
        }

        private static XElement BuildFitChart(double minX, double maxX, List<XElement> series, bool forAnalysisControl)
        {
            // Log-scaled x axis from the smallest to the largest dose and linear y; only the
            // report variant carries the exr Width and Height attributes.
            return new XElement("Chart",
                                    ReportElementHelpers.NewAttributeId("Chart"),
                                    forAnalysisControl ? null: new XAttribute(ReportElementHelpers.XNamespaceExr + "Width", "10"),
                                    forAnalysisControl ? null : new XAttribute(ReportElementHelpers.XNamespaceExr + "Height", "25"),
                                    new XAttribute("Type", "ScatterXY"),
                                    new XAttribute("LegendPosition", "Right"),
                                    new XElement("Axis",
                                                 ReportElementHelpers.NewAttributeId("X"),
                                                 new XAttribute("Type", "Log"),
                                                 new XAttribute("Title", "Dose"),
                                                 new XAttribute("Min", minX.ToString()),
                                                 new XAttribute("Max", maxX.ToString())
                                    ),
                                    new XElement("Axis",
                                                 ReportElementHelpers.NewAttributeId("Y"),
                                                 new XAttribute("Type", "Lin"),
                                                 new XAttribute("Title", "Response")
                                    ),
                                    new XElement("FitLine",
                                             new XAttribute("Type", "Defined")
                                            ),
                                    new XElement("Data",
                                                 series
                                    )
                        );
        }

        private IEnumerable<FitPoint> BuildPointsListForDoseGroup(int plateNum,
                                                            Matrix matrix,
                                                            int type,
                                                            int group,
                                                            DoseLayout doseLayout)
        {
            // Number of dose steps, i.e. the length of the dose value array.
            var numConcs = doseLayout.XValues.Count();
            var numReplicates = GetNumReplicatesOfGroup(type, group, plateNum);

            // Example: a group of 12 with a dose replicate count of 3 passes; 12 with a count of 5
            // throws.
            if (numReplicates % doseLayout.DoseReplicateCount != 0)
            {
                throw new ArgumentException(String.Format("The group {2} has {0} members but the dose replicate count is {1}",
                                                          numReplicates, doseLayout.DoseReplicateCount, GetSampleName(type, group)));
            }

            // Continuing the example, 12 members and count 3 need exactly 4 dose values; any other
            // number throws. As an iterator, these checks run only when the points are enumerated,
            // here by the ToList calls in DoFits.
            if (numReplicates / doseLayout.DoseReplicateCount != numConcs)
            {
                throw new ArgumentException(String.Format("The group {3} has {0} members with a DoseReplicateCount of {2} but there are {1} concentrations specified ({4} are expected)",
                                                          numReplicates, numConcs, doseLayout.DoseReplicateCount,
                                                          GetSampleName(type, group), numReplicates / doseLayout.DoseReplicateCount));
            }

            if (doseLayout.DoseReplicateCount == 1)
            {
                foreach (var fitPoint in BuildPointsListFromGroup(matrix, type, group,
                                                                  doseLayout.XValues, plateNum, false))
                    yield return fitPoint;
            }
            else
            {
                foreach (var fitPoint in BuildPointsListFromGroupWithDoseReplicates(plateNum, type, group,
                                                                                    doseLayout, numConcs))
                    yield return fitPoint;
            }
        }

        private IEnumerable<FitPoint> BuildPointsListFromGroupWithDoseReplicates(int plateNum,
                                                                           int type,
                                                                           int group,
                                                                           DoseLayout doseLayout,
                                                                           int numConcs)
        {
            //Samples:
            var dataValues = GetRawDataEndpointForPlate(plateNum);

            // Points come dose by dose, then replicate by replicate, each replicate taking the x
            // value of its dose step.
            for (var doseGroup = 0; doseGroup < numConcs; doseGroup++)
            {
                for (var doseReplicate = 0; doseReplicate < doseLayout.DoseReplicateCount; doseReplicate++)
                {
                    var index = GetIndexForDose(plateNum, type, group, doseGroup, doseReplicate, doseLayout);

                    var value = dataValues[index];
                    // NaN wells are skipped without error, so the fit simply gets fewer points.
                    if (double.IsNaN(value)) continue;
                    var name = String.Format("{0} dose {1} (replicate {2}/{3})", GetSampleName(type, group),
                                             doseGroup + 1, doseReplicate + 1, doseLayout.DoseReplicateCount);
                    var xValue = doseLayout.XValues[doseGroup];

                    yield return new FitPoint(xValue, value, name); 
                }
            }
        }

        private int GetIndexForDose(int plateNum, int type, int group,
                                    int doseGroup, int doseReplicate,
                                    DoseLayout doseLayout)
        {
            // Looks up the group's positions on each call, then delegates to the overload that
            // applies replicate count, fill direction and layout size.
            var positionsOfGroup = GetPositionsOfGroup(type, group, plateNum);
            return GetIndexForDose(positionsOfGroup, doseGroup, doseReplicate, doseLayout.DoseReplicateCount,
                                   doseLayout.IsDoseReplicateFilleAcross, LayoutWidth, LayoutHeight);
        }

        private bool DoFits(ReportResults[] resultsForPlates,
                            DoseLayout doseLayout,
                            double acceptancePercentage,
                            out List<MantaFitResultForGroup> fitResultsForGroups)
        {
            int plateNumForStandardGroups;
            // plateNumForStandardGroups receives the one plate holding type 2.
            if (!DoesTypeOnlyAppearOnOnePlate(2, out plateNumForStandardGroups))
            {
                // If we don't need to support this then handling multiple matrices only involves creating a curve
                // from the 1st successful fit of a standard group
                throw new NotImplementedException("A standard group appears on more than 1 plate.  Comparison to only 1 standard group is supported.");
            }

            // Group 1 of type 2 is the reference; element 0 of that plate's results is the fit
            // matrix.
            var points = BuildPointsListForDoseGroup(plateNumForStandardGroups,
                                                     resultsForPlates[plateNumForStandardGroups][0], 2, 1, doseLayout);
            var referenceFit = new Analysis.MantaFit(points.ToList());
            // No standard is passed, so a "From Standard Curve" constraint is left free when
            // fitting the reference.
            if (!DoFit(referenceFit, true, null))
            {
                AddAdvice(TipType.Critical, "Could not fit reference curve (standards)", "");

                fitResultsForGroups = null;
                return false;
            }

            // The returned flag becomes the entry's wasAccepted; for the standard it is always
            // true because AddSuccessFit runs no acceptance check without a reference.
            var foundFailedFit = AddSuccessFit(resultsForPlates[plateNumForStandardGroups], null, referenceFit, acceptancePercentage);
            fitResultsForGroups = new List<MantaFitResultForGroup>() { new MantaFitResultForGroup(referenceFit, 2, 1, plateNumForStandardGroups, foundFailedFit)};

            //Unknowns and negative controls etc
            const int type = 5;
            // Every plate is scanned, including the standard's; entries follow the reference at
            // index 0 in plate order, then group order.
            for (var plateNum = 0; plateNum < GetNumPlates(); plateNum++)
            {
                var numNonStdGroups = GetNumGroupsOfType(type, plateNum);
                for (var group = 1; group <= numNonStdGroups; group++)
                {
                    var results = resultsForPlates[plateNum];
                    var matrix = results[0];

                    points =BuildPointsListForDoseGroup(plateNum, matrix, type, group, doseLayout);
                    var mantaFit = new Analysis.MantaFit(points.ToList());
                    // The reference fit is passed so "From Standard Curve" constraints can copy
                    // its coefficients.
                    if (DoFit(mantaFit, false, referenceFit))
                    {
                        foundFailedFit = AddSuccessFit(results, referenceFit, mantaFit, acceptancePercentage);
                    }
                    else
                    {
                        AddFailedFit(results);
                        // A failed fit is stored as not accepted, so its line is dotted and its
                        // report points hidden.
                        foundFailedFit = false;
                    }
                    fitResultsForGroups.Add(new MantaFitResultForGroup(mantaFit, type, group, plateNum, foundFailedFit));
                }
            }

            // True once the reference fitted, even if every other group failed.
            return true;
        }

        private string GetFitMethodShortName()
        {
            var settings = GetParallelLineSettings();
            if (settings == null) { throw new NullReferenceException("Settings is not ParallelLine"); }
            if (settings.Method == null) { throw new NullReferenceException("Method is not set"); }
            // The eight options collapse to two curve families; the constrained variants matter
            // only to IsFitConstrainingA and IsFitConstrainingD.
            switch (settings.Method.Fit)
            {
                case PlugInSettings.ParallelLineMethodFit.Item4PL:
                case PlugInSettings.ParallelLineMethodFit.Item4PLConstrainedA:
                case PlugInSettings.ParallelLineMethodFit.Item4PLConstrainedD:
                case PlugInSettings.ParallelLineMethodFit.Item4PLConstrainedAD:
                    return "4PL";
                case PlugInSettings.ParallelLineMethodFit.Item5PL:
                case PlugInSettings.ParallelLineMethodFit.Item5PLConstrainedA:
                case PlugInSettings.ParallelLineMethodFit.Item5PLConstrainedD:
                case PlugInSettings.ParallelLineMethodFit.Item5PLConstrainedAD:
                    return "5PL";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool DoFit(Analysis.MantaFit fit, bool isStandard, Analysis.MantaFit mantaFitStandard)
        {
            var succeeded = false;
  
            // Constraints are set before fitting; if a constraint string cannot be evaluated,
            // advice is added and the fit counts as failed without being attempted.
            if (!SetFitConstraints(fit, isStandard, mantaFitStandard)) return false;

            switch (GetFitMethodShortName())
            {
                case "4PL":
                    succeeded = fit.FourParameterLogistic();
                    break;
                case "5PL":
                    succeeded = fit.FiveParameterLogistic();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return succeeded;
        }

        private bool SetFitConstraints(Analysis.MantaFit fit, bool isStandard, Analysis.MantaFit mantaFitStandard)
        {
            var settings = GetParallelLineSettings();
            if (settings == null) { throw new NullReferenceException("Settings is not ParallelLine"); }
            if (settings.Method == null) { throw new NullReferenceException("Method is not set"); }

            // Unconstrained methods fit with no fixed parameters.
            if (!IsFitConstrainingA() && !IsFitConstrainingD()) return true;

            if (IsFitConstrainingA())
            {
                // A is coefficient 1 and D coefficient 4 in the 1-based numbering a, b, c, d used
                // by GetCoeffVal and AddFixedParameter.
                if (!ConstrainFit(settings.Method.ConstraintA, 1, fit, isStandard, mantaFitStandard)) return false;
            }
            if (IsFitConstrainingD())
            {
                if (!ConstrainFit(settings.Method.ConstraintD, 4, fit, isStandard, mantaFitStandard)) return false;
            }
            return true;
        }

        private bool ConstrainFit(string constraintExpression, int paramIndex, Analysis.MantaFit fit, bool isStandard, Analysis.MantaFit mantaFitStandard)
        {
            if (string.IsNullOrEmpty(constraintExpression))
            {
                throw new ArgumentException("Constraint not specified");
            }
            // There is no standard curve yet when fitting the standard itself, so that parameter
            // stays free.
            if (isStandard && IsConstraintFromStandardCurve(constraintExpression))
            {
                return true;
            }
            // mantaFitStandard is null for the standard and is only read otherwise. Example:
            // ConstraintD "From Standard Curve" and a standard d of 95 fix each unknown's d at 95.
            var standardConstraint = isStandard
                ? double.NaN // Irrelevant when fitting standard group
                : mantaFitStandard.GetCoeffVal(paramIndex);

            double constraint;
            if (!EvaluateConstraintAndAddAdviceIfFails(constraintExpression, standardConstraint, out constraint)) return false;

            // A literal numeric constraint fixes the parameter for the standard and the unknowns
            // alike.
            fit.AddFixedParameter(paramIndex, constraint);

            return true;
        }

        private bool IsFitConstrainingA()
        {
            var settings = GetParallelLineSettings();
            switch (settings.Method.Fit)
            {
                case PlugInSettings.ParallelLineMethodFit.Item4PLConstrainedA:
                case PlugInSettings.ParallelLineMethodFit.Item4PLConstrainedAD:
                case PlugInSettings.ParallelLineMethodFit.Item5PLConstrainedA:
                case PlugInSettings.ParallelLineMethodFit.Item5PLConstrainedAD:
                    return true;
            }
            return false;
        }

        private bool IsFitConstrainingD()
        {
            var settings = GetParallelLineSettings();
            switch (settings.Method.Fit)
            {
                case PlugInSettings.ParallelLineMethodFit.Item4PLConstrainedD:
                case PlugInSettings.ParallelLineMethodFit.Item4PLConstrainedAD:
                case PlugInSettings.ParallelLineMethodFit.Item5PLConstrainedD:
                case PlugInSettings.ParallelLineMethodFit.Item5PLConstrainedAD:
                    return true;
            }
            return false;
        }

        private bool EvaluateConstraintAndAddAdviceIfFails(string constraintExpression, double standardConstraint, out double constraint)
        {
            bool evaluatedOk;
            constraint = EvaluateConstraint(constraintExpression, standardConstraint, out evaluatedOk);
            if (!evaluatedOk)
            {
                // Critical advice names the expression that failed; the caller then treats the fit
                // as failed.
                AddAdvice(TipType.Critical, "Could not evaluate constraint expression: " + constraintExpression, "");
                return false;
            }
            return true;
        }

        private double EvaluateConstraint(string constraintExpression, double standardConstraint, out bool evaluatedOk)
        {
            // The exact phrase takes precedence; otherwise double.TryParse under the current
            // culture is tried, so "1.5" gives 1.5 and "abc" gives NaN with evaluatedOk false.
            if (IsConstraintFromStandardCurve(constraintExpression))
            {
                evaluatedOk = true;
                return standardConstraint;
            }
            double constraint;
            if (double.TryParse(constraintExpression, out constraint))
            {
                evaluatedOk = true;
                return constraint;
            }
            evaluatedOk = false;
            return double.NaN;
        }

        private bool IsConstraintFromStandardCurve(string constraintExpression)
        {
            // Exact, case-sensitive match.
            return constraintExpression == "From Standard Curve";
        }

        public int NumCoeffs
        {
            get { return Coeffs.Length; }
        }

        public string[] Coeffs
        {
            get
            {
                // A new array on each read; its order matches the 1-based coefficient numbers, so
                // Coeffs[a] names coefficient a + 1.
                switch (GetFitMethodShortName())
                {
                    case "4PL":
                        return new string[] { "a", "b", "c", "d" };
                    case "5PL":
                        return new string[] { "a", "b", "c", "d", "m" };
                }
                throw new ArgumentOutOfRangeException();
            }
        }

        private bool AddSuccessFit(ReportResults results, Analysis.MantaFit referenceFit, Analysis.MantaFit fit, double acceptancePercentage)
        {
            // A null reference marks the standard fit.
            var isStandard = referenceFit == null;
            var allPassed = true;
            var foundProblemZeroCoefficient = false;
            //Parameters
            for (var a = 0; a < NumCoeffs; a++)
            {
                var matrix = results[a + 1];
                // Coefficients are 1-based in the fit and the coefficient rows start after the fit
                // row at 0, so a + 1 serves as both index.
                var coeffVal = fit.GetCoeffVal(a + 1);

                var colour = "";
                if (a != 2) //don't check c, as doesn't give potency
                {
                    if (isStandard)
                    {
                        // A near-zero standard coefficient is marked Yellow because unknowns
                        // divide by it in DetermineAcceptance.
                        if (Math.Abs(coeffVal - 0) < 1e-12)
                        {
                            colour = "Yellow";
                            foundProblemZeroCoefficient = true;
                        }
                    }
                    else
                    {
                        var coeffValReference = referenceFit.GetCoeffVal(a + 1);
                        // Acceptance is skipped for this coefficient rather than dividing by zero,
                        // and allPassed is left unchanged.
                        if (Math.Abs(coeffValReference - 0) < 1e-12)
                        {
                            colour = "Yellow";
                        }
                        else
                        {
                            // allPassed is only ever cleared, so one out-of-range coefficient
                            // fails the whole group.
                            colour = DetermineAcceptance(acceptancePercentage, coeffVal, coeffValReference, ref allPassed);
                        }
                    }
                }
                matrix.Add(new ResultEndpointGroup(new ResultEndpoint(coeffVal, NumberFormattingOptions.SigFigs(4)) { Colour = colour }));
            }
            // First row after the coefficients: 5 for 4PL, 6 for 5PL.
            var offset = NumCoeffs + 1;

            //R squared
            results[offset++].Add(new ResultEndpointGroup(fit.GetR2(), NumberFormattingOptions.SigFigs(4)));

            //Final result stuff
            string explanation;
            var explanationColour = "";
            var relativePotencyString = "-";
            if (isStandard)
            {
                if (foundProblemZeroCoefficient)
                {
                    explanation = "Warning - coefficient is zero, cannot use to calculate acceptance criteria.";
                    explanationColour = "Red";
                }
                else
                {
                    // Coefficient 3 is c, reported as the IC50.
                    var coeffVal = fit.GetCoeffVal(3);
                    explanation = string.Format("IC50 = {0}", NumberFormattingHelpers.Format(coeffVal, NumberFormattingOptions.SigFigs(4)));
                }
            }
            else
            {
                if (allPassed)
                {
                    var coeffVal = fit.GetCoeffVal(3);
                    explanation = string.Format("PASS - IC50 = {0}", NumberFormattingHelpers.Format(coeffVal, NumberFormattingOptions.SigFigs(4)));
                    var coeffValReference = referenceFit.GetCoeffVal(3);
                    // Example: c = 2.4 against a reference c of 2.0 gives a relative potency of
                    // 1.2.
                    var relativePotency = coeffVal / coeffValReference;
                    relativePotencyString = NumberFormattingHelpers.Format(relativePotency, NumberFormattingOptions.SigFigs(4));
                    explanationColour = "Green";
                }
                else
                {
                    explanation = "FAIL";
                    explanationColour = "Red";
                }
            }
                    
            // The standard and failing groups keep "-" as their relative potency.
            results[offset++].Add(ResultEndpointGroup.CreateLabel(explanation, explanationColour));

            // Relative Potency
            results[offset].Add(new ResultEndpointGroup(relativePotencyString));

            return allPassed;
        }

        private void AddFailedFit(ReportResults results)
        {
            // Adds one entry to each coefficient, R², result and potency row, as AddSuccessFit
            // does, so every row keeps one entry per fitted group.
            for (var a = 0; a < NumCoeffs; a++)
            {
                var matrix = results[a + 1];
                matrix.Add(ResultEndpointGroup.CreateEmptyResult());
            }
            var offset = NumCoeffs + 1;
            results[offset++].Add(ResultEndpointGroup.CreateEmptyResult());
            results[offset++].Add(ResultEndpointGroup.CreateLabel("Fit failed"));
            results[offset].Add(ResultEndpointGroup.CreateLabel("NA"));
        }

        private static string DetermineAcceptance(double acceptancePercentage, double coeffVal, double coeffValReference, ref bool allPassed)
        {
            // Example: 1.1 against a reference of 1.0 gives |100 × (1 − 1.1)| = 10%.
            var percentDifferenceForCoeff = Math.Abs(100*(1-(coeffVal/coeffValReference)));
            // Strict comparison: with an acceptance of 10, a 10% difference fails and is marked
            // Red, while an acceptance of 20 passes it.
            if (percentDifferenceForCoeff < acceptancePercentage) return "";
            allPassed = false;
            return "Red";
        }

        /// <summary>
        /// Lazy iterator yielding two series per fit result, its fit line then its input points, in
        /// fit-list order.
        /// </summary>
        private IEnumerable<XElement> BuildFitSeries(List<MantaFitResultForGroup> fitResults, double minX, double maxX, double acceptancePercentage, bool forAnalysisControl)
        {
            // One marker is taken per group so its line and points share a colour; each call
            // starts its own enumerator, which is disposed when enumeration ends.
            using (var markers = ExcelChart.GetMarkerEnumerator())
            {
                foreach (var mantaFitResult in fitResults)
                {
                    var group = mantaFitResult.group;
                    var mantaFit = mantaFitResult.mantaFit;
                    var type = mantaFitResult.type;
                    var wasAccepted = mantaFitResult.wasAccepted;

                    string colour, marker;
                    ExcelChart.GetNextMarker(markers, out colour, out marker);
                    var sampleId = GetSampleId(type, group, mantaFitResult.plateNum, type);
                    var equationName = Analysis.MantaFit.ConvertMantaFitToEquationName(mantaFitResult.mantaFit);

                    // Groups that were not accepted are drawn as a dotted line of width 1.
                    var appearance = new XElement("Appearance",
                                                  new XAttribute("LineColour", colour),
                                                  wasAccepted ? null : new XAttribute("LineDashType", "Dot"),
                                                  wasAccepted ? null : new XAttribute("LineWidth", "1"));
                    if (forAnalysisControl)
                    {
                        yield return Analysis.MantaFit.BuildCalculatedSeries(mantaFit, string.Format("{0} ({1})", equationName, sampleId), !wasAccepted, appearance);
                    }
                    else
                    {
                        yield return new XElement("Series",
                                                  new XAttribute("Name", equationName),
                                                  new XAttribute("Type", "FitLine"),
                                                  appearance,
                                                  mantaFit.CreateFitLineDataPoints(minX, maxX, true));
                    }

                    // The analysis-control variant builds points from the fit's data points with
                    // FitChart.BuildDataPoints; the report variant uses the fit's own input
                    // points.
                    var inputChartDataPoints = forAnalysisControl
                        ? AssayPlugIns.ReportElements.FitChart.BuildDataPoints(mantaFit.DataPoints, true, false, true, true)
                        : mantaFit.CreateInputDataPoints();

                    // Report chart: points hidden only for groups not accepted. Analysis control:
                    // points always hidden, in the exr namespace.
                    XAttribute attributeHidden = null;
                    if (!forAnalysisControl)
                    {
                        if (!wasAccepted)
                        {
                            attributeHidden = new XAttribute("Hidden", true);
                        }
                    }
                    else
                    {
                        attributeHidden = new XAttribute(ReportElementHelpers.XNamespaceExr + "Hidden", true);
                    }
                    
                    yield return new XElement("Series",
                                              new XAttribute("Name", sampleId),
                                              new XAttribute("Type", "InputPoints"),
                                              attributeHidden,
                                              new XElement("Appearance",
                                                           new XAttribute("MarkerColour", colour),
                                                           new XAttribute("Marker", marker)),
                                                  inputChartDataPoints);
                    
                }
            }
        }

        public override bool WasAnalysisControlProduced(int id)
        {
            // The id is ignored; the result depends only on whether Calculate built any fit
            // series.
            return AnalysisControlChartProduced;
        }

        public bool AnalysisControlChartProduced { get; set; }

        /// <summary>
        /// One fitted group: its fit, type, group number, plate and acceptance flag, as built by
        /// DoFits and read by BuildFitSeries and Calculate.
        /// </summary>
        internal class MantaFitResultForGroup
        {
            internal readonly Analysis.MantaFit mantaFit;
            internal readonly int type;
            internal readonly int group;
            internal readonly int plateNum;
            internal readonly bool wasAccepted;

            internal MantaFitResultForGroup(Analysis.MantaFit fit, int type, int group, int plateNum, bool wasAccepted)
            {
                this.mantaFit = fit;
                this.type = type;
                this.group = group;
                this.plateNum = plateNum;
                this.wasAccepted = wasAccepted;
            }
        }
    }
}
