using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using AssayRun;
using AssayRun.Utility;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;
using NormeRex.PlugIns;
using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;
using IAnalysisAdvice = NormeRex.PlugIns.Interfaces.IAnalysisAdvice;

namespace AssayPlugIns.Analysis
{
    /// <summary>
    /// The members the base's other pieces and the plug-ins call: the
    /// calculation the plug-ins write, the run's readings by sample group, the matrices of results
    /// filled group by group, and the report's group table.
    /// </summary>
    public abstract partial class AnalysisPlugInBase : AnalysisAdvice, IAnalysisPlugIn, IAnalysisAdvice
    {
        /// <summary>
        /// A sample type of the assay's layout (Standard, Blank, Unknown, ...); Usage and
        /// ContainerId place a sample of the run (its type and the container it is on).
        /// </summary>
        public class SampleType
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Colour { get; set; }
            public int Usage { get; set; }
            public int ContainerId { get; set; }
        }

        /// <summary>
        /// Extra attributes for a row of the group table (a row index in GetSampleGroups order), or null.
        /// </summary>
        protected delegate object[] AttributesForRow(int row);

        /// <summary>
        /// A result worked out for a sample group: its value, or NaN with a text.
        /// </summary>
        protected delegate Tuple<double, string> ProcessGroup(int type, int groupNum);

        protected delegate ResultEndpointGroup ProcessGroupWithInput(SampleType sampleType, int groupNum, ResultEndpointGroup input);

        protected delegate ResultEndpointGroup ProcessGroupWithInputAndFormatting(int sampleType, int groupNum, ResultEndpointGroup input, NumberFormattingOptions numberFormattingOptions);

        /// <summary>
        /// A replicate's result worked out from the input replicate of its sample group.
        /// </summary>
        protected delegate ResultEndpoint ProcessPositionWithInput(SampleType sampleType, int groupNum, ResultEndpoint input);

        /// <summary>
        /// The analysis itself: the report document, or null when it could not be made (the advice says why).
        /// A plug-in that builds its reports itself (through the interface) has no calculation here.
        /// </summary>
        protected virtual XDocument Calculate()
        {
            return null;
        }

        public virtual bool Import(string uploadedFileName, string uniqueUploadedFilePath, out string html)
        {
            html = "";
            return false;
        }

        public int LayoutWidth { get; protected set; }

        public int LayoutHeight { get; protected set; }

        bool iq;

        /// <summary>
        /// The run's endpoint readings by plate layout, with the flagged wells.
        /// </summary>
        protected ResultsAccess ResultsAccessRawDataEndpoint
        {
            get
            {
                if (this.resultsAccessRawDataEndpoint == null)
                    this.resultsAccessRawDataEndpoint = new ResultsAccess(this.RawDataEndpoint, this.LayoutListPlatePositionsForReport, this.FlaggedPositions);
                return this.resultsAccessRawDataEndpoint;
            }
        }

        /// <summary>
        /// The run's kinetic readings (cycles of the whole layout).
        /// </summary>
        protected AssayPlugIns.Data.KineticData RawDataKinetic
        {
            get
            {
                if (this._rawDataKinetic == null)
                    this._rawDataKinetic = new AssayPlugIns.Data.KineticData(LayoutWidth, LayoutHeight, this.assayRunDetails.Assay.UserData.RawData.Contents.Value, AssayPlugIns.Data.KineticData.KineticXType.Cycle);
                return this._rawDataKinetic;
            }
        }

        #region Multi-dilution groups

        /// <summary>
        /// The layout merges dilution types into one multi-dilution group (the assay's
        /// /assay/Layouts/MultiDilutionGroup).
        /// </summary>
        protected bool UsesMultiDilutionGroup => this.XDocumentAssay.XPathSelectElement(xpathMultiDilutionGroup) != null;

        /// <summary>
        /// The sample types merged in the multi-dilution group (its Dilution ids); none without one.
        /// </summary>
        protected int[] MultiDilutionTypes
        {
            get
            {
                if (this._multiDilutionTypes == null)
                    this._multiDilutionTypes = this.UsesMultiDilutionGroup ? this.MultiDilutionGroupTuple.Select(x => x.Item1).ToArray() : new int[0];
                return this._multiDilutionTypes;
            }
        }

