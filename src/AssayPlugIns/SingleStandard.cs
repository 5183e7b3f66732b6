/*
 * Turns sample absorbances into concentrations from a single standard. The response per unit
 * concentration is the blank-corrected standard average divided by the standard concentration
 * given in parameter 1. Calculate stops with a warning advice and returns null when the standard
 * group value cannot be read or that concentration is 0. Otherwise it lays out a raw column, a
 * blank-corrected column when correction applies, and an output column, which PopulateSuparConc
 * fills. The report then holds a line chart of the standard, the results table with some rows in
 * yellow, and a note shown only when some rows are highlighted.
 */
using AssayPlugIns.Analysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.Utility;

using AssayRun;
using AssayPlugIns.ReportElements;

namespace AssayPlugIns
{
    class SingleStandard : AnalysisPlugInBase
    {
        protected override XDocument Calculate()
        {
            if (!ResultsAccessRawDataEndpoint.GetGroupValue(0, 2, 1, out var standardAbsAverage))
            {
                //did not perform analysis because of flagged wells
                AddAdvice(NormeRex.PlugIns.TipType.Warning, @"The analysis could not be performed.  This is because your standard positions have been flagged.  Please ensure at least one standard position is not flagged and try again.");
                return null;
            }

            // blankAbsAverage is subtracted from the standard at standardAbsCorrected further
            // down, whether or not correction is applied.
            var performBlankCorrection = IsBlankCorrectionApplicable(3, 1, out var blankAbsAverage);
            var standard1Conc = GetParamDataAsDouble(1);
            // A concentration of 0 would make the divisor in PopulateSuparConc a division by zero,
            // so the analysis stops here.
            if (standard1Conc == 0)
            {
                AddAdvice(NormeRex.PlugIns.TipType.Warning, @"The analysis could not be performed.  This is because your standard concentration is 0.  Please review this and try again.");
                return null;
            }

            // The table has 3 columns with blank correction and 2 without, and the output column
            // index below follows the same choice.
            var results = new ReportResults(performBlankCorrection ? 3 : 2, AreAllGroupsSinglet(0), LayoutWidth, LayoutHeight);
            results.UseDilutionFactors();
            results.HeaderRowHeight = 30;

            var colRaw = results[0];
            colRaw.NumberFormattingOptions = NumberFormattingOptions.SigFigs(3);
            colRaw.Title = "Raw";
            colRaw.IncludeAverage = false;
            PopulateRawDataEndpointMatrix(colRaw, 0);

            Matrix colBlanked;
            if (performBlankCorrection)
            {
                colBlanked = ApplyBlankCorrection(results[1], blankAbsAverage);
            }
            else
            {
                // Without correction, the concentrations are computed straight from the raw
                // column.
                colBlanked = colRaw;
            }

            var colOutput = results[performBlankCorrection ? 2 : 1];
            colOutput.NumberFormattingOptions = NumberFormattingOptions.SigFigs(3);
            colOutput.Title = "Conc. (ng/mL)";
            colOutput.ColumnWidth = 8;
            colOutput.AutoFit = false;
            colOutput.IncludeReplicates = false;

            // For example, a standard average of 1.2 and a blank of 0.1 give 1.1.
            var standardAbsCorrected = standardAbsAverage - blankAbsAverage;
            PopulateSuparConc(colBlanked, colOutput, standardAbsCorrected, results.TransNumDilutionFactors);

            var sampleNames = GetSampleIds().ToList();
            var dilutionFactorsOfUnknowns = GetDilutionFactorsAsString().ToList();

            // Picks the raw entries whose absorbance is above the uncorrected standard average.
            // Entries without an endpoint are never picked.
            var rowsToHiglight = Utility.LinqExtensions.Where.IndexesWhere(colRaw, x => x.HasEndpoint && x.Endpoint.Value > standardAbsAverage).ToList();

            // Gives a yellow back colour for the picked rows, and null otherwise, so those rows
            // get no extra attributes.
            static object[] attribsForRowSelector(int row, List<int> rowsToHiglight)
            {
                if (rowsToHiglight.Contains(row))
                {
                    return new object[] { new XAttribute("BackColour", "Yellow") };
                }
                else
                {
                    return null;
                }
            }

            var docOut = new XDocument(
                new XElement("Report",
                CreateSinglePointChart(standard1Conc, standardAbsCorrected),
                CreateResultsGroupTable(results, 0, NumberFormattingOptions.SigFigs(4), "", null, null, null, 0, new AttributesForRow(row => attribsForRowSelector(row, rowsToHiglight))),
                rowsToHiglight.Count == 0 ? null : ReportElementHelpers.NewTextElement("Text1", "The highlighted samples are outside the range of the standard measurements", "These should be retested in according with the assay procedure.")));
            return docOut;
        }

        void PopulateSuparConc(Matrix colInput, Matrix colOutput, double standardAbsCorrected, int transNumDilutionFactors, int plateNum = 0)
        {
            var standard1Conc = GetParamDataAsDouble(1);
            var dilutionFactorsOfUnknowns = GetDilutionFactorsOfUnknowns(transNumDilutionFactors, plateNum);
            PopulateMatrixAsSimpleTransformWithoutReplicates(colInput, colOutput, (sampleType, groupNum, input) =>
            {
                if (!input.HasEndpoint)
                    return ResultEndpointGroup.CreateNA();
                double abs = input.Endpoint.Value;
                // Divides absorbance by absorbance per unit concentration. For example, with a
                // corrected standard of 1.1 at 50 ng/mL the slope is 0.022, so a sample at 0.55
                // gives 25 before dilution is applied.
                var value = abs / (standardAbsCorrected / standard1Conc);
                ApplyDilutionFactorToUnknown(transNumDilutionFactors, dilutionFactorsOfUnknowns, sampleType, groupNum, ref value);
                return new ResultEndpointGroup(value, colOutput.NumberFormattingOptions);
            }, plateNum);
        }

        XElement CreateSinglePointChart(double x, double y)
        {
            // Both series are hidden, with a fit line of type "Defined", so the chart draws a line
            // from the origin to the standard. The numbers go in through string.Format, which
            // uses the invariant culture.
            string chartDef = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"<Chart Id='Chart1' Type='ScatterXY' Title='' xmlns:exr='http://www.normerex.com/ReportExcelRender' exr:Width='8' LegendPosition='Top'><Axis Id='X' Type='Lin' Min='0' Title='Concentration (ng/ml)' /><Axis Id='Y' Type='Lin' Min='0' Title='Abs 450nm' /><FitLine Type='Defined'  /><Data><Series Name='Standard' Type='InputPoints' exr:Hidden='true'><Point X='0' Y='0'/><Point X='{0}' Y='{1}'/></Series><Series Name='Linear (Standard Curve)' Type='FitLine' exr:Hidden='true'><Point X='0' Y='0'/><Point X='{0}' Y='{1}'/></Series></Data></Chart>", x, y);

            // The exr-prefixed attributes resolve through the xmlns declaration inside the string.
            // Each placeholder appears twice, so both hidden series end at the same standard
            // point.
            return XElement.Parse(chartDef);
        }
    }
}
