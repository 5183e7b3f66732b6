using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AssayRun;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;
using AssayPlugIns.Utility.LinqExtensions;

namespace AssayPlugIns.Analysis
{
    // The members of the analysis plug-in base that the Quantitative plug-ins (Analysis/QuantitativeBase.cs and
    // QuantitativeMulti.cs) call.
    public abstract partial class AnalysisPlugInBase
    {
        /// <summary>
        /// Too few calibrator points to fit a curve to (or a layout asking for calibrators that have no data).
        /// </summary>
        public class NotEnoughDataPointsException : Exception
        {
            public NotEnoughDataPointsException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// The text given where it is set, else the default.
        /// </summary>
        protected static string IfStringSpecifiedUseItOtherwise(string text, string otherwise)
        {
            return string.IsNullOrEmpty(text) ? otherwise : text;
        }

        /// <summary>
        /// The transform number of the run's table of dilution factors (the assay's ParamTable of DataType
        /// DilutionFactors), -1 when the assay has none.
        /// </summary>
        protected int GetDilutionFactorTransformNum()
        {
            return GetTransNumWithParamTableDataType("DilutionFactors");
        }

        /// <summary>
        /// Sets the results up for the dilution factors (their table's transform number; the group table shows the
        /// unknowns' dilution factors where the run has them) and gives that transform number (-1: none).
        /// </summary>
        protected int PrepareDilutionAnalysis(ReportResults results)
        {
            int transNumDilutionFactors = GetDilutionFactorTransformNum();
            results.TransNumDilutionFactors = transNumDilutionFactors;
            if (transNumDilutionFactors != -1)
                results.UseDilutionFactors();
            return transNumDilutionFactors;
        }

        /// <summary>
        /// The plate has groups of standards (calibrators).
        /// </summary>
        protected bool AreAnyStandarGroups(int plateNum)
        {
            return GetNumGroupsOfType(SampleTypeIdCalibrator, plateNum) > 0;
        }

        /// <summary>
        /// Every well of the plate's standards is flagged (no curve can be fitted to them).
        /// </summary>
        protected bool TestIfAllStandardsFlagged(int plateNum)
        {
            // flagged wells go 1,2,3... in the assay file, positions from 0
            var flagged = new HashSet<int>(GetFlaggedPositions(plateNum).Select(well => well - 1));
            return Enumerable.Range(1, GetNumGroupsOfType(SampleTypeIdCalibrator, plateNum))
                .SelectMany(groupNum => GetAllPositionIdsForGroup(SampleTypeIdCalibrator, groupNum, plateNum))
                .All(flagged.Contains);
        }

        /// <summary>
        /// The rows (groups) of the raw matrix whose value lies outside the range of the readings of the standards of
        /// the type given on the plate given (the plate the curve's standards are on; none when they have no reading).
        /// </summary>
        protected List<int> GetMatrixRowsOutsideStandardsRange(Matrix matrixRaw, int standardType, int plateNum)
        {
            var values = new List<double>();
            for (int groupNum = 1; groupNum <= GetNumGroupsOfType(standardType, plateNum); groupNum++)
            {
                if (ResultsAccessRawDataEndpoint.GetGroupValue(plateNum, standardType, groupNum, out double mean))
                    values.Add(mean);
            }
            if (values.Count == 0)
                return new List<int>();
            return GetMatrixRowsOutsideStandardsRange(matrixRaw, values.Max(), values.Min());
        }