        string GetMultiDilutionGroupAttribute(string name)
        {
            var xe = this.XDocumentAssay.XPathSelectElement(xpathMultiDilutionGroup);
            return xe?.Attribute(name)?.Value;
        }

        int GetMultiDilutionGroupAttributeAsInt(string name)
        {
            int value;
            return int.TryParse(GetMultiDilutionGroupAttribute(name), out value) ? value : -1;
        }

        /// <summary>
        /// Only the replicates of one dilution type (MultiDilutionKeepTypeToKeep) make a group's result.
        /// </summary>
        protected bool MultiDilutionKeepOneTypeOnly => this.MultiDilutionKeepTypeToKeep != -1;

        protected int MultiDilutionKeepTypeToKeep => GetMultiDilutionGroupAttributeAsInt("KeepType");

        /// <summary>
        /// A group whose replicates of this dilution type are all below the calibrators is reported as such.
        /// </summary>
        protected bool ApplyLessThanCalibratorsOverrideType => this.LessThanCalibratorsOverrideType != -1;

        protected int LessThanCalibratorsOverrideType => GetMultiDilutionGroupAttributeAsInt("LessThanCalibratorsOverrideType");

        /// <summary>
        /// The label a group takes when its replicates carry different labels and one of them is this one.
        /// </summary>
        protected string AmbiguousLabelCarryThrough => GetMultiDilutionGroupAttribute("AmbiguousLabelCarryThrough");

        #endregion

        #region Sample groups and their results

        /// <summary>
        /// The samples of the run, a sample type and group (Usage) on each container, in the order of
        /// GetSampleGroups; SplitStringTableByTypeAndContainer cuts the run's tables by them.
        /// </summary>
        void PopulateSampleTypes()
        {
            var samples = new List<SampleType>();
            for (int plateNum = 0; plateNum < GetNumPlates(); plateNum++)
            {
                foreach (var sampleGroup in GetSampleGroups(plateNum))
                {
                    samples.Add(new SampleType
                    {
                        Id = sampleGroup.Item1.Id,
                        Name = sampleGroup.Item1.Name,
                        Colour = sampleGroup.Item1.Colour,
                        Usage = sampleGroup.Item1.Id,
                        ContainerId = plateNum
                    });
                }
            }
            this.sampleTypes = samples;
        }

        protected int GetIndexOfGroup(int type, int groupNum, int plateNum)
        {
            return GetSampleGroups(plateNum).IndexWhere(x => x.Item1.Id == type && x.Item2 == groupNum);
        }

        /// <summary>
        /// The group's result in a matrix filled in GetSampleGroups order.
        /// </summary>
        protected ResultEndpointGroup GetResultForGroup(Matrix matrix, int type, int groupNum, int plateNum)
        {
            var result = GetResultForGroupOrNull(matrix, type, groupNum, plateNum);
            if (result == null)
                throw new InvalidProgramException(string.Format("There is no group {0} of type {1}", groupNum, type));
            return result;
        }

        protected ResultEndpointGroup GetResultForGroupOrNull(Matrix matrix, int type, int groupNum, int plateNum)
        {
            groupNum = TestAndUpdateForLastGroupNum(type, groupNum, plateNum);
            int index = GetIndexOfGroup(type, groupNum, plateNum);
            if (index == -1 || index >= matrix.Count)
                return null;
            return matrix[index];
        }

        protected static IEnumerable<double> GetValidReplicateValues(ResultEndpointGroup group)
        {
            return group.ReplicatesNotFlaggedValues;
        }

        protected static ResultEndpointGroup CalculateMeanOfReplicates(ResultEndpointGroup group, NumberFormattingOptions numberFormattingOptions)
        {
            var values = GetValidReplicateValues(group).ToArray();
            if (values.Length == 0)
                return ResultEndpointGroup.CreateNA();
            return new ResultEndpointGroup(values.Average(), numberFormattingOptions);
        }

        protected static Tuple<double, string> CreateTupleForValidResult(double value)
        {
            return Tuple.Create(value, "");
        }

        protected static Tuple<double, string> CreateTupleForInvalidResult(string text)
        {
            return Tuple.Create(double.NaN, text);
        }

