/*
 * Computes a nicotinamide inhibition report for one plate. Calculate builds four aligned columns
 * (concentration, raw reading, background-corrected reading and percent initial activity), with
 * one row per group of sample types 5 and 24. It then fits a cubic spline of concentration against
 * percent initial activity to find the IC value. Background correction uses either one type-3
 * group for the whole plate, or the type-3 group with the same number as each sample group. The
 * reference activity comes from a B0 row when one background group is used, and otherwise from the
 * unknown whose table concentration is 0. A failed prerequisite posts advice and returns no
 * report; otherwise the chart, IC text and group table are assembled into one XML document.
 */
using AssayPlugIns;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;
using AssayRun;
using Manta2Integration;
using MCFITSLib;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XmlToExcel;
using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;
using IAnalysisAdvice = NormeRex.PlugIns.Interfaces.IAnalysisAdvice;

namespace AssayPlugIns
{
    /// <summary>
    /// Overrides the base analysis: Calculate produces the report XML, and Import accepts any
    /// upload without reading it.
    /// </summary>
    public class Sirt3 : Analysis.AnalysisPlugInBase, IAnalysisPlugIn, //This interface means this plugin will be listed in the list of values of the dropdown control.
        IAnalysisAdvice //This interface means the results can be advised to the end user.
    {
        private const double ICN_VALUETOCALCULATE = 50d; //this corresponds to the x value to interpolate.  
        public int numGroupsOfType { get; set; }

        /// <summary>
        /// Calculate the result XDocument
        /// </summary>
        /// <returns></returns>
        protected override XDocument Calculate()
        {

            #region Determine Op variants state (e.g NAD+, G6P)

            // The group counts of types 3, 5 and 24 on plate 0 decide below which
            // background-correction mode applies, or whether the layout is refused.
            int numNadGroups = ResultsAccessRawDataEndpoint.GetNumGroupsOfType(0, 3);
            int numNaGroups = ResultsAccessRawDataEndpoint.GetNumGroupsOfType(0, 5);
            int numG6PGroups = ResultsAccessRawDataEndpoint.GetNumGroupsOfType(0, 24);

            #endregion

            // Four matrices, addressed by index 0 to 3 here and in the data-point helpers. Every
            // sample row adds one entry to each, so row i means the same group in all of them.
            ReportResults results = new ReportResults(4, AreAllGroupsSinglet(0), LayoutWidth, LayoutHeight) { HeaderRowHeight = 30.0, };

            Matrix s = results[0];
            s.Title = "Conc.";
            s.IncludeReplicates = false;

            Matrix colRaw = results[1];
            colRaw.Title = "Raw";
            colRaw.IncludeReplicates = true;
            colRaw.IncludeAverage = true;

            Matrix colBackgroundCorrected = results[2];
            colBackgroundCorrected.Title = "Corrected";
            colBackgroundCorrected.IncludeReplicates = false;
            colBackgroundCorrected.IncludeAverage = true;

            Matrix colPia = results[3];
            colPia.Title = "%IA";
            colPia.IncludeReplicates = false;


            // Set by AddBlankCorrection when a B0 row is met, or from the zero-concentration
            // unknown below. If neither happens it stays 0, and every %IA entry is then flagged.
            double initialActivityCorrected = 0.0;

            #region Units

            // Concentrations entered in table 1; entry k belongs to unknown group k+1, as
            // AddResultForColumnConc reads it.
            double[] concValuesOfUnknowns = GetTableDataAsDouble(1);

            #endregion

            #region Blank Corrections

            bool canCalculateBlanks;
            double backgroundAverage;

            // Per-group mode: there are no type-24 groups and one type-3 group for each type-5
            // group, so each sample can subtract the type-3 group with its own number. For
            // example, 3 type-3, 3 type-5 and 0 type-24 groups select this branch.
            if ((numG6PGroups == 0) && (numNadGroups == numNaGroups))
            {
                canCalculateBlanks = false;
                backgroundAverage = 0.0;

            }
            else if (numNadGroups == 1)
            {
                // Single-background mode: group 1 of type 3 is read once and subtracted from every
                // sample. If it cannot be read, the background is taken as 0 and samples pass
                // through uncorrected.
                canCalculateBlanks = true;
                bool gotResult = ResultsAccessRawDataEndpoint.GetGroupValue(0, 3, 1, out backgroundAverage);
                if (!gotResult)
                {
                    backgroundAverage = 0.0;
                }
            }
            else
            {
                // Any other layout is refused outright, e.g. two type-3 groups with three type-5
                // groups, or type-24 groups with more than one type-3 group.
                throw new InvalidProgramException();
            }

            // Only these two sample types produce rows; every other type is skipped after its
            // group count is read.
            List<int> types = new List<int>() { 5, 24 };

            foreach (var s1 in GetSampleTypes(false))
            {
                int type = s1.Id;


                // do for all but the blanks
                // The base's count (of the same layout) gives the unused type no groups, where the layout's own refuses it.
                int numGroups = GetNumGroupsOfType(type, 0);

                if (!types.Contains(type))
                    continue;


                // Group numbers are 1-based. Each iteration adds exactly one row to the Conc, Raw
                // and Corrected columns, keeping them aligned.
                for (int groupNum = 1; groupNum <= numGroups; groupNum++)
                {
                    AddResultForColumnConc(s, concValuesOfUnknowns, type, groupNum);
                    // Plate 0 is passed. initialActivityCorrected and backgroundAverage are ref,
                    // so the callee can update the caller's values.
                    AddBlankCorrection(colRaw, colBackgroundCorrected, ref initialActivityCorrected, canCalculateBlanks, ref backgroundAverage, type, groupNum, 0);

                }
            }

            if (!canCalculateBlanks)
            {
                // In per-group mode the reference activity is the unknown whose table
                // concentration is exactly 0; the first such index is taken.
                var gs = concValuesOfUnknowns.Select((item, i) => new { Item = item, Index = i }).Where(x => x.Item == 0);
                if (!gs.Any())
                {
                    AddAdvice(TipType.Error, "The analysis could not be performed.  This is because you have not specified an Unknown group with an Inhibition Concentration of 0.  To fix this, please review the Inhibition Concentration values and set the appropriate group's value to 0.");
                    return null;
                }
                // That table index is used directly as the row index into the corrected column, so
                // the zero-concentration unknown must sit at the same position in both.
                int ix = gs.First().Index;
                if (!colBackgroundCorrected[ix].HasEndpoint)
                {
                    AddAdvice(TipType.Error, "The analysis could not be performed.  This is because the Unknown group with an Inhibition Concentration of 0 could not be read.");
                    return null;
                }
                // This replaces any value set from a B0 row during the loop.
                initialActivityCorrected = colBackgroundCorrected[ix].Endpoint.Value;
            }

            // calculate pia for all of them     
            AddColPia(colBackgroundCorrected, colPia, initialActivityCorrected);

            #endregion

            string resultOrAdvice;
            TipType adviceType;
            // False means there were no data points or there were repeated concentrations: the
            // advice is shown and no report is produced. True with a non-Success type means the
            // fit ran but gave no IC value: the advice is shown and the report is still built,
            // with the message in place of the number.
            bool calculated = CalculateIC(results, out resultOrAdvice, out adviceType);
            if (!calculated)
            {
                AddAdvice(adviceType, resultOrAdvice);
                return null;
            }

            if (adviceType != TipType.Success)
                AddAdvice(adviceType, resultOrAdvice);

            // types limits the group table to the same sample types that produced rows.
            return CreateReportXml(results, resultOrAdvice, types);

        }

        /// <summary>
        /// Add % IA Column
        /// </summary>
        /// <param name="colBackgroundCorrected"></param>
        /// <param name="colPia"></param>
        /// <param name="initialActivityCorrected"></param>
        private static void AddColPia(Matrix colBackgroundCorrected, Matrix colPia, double initialActivityCorrected)
        {
            // One %IA entry is appended per corrected row, in the same order, so column 3 lines up
            // with columns 0 to 2.
            int numRows = colBackgroundCorrected.Count;

            for (int i = 0; i < numRows; i++)
            {
                ResultEndpointGroup asr;

                ResultEndpointGroup backgroupCorrectedSampleActivity = colBackgroundCorrected[i];
                asr = CalculatePia(initialActivityCorrected, backgroupCorrectedSampleActivity);

                colPia.Add(asr);
            }
        }

        /// <summary>
        /// Calculate % Initial Activity value/s (usually both the average and the replicate)
        /// </summary>
        /// <param name="initialActivityCorrected"></param>
        /// <param name="backgroupCorrectedSampleActivity"></param>
        /// <returns></returns>
        private static ResultEndpointGroup CalculatePia(double initialActivityCorrected, ResultEndpointGroup backgroupCorrectedSampleActivity)
        {
            ResultEndpointGroup asr;
            // Guards the division below; a zero initial activity flags every row with the reason
            // text.
            if (initialActivityCorrected == 0)
            {
                asr = ResultEndpointGroup.CreateFlagged("(Could not calculate - Initial Activity is 0)");
            }
            else
            {
                if (backgroupCorrectedSampleActivity.HasEndpoint)
                {
                    double sampleActivity = backgroupCorrectedSampleActivity.Endpoint.Value;
                    // Percent drop from the initial activity: an initial value of 200 and a sample
                    // of 50 give 100 * (150 / 200) = 75. A sample above the initial activity gives
                    // a negative value.
                    double pia = 100 * ((initialActivityCorrected - sampleActivity) / initialActivityCorrected);
                    asr = new ResultEndpointGroup(pia, NumberFormattingOptions.SigFigs(3));
                }
                else
                {
                    // Rows whose corrected value is missing stay flagged rather than computed.
                    asr = ResultEndpointGroup.CreateFlagged();
                }
            }
            return asr;
        }

        /// <summary>
        /// Calculate the blank (background) correction.  The background correction can be calculated with only 1 group, in which case that is used to correct all the unknowns across the whole plate.
        /// Alternatively, background corrections can be done for each unknown with the respective NADH groups
        /// equal number of unknown groups should exist as sources of background blanks
        /// </summary>
        /// <param name="colRaw"></param>
        /// <param name="colBackgroundCorrected"></param>
        /// <param name="initialActivityCorrected"></param>
        /// <param name="blankCorrectWithSingleGroup"></param>
        /// <param name="backgroundAverage"></param>
        /// <param name="type"></param>
        /// <param name="groupNumForType"></param>
        /// <param name="plateNum"></param>
        private void AddBlankCorrection(Matrix colRaw, Matrix colBackgroundCorrected, ref double initialActivityCorrected,
             bool blankCorrectWithSingleGroup, ref double backgroundAverage,
             int type, int groupNumForType, int plateNum)
        {
            double endpoint;
            double[] flags;

            // Reads the group's endpoint on plate 0, with flagged replicates as NaN; false means
            // no value, which is handled in the else branch.
            bool gotValue = ResultsAccessRawDataEndpoint.GetGroupValueWithFlaggedAsNaN(0, type, groupNumForType, out flags, out endpoint);

            if (gotValue)
            {
                bool hasFlags = false;
                // The raw entry keeps the replicate flags and the group's well positions, shown
                // with zero decimal places.
                ResultEndpointGroup asrRaw = new ResultEndpointGroup(endpoint, flags, GetAllPositionIdsForGroup(type, groupNumForType, plateNum), plateNum, NumberFormattingOptions.ZeroDecimalPlaces());

                double backgroundCorrected;
                if (blankCorrectWithSingleGroup)
                {
                    // use the 1 background average
                    backgroundCorrected = endpoint - backgroundAverage;
                }
                else
                {

                    // Per-group mode: the type-3 group with the same number supplies the
                    // background, which is written into the caller's backgroundAverage through the
                    // ref parameter.
                    bool gotValue1 = ResultsAccessRawDataEndpoint.GetGroupValueWithFlaggedAsNaN(0, 3, groupNumForType, out flags, out backgroundAverage);
                    if (gotValue1)
                    {
                        // use same group number
                        backgroundCorrected = endpoint - backgroundAverage;
                    }
                    else
                    {
                        // With no matching background reading, the raw value is used uncorrected.
                        backgroundCorrected = endpoint;
                    }
                }
                ResultEndpointGroup asrCorrected = new ResultEndpointGroup(backgroundCorrected, NumberFormattingOptions.ZeroDecimalPlaces());

                if (type == B0)
                {
                    if (hasFlags)
                    {
                        throw new InvalidProgramException("There should only be 1 B0 group");
                    }
                    initialActivityCorrected = backgroundCorrected; // set for caller so we can work out pia efficiently later
                    hasFlags = true;
                }

                colRaw.Add(asrRaw);
                colBackgroundCorrected.Add(asrCorrected);
            }
            else
            {

                // An unreadable group still adds one flagged entry to both columns, so the rows
                // stay aligned with the Conc column.
                ResultEndpointGroup asr = ResultEndpointGroup.CreateFlagged();

                colRaw.Add(asr);
                colBackgroundCorrected.Add(asr);
            }
        }

        /// <summary>
        /// Add 'concentration' column
        /// </summary>
        /// <param name="colConc"></param>
        /// <param name="concValuesOfUnknowns"></param>
        /// <param name="type"></param>
        /// <param name="groupNumForType"></param>
        private static void AddResultForColumnConc(Matrix colConc, double[] concValuesOfUnknowns, int type, int groupNumForType)
        {
            ResultEndpoint se;
            // Unknown rows show their table concentration (group 1 reads index 0), B0 rows show 0,
            // and other types get an empty text entry. Every call adds exactly one row.
            if (type == UNKNOWN)
            {
                // Throws if the group number exceeds the table's length.
                se = new ResultEndpoint(concValuesOfUnknowns[groupNumForType - 1], NumberFormattingOptions.ZeroDecimalPlaces());
            }
            else if (type == B0)
            {
                se = new ResultEndpoint(0.0, NumberFormattingOptions.ZeroDecimalPlaces());
            }
            else
            {
                se = new ResultEndpoint("");
            }

            colConc.Add(new ResultEndpointGroup(se));
        }

        /// <summary>
        /// Calculates IC Value.
        /// </summary>
        /// <param name="results">The report results holding the data points</param>
        /// <param name="resultOrAdvice">The IC result (usually IC50) - an interpolation or error message</param>
        /// <param name="adviceType">The advice to the user about the result</param>
        /// <returns>false on a pre-requisite problem.  In this case, do not proceed with creating formatting for report</returns>
        private bool CalculateIC(ReportResults results, out string resultOrAdvice, out TipType adviceType)
        {
            bool ok;

            // The MCFits helper is initialised before the spline object is created and used.
            Manta2Helpers.InitMCFits();

            // Creates the MCFITSLib cubic spline as MantaFit does (there is no COM here to create it from its class id
            // 579625C5-CF21-4472-8ECE-71D0B7742710: the class is the stand-in in stubs/MantaInterop).
            MCCubicSpline s = new MCCubicSpline();

            // X values are the Conc column from row index 2 on; the same rows, paired with the %IA
            // column, give the points added below.
            var concLogCalc = CreateDataPointsAsDoubleFromValue(results).Select(point => point.Item1);

            // With no rows beyond the first two there is nothing to fit, so the report is not
            // built.
            if (!concLogCalc.Any())
            {
                resultOrAdvice = "There are no data points to plot.";
                adviceType = TipType.Notice;

                ok = false;
            }
            else
            {
                if (s != null)
                {
                    // A cubic spline needs distinct x values. Concentrations 0, 10, 10 give 2
                    // distinct values out of 3 and abort with an error.
                    int numDistint = concLogCalc.Distinct().Count();
                    if (numDistint != concLogCalc.Count())
                    {
                        resultOrAdvice = "There are repeated concentration values - they should all be unique with Cubic Spline";
                        adviceType = TipType.Error;
                        ok = false;
                        return ok;
                    }
                }

                // The x range is set from the smallest and largest concentration before any point
                // is added.
                s.SetNewXRange(concLogCalc.Min(), concLogCalc.Max());

                // create replicate points
                foreach (var point in CreateDataPointsAsDoubleFromValue(results))
                {
                    s.AddPoint(point.Item1, point.Item2);
                }


                // Fit runs after all points are added; the interpolation below reads from this
                // fit.
                FITERRORCODE ec = s.Fit();
                POLATECODE polateCode;

                double result = 0;
                try
                {
                    // Passes 50 as the value to solve for and returns the matching concentration;
                    // polateCode reports whether that succeeded.
                    result = s.CalculateX(ICN_VALUETOCALCULATE, out polateCode);
                }
                catch (AccessViolationException)
                {
                    // An access violation during interpolation is reported as a notice and still
                    // returns true, so the report is built with this text as the IC value.
                    resultOrAdvice = string.Format("Could not interpolate IC{0}", ICN_VALUETOCALCULATE);
                    adviceType = TipType.Notice;

                    return true;
                }
                if (polateCode == POLATECODE.POLATECODE_OK)
                {
                    // The value goes through SignificantFigures with 4 and is returned as text for
                    // the IC label.
                    resultOrAdvice = string.Format("{0}", NumberFormattingHelpers.SignificantFigures(result, 4));
                    adviceType = TipType.Success;
                    ok = true;
                }
                else
                {
                    // Interpolation did not succeed: a notice is raised, but the run is not
                    // treated as failed.
                    resultOrAdvice = string.Format("Could not interpolate IC{0}", ICN_VALUETOCALCULATE);
                    adviceType = TipType.Notice;

                    ok = true;
                }
            }

            return ok;
        }

        /// <summary>
        /// Create the report Xml Document
        /// </summary>        
        /// <param name="results"></param>
        /// <param name="icResult"></param>
        /// <param name="typesToInclude"></param>
        /// <param name="plateNum"></param>
        /// <returns></returns>
        private XDocument CreateReportXml(ReportResults results, string icResult, List<int> typesToInclude, int plateNum = 0)
        {


            // Chart, IC text and group table, in that order, under one Report root; plateNum
            // defaults to 0.
            return new XDocument(
              new XElement("Report",
                  CreateResultsChart(results, true),
                  CreateResultsIC(icResult),
                 CreateResultsGroupTableForAllSamples(results, plateNum, typesToInclude)
                )
             );
        }

        /// <summary>
        /// Create the XElement Results for IC.
        /// </summary>   
        /// <param name="icResult">The IC n value as a string result or 'n/a'</param>     
        /// <returns></returns>
        private XElement CreateResultsIC(string icResult)
        {
            // Produces text such as "IC50 = " followed by either the formatted result or the
            // "Could not interpolate IC50" message.
            return ReportElementHelpers.NewTextElement("TextIC", string.Format("IC{0} = {1}", ICN_VALUETOCALCULATE, icResult), 0);
        }


        /// <summary>
        /// Create Chart element
        /// </summary>        
        /// <param name="results"></param>        
        /// <param name="logX"></param>
        /// <returns></returns>
        private XElement CreateResultsChart(ReportResults results, bool logX)
        {
            // Only reached after CalculateIC found at least one point, so Min and Max have values
            // to work on.
            var concLogCalc = CreateDataPointsAsDoubleFromValue(results).Select(point => point.Item1);

            double min = concLogCalc.Min();
            double max = concLogCalc.Max();

            if (logX)
            {
                // A log axis cannot start at 0 or below, so min becomes the first positive
                // concentration in row order. With no positive value, First throws.
                if (min <= 0)
                {
                    min = concLogCalc.Where(x => x > 0).First();
                }
            }


            // The single data series carries the points, is marked Hidden and has an AutoSmooth
            // FitLine; the Y axis is fixed to 0 to 100.
            object[] d =
            {
                 ReportElementHelpers.NewAttributeId("Chart"),
                    new XAttribute("Type", "ScatterXY"),
                    new XAttribute("LegendPosition", "Top"),
                    new XAttribute("Title", "Inhibition of SIRT3 by Nicotinamide"),
                    new XAttribute(ReportElementHelpers.XNamespaceExr + "Width", "9"),

                    new XElement("Axis",
                        ReportElementHelpers.NewAttributeId("X"),
                        new XAttribute("Type", logX ? "Log" : "Lin"),
                        new XAttribute("Min", min),
                        new XAttribute("Max", max),
                        new XAttribute("Title", "Nicotinamide (µM)")),

                    new XElement("Axis",
                        ReportElementHelpers.NewAttributeId("Y"),
                        new XAttribute("Type", "Lin"),
                        new XAttribute("Min", "0"),
                        new XAttribute("Max", "100"),
                        new XAttribute("Title", "% Initial Activity")),

                    new XElement("FitLine",
                        new XAttribute("Type", "AutoSmooth")),

                    new XElement("Data",
                        new XElement("Series",
                            new XElement("Appearance", new XAttribute("MarkerColour", "Lime")),
                            new XAttribute(ReportElementHelpers.XNamespaceExr + "Hidden", "true"),
                            new XAttribute("Name", "Smoothed Fit"),
                            new XAttribute("Type", "General"),
                            CreateDataPointsXElementFromReportedResults(results)))

                };

            XElement xE_chart = new XElement("Chart", d);

            return xE_chart;
        }

        private IEnumerable<Tuple<string, string>> CreateDataPointsAsStringReportedResult(ReportResults results)
        {


            // Rows 0 and 1 are left out of the chart. Each pair is the displayed text of (Conc,
            // %IA).
            for (int i = 2, numRows = results[0].Count; i < numRows; i++) // start at index 2 (3rd entry)
            {
                yield return new Tuple<string, string>(results[0][i].Endpoint.ReportedResult, results[3][i].Endpoint.ReportedResult);
            }
        }

        /// <summary>
        /// Same rows as the string version, but with the unrounded Values; these are used for the
        /// fit and the axis range.
        /// </summary>
        private IEnumerable<Tuple<double, double>> CreateDataPointsAsDoubleFromValue(ReportResults results)
        {
            for (int i = 2, numRows = results[0].Count; i < numRows; i++) // start at index 2 (3rd entry)
            {
                yield return new Tuple<double, double>(results[0][i].Endpoint.Value,
                                                        results[3][i].Endpoint.Value);
            }
        }

        /// <summary>
        /// Create a collection of xElements which will be the data points on the chart
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        private IEnumerable<XElement> CreateDataPointsXElementFromReportedResults(ReportResults results)
        {
            foreach (var point in CreateDataPointsAsStringReportedResult(results))
            {
                // Parses the displayed text, so chart points carry the rounded values (Conc at
                // zero decimals, %IA at 3 significant figures) rather than the fitted ones.
                // double.Parse uses the current culture and throws on text that is not a number.
                yield return ReportXmlBuilder.CreateDataPointElement(double.Parse(point.Item1), double.Parse(point.Item2));
            }
        }

        /// <summary>
        /// Checks a table shape: every matrix must have exactly one row per group name, and
        /// colTitles must have one entry more than the data columns. For example, four matrices
        /// with endpoints, one of them also with replicates, count 5 data columns and need 6
        /// titles. Returns the row count.
        /// </summary>
        private int CheckNumColumns(List<string> colTitles, List<string> groupNames, ReportResults results)
        {
            int numRows = groupNames.Count;
            foreach (var column in results.Matrices)
            {
                if (column.Count != numRows)
                {
                    throw new InvalidProgramException("Wrong number of rows in column");
                }
            }

            int numDataColumns = DetermineNumDataColumns(results);
            int numCols = colTitles.Count;

            if (numCols != (numDataColumns + 1))
            {
                throw new InvalidProgramException("Wrong number of columns");
            }

            return numRows;
        }

        private int DetermineNumDataColumns(ReportResults results)
        {
            // A matrix counts one column if any row has an endpoint and one more if any row has
            // replicates, so each matrix adds 0, 1 or 2.
            int numDataCols = 0;
            foreach (var resultList in results.Matrices)
            {
                if (resultList.Where(x => x.HasEndpoint).Any())
                    numDataCols++;
                if (resultList.Where(x => x.HasReplicates).Any())
                    numDataCols++;
            }

            return numDataCols;
        }

        /// <summary>
        /// Confirm the import of the uploaded file
        /// </summary>
        /// <param name="uploadedFileName"></param>
        /// <param name="uniqueUploadedFilePath"></param>
        /// <param name="html"></param>
        /// <returns></returns>
        bool IAnalysisPlugIn.Import(string uploadedFileName, string uniqueUploadedFilePath, out string html)
        {
            // Accepts any upload without reading the file and always reports success.
            html = "<div><b>Imported!</b></div>";
            return true;
        }

    }
}