        /// <summary>
        /// The rows of the concentration matrix that have no concentration: their value lay outside the range the
        /// curve gives concentrations for.
        /// </summary>
        protected static List<int> GetRowsOutsideCurveFitRange(Matrix matrixConc)
        {
            var rows = new List<int>();
            for (int row = 0; row < matrixConc.Count; row++)
            {
                var group = matrixConc[row];
                if (group != null && !group.HasEndpoint)
                    rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Matrix rows as the rows of the group table, which shows only the rows of the look-up (null: all rows,
        /// the numbers stay); rows the table does not show are dropped.
        /// </summary>
        protected static List<int> ConvertMatrixRowsToIncludedRows(List<int> matrixRows, int[] includedRowToMatrixRowLookUp)
        {
            if (includedRowToMatrixRowLookUp == null)
                return matrixRows;
            return matrixRows.Select(row => Array.IndexOf(includedRowToMatrixRowLookUp, row)).Where(row => row != -1).ToList();
        }

        /// <summary>
        /// The statistics of each group's replicates in the input, each into the next matrix of the results from the
        /// index given, in the order the matrices are counted: %CV, standard deviation, standard error. With the
        /// log transform, a statistic is of the logarithms (base 10) of the replicates' values.
        /// </summary>
        protected void PopulateMatricesWithStatOperations(bool useLogTransform, bool includePcv, bool includeSD, bool includeSEM,
            ReportResults results, Matrix input, int statOpOutputMatrixIndex, int plateNum)
        {
            var operations = new List<Tuple<string, Func<IEnumerable<double>, double>>>();
            if (includePcv)
                operations.Add(Tuple.Create<string, Func<IEnumerable<double>, double>>("%CV", values => values.SamplePercentageCV()));
            if (includeSD)
                operations.Add(Tuple.Create<string, Func<IEnumerable<double>, double>>("SD", values => values.SampleStandardDeviation()));
            if (includeSEM)
                operations.Add(Tuple.Create<string, Func<IEnumerable<double>, double>>(TextStandardError, values => values.SampleStandardError()));

            foreach (var operation in operations)
            {
                var output = results[statOpOutputMatrixIndex++];
                SetupMatrixForGroupStatOperation(output, operation.Item1);
                output.Clear();
                foreach (var group in input)
                {
                    var endpoint = CalculateOperationOnReplicates(group, values => values.Count() > 1,
                        values => operation.Item2(useLogTransform ? values.Select(Math.Log10) : values), output.NumberFormattingOptions);
                    output.Add(new ResultEndpointGroup(endpoint, new List<ResultEndpoint>(), group.Positions, group.Container));
                }
            }
        }

        /// <summary>
        /// The interpretation of each group of the plate from its value in the input matrix: the label (and
        /// description, where a matrix is given for it) of the first expression its value meets, else the default
        /// ones; groups of the excluded types get the excluded label; a group with no value the default.
        /// </summary>
        protected void PopulateInterpretation(Matrix input, Matrix labels, Matrix descriptions, PlugInSettings.Interpretation interpretation, int plateNum)
        {
            var excludedTypes = string.IsNullOrEmpty(interpretation.ExcludeTypes) ? new int[0] : interpretation.ExcludeTypes.SplitCsvAsInt();
            labels.Clear();
            descriptions?.Clear();
            int row = 0;
            foreach (var sampleGroup in GetSampleGroups(plateNum))
            {
                var group = row < input.Count ? input[row] : null;
                row++;
                string label = interpretation.DefaultLabel;
                string description = interpretation.DefaultDescription;
                if (excludedTypes.Contains(sampleGroup.Item1.Id))
                {
                    label = interpretation.ExcludedLabel;
                    description = "";
                }
                else if (group != null && group.HasEndpoint && interpretation.Expression != null)
                {
                    var expression = interpretation.Expression.FirstOrDefault(x => EvaluateBoolean(group.Endpoint.Value,
                        EnumHelpers.GetXmlEnumAttributeName(typeof(PlugInSettings.InterpretationExpressionOP), x.Op),
                        double.Parse(x.Value, CultureInfo.InvariantCulture)));
                    if (expression != null)
                    {
                        label = expression.Label;
                        description = expression.Description;
                    }
                }
                labels.Add(CreateResultEndpointGroupLabel(label ?? ""));
                descriptions?.Add(new ResultEndpointGroup(description ?? ""));
            }
        }

        /// <summary>
        /// An axis' title with its units.
        /// </summary>
        protected static string GetAxisTitle(PlugInSettings.AxesAxis axis)
        {
            return ReportElementHelpers.CreateTitleWithOptionalUnits(axis.Title ?? "", axis.Units);
        }

        /// <summary>
        /// The key of the highlighted rows of the group table: how many lie outside the range of the standards and
        /// how many outside the range of the curve fit.
        /// </summary>
        protected static string GetHighlightedText(int numOutsideStandardRange, int numOutsideCurveRange)
        {
            var reasons = new List<string>();
            if (numOutsideStandardRange > 0)
                reasons.Add(string.Format("{0} outside the range of the standards", numOutsideStandardRange));
            if (numOutsideCurveRange > 0)
                reasons.Add(string.Format("{0} outside the range of the curve fit", numOutsideCurveRange));
            return string.Format("Highlighted unknowns: {0}", string.Join(", ", reasons));
        }

        /// <summary>
        /// A text of the settings with its escaped characters as they are meant: the xml holds "\n" for a new line.
        /// </summary>
        protected static string ReplaceWithSpecialCharacters(string text)
        {
            return text?.Replace("\\n", "\n");
        }

        /// <summary>
        /// The position (zero-based) of a replicate of a sample on the plate: of the plate's positions with the
        /// sample's id (in layout order), the replicate's.
        /// </summary>
        protected int translateSampleIdToPositionId(string sampleId, int numReplicates, int numGroups, int repIndex, int groupIndex, int plateNum)
        {
            var positions = LayoutListPlatePositionsForReport.GetPositionsForPlate(plateNum);
            var withId = Enumerable.Range(0, positions.Count)
                .Where(i => positions[i].Type != LayoutDetails.UnusedType && GetSampleId(positions[i].Type, positions[i].Group, plateNum, UNKNOWN) == sampleId)
                .ToArray();
            if (repIndex < withId.Length)
                return withId[repIndex];
            throw new InvalidProgramException(string.Format("There is no replicate {0} of {1}", repIndex + 1, sampleId));
        }
    }
}