        static ResultEndpoint CreateResultEndpoint(Tuple<double, string> result, NumberFormattingOptions numberFormattingOptions)
        {
            if (string.IsNullOrEmpty(result.Item2))
                return new ResultEndpoint(result.Item1, numberFormattingOptions);
            return new ResultEndpoint(result.Item2);
        }

        /// <summary>
        /// Whether a blank correction applies: the plate has the blank group and it has a reading
        /// that is not flagged; its average is then the blank value, else 0.
        /// </summary>
        protected bool IsBlankCorrectionApplicable(int blankType, int blankGroup, out double blankAverage, int plateNum = 0)
        {
            blankAverage = 0;
            if (GetNumGroupsOfType(blankType, plateNum) < blankGroup)
                return false;
            double average;
            if (!ResultsAccessRawDataEndpoint.GetGroupValue(plateNum, blankType, blankGroup, out average))
                return false;
            blankAverage = average;
            return true;
        }

        /// <summary>
        /// Fills the matrix with the plate's readings, a group a sample group (flagged wells NaN).
        /// </summary>
        protected void PopulateRawDataEndpointMatrix(Matrix matrix, int plateNum)
        {
            matrix.Clear();
            foreach (var sampleGroup in GetSampleGroups(plateNum))
                matrix.Add(CreateResultEndpointGroupForGroup(matrix.NumberFormattingOptions, sampleGroup.Item1, sampleGroup.Item2, plateNum));
        }

        /// <summary>
        /// The plate's readings less the blank value, a group a sample group, into the matrix given.
        /// </summary>
        protected Matrix ApplyBlankCorrection(Matrix matrixOutput, double blankAverage, int plateNum = 0)
        {
            matrixOutput.Title = ReportElementHelpers.GetTextForRaw("", true);
            matrixOutput.NumberFormattingOptions = NumberFormattingOptions.SigFigs(3);
            PopulateBackgroundCorrectedMatrix(matrixOutput, blankAverage, plateNum);
            return matrixOutput;
        }

        /// <summary>
        /// A result a group from the input group of the same sample group (no replicates kept).
        /// </summary>
        protected void PopulateMatrixAsSimpleTransformWithoutReplicates(Matrix input, Matrix output, ProcessGroupWithInput process, int plateNum = 0)
        {
            output.Clear();
            int index = 0;
            foreach (var sampleGroup in GetSampleGroups(plateNum))
                output.Add(process(sampleGroup.Item1, sampleGroup.Item2, input[index++]));
        }

        protected void PopulateMatrixAsSimpleTransformWithoutReplicates(Matrix input, Matrix output, ProcessGroupWithInputAndFormatting process, int plateNum = 0)
        {
            output.Clear();
            int index = 0;
            foreach (var sampleGroup in GetSampleGroups(plateNum))
                output.Add(process(sampleGroup.Item1.Id, sampleGroup.Item2, input[index++], output.NumberFormattingOptions));
        }

        /// <summary>
        /// A replicate's result from its value; a replicate with no value (flagged, NA) stays as it is.
        /// </summary>
        protected static ResultEndpoint PerformOperationOnReplicate(ResultEndpoint replicate, Func<double, Tuple<double, string>> operation, NumberFormattingOptions numberFormattingOptions)
        {
            if (!replicate.HasValue)
                return replicate;
            return CreateResultEndpoint(operation(replicate.Value), numberFormattingOptions);
        }

        /// <summary>
        /// Each replicate worked out from the input's replicate of the same sample group, the group's
        /// value the mean of the results; a group without replicates (flagged) stays as it is.
        /// </summary>
        protected void PopulateMatrixAsSimpleTransformWithReplicates(Matrix input, Matrix output, ProcessPositionWithInput process, int plateNum = 0)
        {
            output.Clear();
            int index = 0;
            foreach (var sampleGroup in GetSampleGroups(plateNum))
            {
                var group = input[index++];
                if (!group.HasReplicates)
                {
                    output.Add(group);
                    continue;
                }
                var replicates = group.Replicates.Select(rep => process(sampleGroup.Item1, sampleGroup.Item2, rep)).ToList();
                var values = replicates.Where(x => x.HasValue).Select(x => x.Value).ToArray();
                var endpoint = values.Length == 0 ? ResultEndpoint.CreateNA() : new ResultEndpoint(values.Average(), output.NumberFormattingOptions);
                output.Add(new ResultEndpointGroup(endpoint, replicates, group.Positions, group.Container));
            }
        }

        /// <summary>
        /// A result a replicate of each sample group (the group's result is its first replicate's).
        /// </summary>
        protected void PopulateMatrixByGroup(Matrix matrix, ProcessGroup process, int plateNum)
        {
            matrix.Clear();
            foreach (var sampleGroup in GetSampleGroups(plateNum))
            {
                var positions = GetAllPositionIdsForGroup(sampleGroup.Item1, sampleGroup.Item2, plateNum);
                var replicates = positions.Select(pos => CreateResultEndpoint(process(sampleGroup.Item1.Id, sampleGroup.Item2), matrix.NumberFormattingOptions)).ToList();
                var endpoint = replicates.Count > 0 ? replicates[0] : ResultEndpoint.CreateNA();
                matrix.Add(new ResultEndpointGroup(endpoint, replicates, positions, plateNum));
            }
        }

        /// <summary>
        /// The matrix's results multiplied by the factor of each position (in the plate layout's order).
        /// </summary>
        protected void PopulateMatrixWithFactorsAppliedByPosition(Matrix input, Matrix output, double[] factorsByPosition, int plateNum)
        {
            output.Clear();
            foreach (var group in input)
            {
                if (!group.HasReplicates || group.Positions == null)
                {
                    output.Add(group);
                    continue;
                }
                var replicates = group.Replicates.Select((rep, ix) => rep.HasValue ? new ResultEndpoint(rep.Value * factorsByPosition[group.Positions[ix]], output.NumberFormattingOptions) : rep).ToList();
                var values = replicates.Where(x => x.HasValue).Select(x => x.Value).ToArray();
                var endpoint = values.Length == 0 ? ResultEndpoint.CreateNA() : new ResultEndpoint(values.Average(), output.NumberFormattingOptions);
                output.Add(new ResultEndpointGroup(endpoint, replicates, group.Positions, group.Container));
            }
        }

        #endregion

        #region Dilution factors and sample ids

        protected IEnumerable<string> GetDilutionFactorsAsString(int plateNum, int transNumDilutionFactors, int sampleTypeWithDilutionFactors, List<int> typesToInclude)
        {
            return ((IAnalysisAdvice)this).GetTableDataForDilutionFactors(plateNum, transNumDilutionFactors, sampleTypeWithDilutionFactors, typesToInclude);
        }

        /// <summary>
        /// The unknowns' dilution factors of the first plate, from the run's table of dilution
        /// factors (the assay's ParamTable of DataType DilutionFactors); none when the assay has no such table.
        /// </summary>
        protected IEnumerable<string> GetDilutionFactorsAsString()
        {
            int transNum = GetTransNumWithParamTableDataType("DilutionFactors");
            if (transNum == -1)
                return Enumerable.Empty<string>();
            return GetDilutionFactorsAsString(0, transNum, UNKNOWN, null);
        }

        /// <summary>
        /// The sample names of the first plate's groups: the run's sample ids (the assay's ParamTable
        /// of DataType SampleIds) where the run has them, else the default names (Standard, Unknown1, ...).
        /// </summary>
        protected IEnumerable<string> GetSampleIds()
        {
            var names = GetDefaultSampleNames(null, 0).ToArray();
            int transNum = GetTransNumWithParamTableDataType("SampleIds");
            if (transNum == -1)
                return names;
            var ids = GetTableDataForTransNum(transNum);
            int unknownIndex = 0;
            var groups = GetSampleGroups(0).ToArray();
            for (int i = 0; i < groups.Length; i++)
            {
                if (groups[i].Item1.Id != UNKNOWN)
                    continue;
                if (unknownIndex < ids.Length && !string.IsNullOrEmpty(ids[unknownIndex]))
                    names[i] = ids[unknownIndex];
                unknownIndex++;
            }
            return names;
        }

        #endregion

        #region Containers and positions

        public static string GetContainerReferenceForUserRaw(int container)
        {
            return string.Format("Layout {0}", container + 1);
        }

        /// <summary>
        /// The container (zero-based) as the user knows it, for a text: "(Layout n)".
        /// </summary>
        public static string GetContainerReferenceForUser(int plateNum)
        {
            return string.Format("({0})", GetContainerReferenceForUserRaw(plateNum));
        }

        /// <summary>
        /// The sample name of the group at a position (zero-based) of the plate; "" for an unused position.
        /// </summary>
        protected string GetSampleIdForPos(int position, int plateNum)
        {
            var layoutPosition = this.LayoutListPlatePositionsForReport.GetPositionsForPlate(plateNum)[position];
            if (layoutPosition.Type == LayoutDetails.UnusedType)
                return "";
            return GetSampleName(layoutPosition.Type, layoutPosition.Group, plateNum);
        }

        /// <summary>
        /// The wells of each sample group (A1, A2, ...) comma separated, in GetSampleGroups order.
        /// </summary>
        protected IEnumerable<string> GetPositionsAsCsv(List<int> typesToIncludeInReport, ReportResults results, int plateNum)
        {
            foreach (var sampleGroup in GetSampleGroups(plateNum, typesToIncludeInReport))
                yield return ToCsv(LayoutDetails.GetPositionIdsOfGroup(LayoutListPlatePositionsForReport, sampleGroup.Item1.Id, sampleGroup.Item2, results.LayoutWidth, plateNum), true);
        }

        /// <summary>
        /// The name rows of the groups: a first row of the sample names, then for a multi-dilution
        /// layout a row "Dilution" with each position's dilution ratio (name_ratio).
        /// </summary>
        protected IEnumerable<IEnumerable<string>> GetNameGroup(List<int> typesToIncludeInReport, int plateNum)
        {
            yield return GetDefaultSampleNames(typesToIncludeInReport, plateNum).ToArray();
            if (!this.UsesMultiDilutionGroup)
                yield break;
            var ratios = ((IAnalysisAdvice)this).GetMultiDilutionPositionsArray(typesToIncludeInReport, null, plateNum).ToArray();
            var names = GetDefaultSampleNames(typesToIncludeInReport, plateNum).ToArray();
            var row = new List<string> { "Dilution" };
            for (int i = 0; i < names.Length; i++)
            {
                if (ratios[i] == null)
                    row.Add(names[i]);
                else
                    row.AddRange(ratios[i].Select(ratio => string.Format("{0}_{1}", names[i], ratio)));
            }
            yield return row;
        }

        protected static string ToCsv(IEnumerable<string> values, bool withSpace)
        {
            return string.Join(withSpace ? ", " : ",", values);
        }

        /// <summary>
        /// Results of several plates stand plate after plate, each plate the same groups.
        /// </summary>
        protected static void GetNumPlatesNumGroups(IEnumerable<ResultEndpointGroup> multiplePlateGroupResults, out int numPlates, out int numGroups)
        {
            var results = multiplePlateGroupResults.ToArray();
            numPlates = Math.Max(1, results.Select(x => x.Container).Distinct().Count());
            if (results.Length % numPlates != 0)
                throw new InvalidProgramException("The plates do not have the same number of groups");
            numGroups = results.Length / numPlates;
        }

        /// <summary>
        /// The rows of the matrix that show the types to include, in GetSampleGroups order (null when
        /// all types are included).
        /// </summary>
        protected IEnumerable<int> BuildIncludedRowToMatrixRowLookUp(List<int> typesToIncludeInReport, int plateNum)
        {
            if (typesToIncludeInReport == null)
                return null;
            return GetSampleGroups(plateNum).IndexesWhere(x => typesToIncludeInReport.Contains(x.Item1.Id)).ToArray();
        }

        protected static ResultEndpointGroup GetResultEndpointGroup(Matrix matrix, List<int> lookUp, int row)
        {
            return matrix[lookUp == null ? row : lookUp[row]];
        }

        #endregion

        #region Formatting and rules

        /// <summary>
        /// The formatting the settings name: SigFigsN, DecimalPlacesN or ExponentN.
        /// </summary>
        protected static NumberFormattingOptions GetNumberFormatting(PlugInSettings.NumericalFormatMethod numericalFormatMethod)
        {
            string name = numericalFormatMethod.ToString();
            string method = new string(name.TakeWhile(char.IsLetter).ToArray());
            int places = int.Parse(name.Substring(method.Length));
            switch (method)
            {
                case "SigFigs":
                    return NumberFormattingOptions.SigFigs(places);
                case "DecimalPlaces":
                    return NumberFormattingOptions.DecimalPlaces(places);
                case "Exponent":
                    return NumberFormattingOptions.Exponent(places);
                default:
                    throw new NotImplementedException(name);
            }
        }

        protected static bool EvaluateBoolean(double left, string op, double right)
        {
            switch (op)
            {
                case "<": return left < right;
                case "<=": return left <= right;
                case ">": return left > right;
                case ">=": return left >= right;
                case "=": return left == right;
                case "!=": return left != right;
                default:
                    throw new NotImplementedException(op);
            }
        }

        /// <summary>
        /// The group's validation rules: "PASS" when all pass (or none apply), else the first
        /// failure's text.
        /// </summary>
        Tuple<string, bool> EvaluateExpressionsForGroup(Matrix matrixRaw, PlugInSettings.Validation validationSettings, int type, int groupNum, int plateNum)
        {
            var expressions = GetBooleanGroupExpressionsForGroup(validationSettings, GetSampleType(type), groupNum).ToArray();
            if (expressions.Length == 0)
                return Tuple.Create("", true);
            foreach (var expression in expressions)
            {
                var result = EvaluateExpression(matrixRaw, expression, validationSettings, plateNum);
                if (!result.Item2)
                    return Tuple.Create(string.Format("{0}: {1}", CreateBooleanGroupExpressionDescription(expression, plateNum), result.Item1), false);
            }
            return Tuple.Create("PASS", true);
        }

        protected static XElement CreateXmlCellForHeader(string tag, int numColumns, string text)
        {
            return new XElement(tag, numColumns > 1 ? new XAttribute("colspan", numColumns) : null, new XAttribute("class", "header"), text);
        }

        #endregion

        #region Group table

        /// <summary>
        /// The report's table of sample groups: a row a group (its sample, its wells, its dilution
        /// factor where the results use them) and a column a matrix of the results (its replicates,
        /// its average and, for the raw readings, the %CV of the replicates).
        /// </summary>
        protected IEnumerable<XElement> CreateResultsGroupTable(ReportResults results, int plateNum, NumberFormattingOptions numberFormattingOptionsPCV,
            string targetSheetName = "", string tableTitle = null, List<int> typesToIncludeInReport = null, string footnote = null,
            double footnoteRowHeight = 0, AttributesForRow attributesForRow = null, bool includePCV = true, List<int> validationTypes = null)
        {
            var typesToShow = typesToIncludeInReport ?? validationTypes;
            // The groups of the types given stand type by type in the order the types are given (a plug-in fills
            // its result rows so: ParallelLine the standard's before the samples'), each type's groups in number order.
            var allGroups = GetSampleGroups(plateNum).ToList();
            var sampleGroups = InTypeOrder(typesToShow, types => GetSampleGroups(plateNum, types)).ToArray();
            var lookUp = sampleGroups.Select(g => allGroups.FindIndex(x => x.Item1.Id == g.Item1.Id && x.Item2 == g.Item2)).ToList();
            // A matrix filled for all the plate's groups (the raw readings; the validation's matrices) is read at the
            // group's place among them, one filled for the groups shown (a fit's results) at the row.
            Func<Matrix, List<int>> lookUpOf = m => typesToIncludeInReport == null || (m.Count == allGroups.Count && m.Count != sampleGroups.Length) ? lookUp : null;
            var matrices = results.Matrices.Where(m => m.Include && !(m.ExcludeIfEmpty && m.All(g => !g.HasEndpoint))).ToArray();
            bool showReplicates = !results.AreAllGroupsSinglet;
            var positions = results.IncludePositions ? InTypeOrder(typesToShow, types => GetPositionsAsCsvList(types, results, plateNum)).ToList() : null;
            var dilutionFactors = results.IncludeColumnForDilutionFactors && results.TransNumDilutionFactors != -1
                ? InTypeOrder(typesToShow, types => GetDilutionFactorsAsString(plateNum, results.TransNumDilutionFactors, UNKNOWN, types)).ToArray()
                : null;
            bool dilutionColumn = dilutionFactors != null || results.IncludeEmptyColumnForDilutionFactors;

            yield return ReportElementHelpers.NewTextElementTableHeader(tableTitle, false, targetSheetName);

            var header = new XElement("Header",
                results.IncludeSampleIcon ? ReportElementHelpers.NewColHeaderForSampleTypeGraphic() : null,
                ReportElementHelpers.NewColAutoFit("Sample"),
                results.IncludePositions ? ReportElementHelpers.CreateWellsColumn("Wells", true) : null,
                dilutionColumn ? ReportElementHelpers.NewColAutoFit("Dilution") : null,
                matrices.Select(m => MatrixHeaderCols(m, showReplicates, (includePCV && matrices.First() == m) || m.IncludePCV)));

            var rows = new List<XElement>();
            for (int row = 0; row < sampleGroups.Length; row++)
            {
                var sampleGroup = sampleGroups[row];
                var rowAttributes = attributesForRow?.Invoke(row);
                rows.Add(new XElement("Row",
                    rowAttributes,
                    ReportElementHelpers.NewColsSampleName(results.IncludeSampleIcon, GetSampleName(sampleGroup.Item1, sampleGroup.Item2, plateNum), ConvertHtmlColourStringToColourName(sampleGroup.Item1.Colour)),
                    positions == null ? null : ReportElementHelpers.NewCol(positions[row]),
                    dilutionColumn ? ReportElementHelpers.NewCol(dilutionFactors == null ? "" : dilutionFactors[row]) : null,
                    matrices.Select(m => MatrixRowCols(GetResultEndpointGroup(m, lookUpOf(m), row), m, showReplicates, (includePCV && matrices.First() == m) || m.IncludePCV, numberFormattingOptionsPCV))));
            }

            yield return new XElement("GroupTable",
                ReportElementHelpers.NewAttributeId("GroupTable"),
                ReportElementHelpers.NewAttributeSheetNameIfSpecified(targetSheetName),
                GetReplicateOrienatationSettings(results),
                results.HeaderRowHeight > 0 ? ReportElementHelpers.NewAttributeRowHeight(results.HeaderRowHeight) : null,
                header,
                rows);

            if (!string.IsNullOrEmpty(footnote))
                yield return ReportElementHelpers.NewTextElement("Footnote", footnote, 0, true, footnoteRowHeight, targetSheetName);
        }

        /// <summary>
        /// What a method gives for the types given, type by type in their order (for all types when none are given).
        /// </summary>
        static IEnumerable<T> InTypeOrder<T>(List<int> types, Func<List<int>, IEnumerable<T>> ofTypes)
        {
            return types == null ? ofTypes(null) : types.Distinct().SelectMany(type => ofTypes(new List<int> { type }));
        }

        static IEnumerable<XElement> MatrixHeaderCols(Matrix matrix, bool showReplicates, bool includePCV)
        {
            var attributes = new object[]
            {
                matrix.AutoFit ? ReportElementHelpers.NewAttributeAutoFit(true) : null,
                matrix.ColumnWidth > 0 ? ReportElementHelpers.NewAttributeColumnWidth(matrix.ColumnWidth) : null,
            };
            if (showReplicates && matrix.IncludeReplicates)
            {
                yield return new XElement("Col", matrix.Title, attributes);
                if (matrix.IncludeAverage)
                    yield return new XElement("Col", ReportElementHelpers.FormatWithAverageOnNewLine(matrix.Title), attributes);
                if (includePCV)
                    yield return new XElement("Col", "%CV", attributes);
            }
            else
            {
                yield return new XElement("Col", matrix.Title, attributes);
            }
        }

        static IEnumerable<XElement> MatrixRowCols(ResultEndpointGroup group, Matrix matrix, bool showReplicates, bool includePCV, NumberFormattingOptions numberFormattingOptionsPCV)
        {
            if (showReplicates && matrix.IncludeReplicates)
            {
                yield return EndpointDataTable.CreateResultEndpointGroupColWithAnyReps(group);
                if (matrix.IncludeAverage)
                    yield return EndpointDataTable.CreateResultEndpointGroupColReportedResult(group);
                if (includePCV)
                    yield return EndpointDataTable.CreateResultEndpointGroupColPCV(group, numberFormattingOptionsPCV);
            }
            else
            {
                yield return EndpointDataTable.CreateResultEndpointGroupColReportedResult(group);
            }
        }

        #endregion
    }
}
