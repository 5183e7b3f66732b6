/*
 * Holds shared calculation steps for an analysis plug-in: it builds replicate groups and
 * per-position data, checks validation rules against a raw-data matrix, normalises values against
 * a reference group, computes an LDL from a group's mean and spread, and tags groups with warning
 * labels. Validation runs in three stages over one ReportResults: matrix 0 is filled with raw
 * data, then matrix 1 with rule text and matrix 2 with per-group results, both read from matrix 0.
 * The pass flags gathered while matrix 1 is filled are then paired with both matrices' texts into
 * a ValidationResults, which CreateValidationTable and AddAdviceForFailedValidation read.
 * Normalisation and warnings pass local functions to the PopulateMatrix transform helpers, which
 * call them once per position or group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuavaRia;
using AssayRun;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using AssayPlugIns.Utility;
using AssayPlugIns.Utility.LinqExtensions;
using NumberFormattingHelpers = AssayRun.NumberFormattingHelpers;
using StringHelpers = AssayPlugIns.Utility.StringHelpers;
using System.Xml.Linq;
using PlugInSettings;
using AssayPlugIns.ReportElements;
using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;

namespace AssayPlugIns.Analysis
{
    public abstract partial class AnalysisPlugInBase : AnalysisAdvice, IAnalysisPlugIn
    {
        //common calc methods
        protected ResultEndpoint CalculateOperationOnReplicates(
            ResultEndpointGroup group,
            Predicate<IEnumerable<double>> canCalculate,
            Func<IEnumerable<double>, double> process,
            NumberFormattingOptions numberFormattingOptions)
        {
            // Gives N/A when the group has no replicates or when canCalculate rejects the values
            // from GetValidReplicateValues. Only otherwise is process called, so process can rely
            // on whatever canCalculate checks, such as a minimum count. The result is formatted
            // with the given options.
            ResultEndpoint resultSD;
            if (group.HasReplicates)
            {
                // we have some replicates so...
                IEnumerable<double> values = GetValidReplicateValues(group);
                // canCalculate and process receive the same sequence, so a check made here holds
                // for the calculation below.
                if (canCalculate(values))
                {
                    double v = process(values);
                    resultSD = new ResultEndpoint(v, numberFormattingOptions);
                }
                else
                {
                    resultSD = ResultEndpoint.CreateNA();
                }
            }
            else
            {
                resultSD = ResultEndpoint.CreateNA();
            }
            return resultSD;
        }

        protected ResultEndpointGroup CreateResultEndpointGroupForGroup(
            NumberFormattingOptions numberFormattingOptions,
            SampleType sampleType,
            int groupNumForType,
            int plateNum)
        {
            double mean;
            double[] replicates;
            // Reads the group's mean and replicate values for this plate, sample type and per-type
            // group number. wasGroup is false when there is no such group.
            bool wasGroup = ResultsAccessRawDataEndpoint.GetGroupValueWithFlaggedAsNaN(
                plateNum,
                sampleType.Id,
                groupNumForType,
                out replicates,
                out mean
                );
            // A missing group yields a flagged group rather than null, so callers can test
            // HasReplicates or HasEndpoint without a null check.
            if (wasGroup)
            {
                // this depends on this being an endpoint providing a single group per (sampleType, groupNumForType) :-/ - should be ok...
                return new ResultEndpointGroup(mean, replicates, GetAllPositionIdsForGroup(sampleType, groupNumForType, plateNum), plateNum, numberFormattingOptions);
            }
            else
            {
                return ResultEndpointGroup.CreateFlagged();
            }
        }

        /// <summary>
        /// Flattens a group matrix into an array indexed by position id. The array length is the
        /// number of report positions on the plate, so every position id must be below that count.
        /// Matrix entry j must belong to the j-th position group, in the same order.
        /// </summary>
        protected Tuple<double, string>[] CreateDataByPosition(Matrix matrixInput, int plateNum)
        {
            int maxPositionId = LayoutDetails.GetPositionsForPlate(LayoutListPlatePositionsForReport, plateNum).Count;
            Tuple<double, string>[] result = new Tuple<double, string>[maxPositionId];
            int lenResults = matrixInput.Count;
            IEnumerable<int>[] groupedPositions = GetPositionIdsAsGroup(plateNum).ToArray();
            // Matrix entries and layout groups must match one to one; otherwise the position
            // mapping below would be wrong, so the method throws.
            if (groupedPositions.Length != lenResults)
            {
                // paranoid check
                throw new InvalidProgramException("The groups do not corresponds to the layout.");
            }

            for (int j = 0; j < lenResults; j++)
            {
                IEnumerable<int> pPositionIds = groupedPositions[j];
                ResultEndpointGroup pRes = matrixInput[j];
                int posIdsLen = pPositionIds.Count();
                // A group without replicates is treated as flagged: every position it covers gets
                // NaN and the N/A text.
                if (!pRes.HasReplicates)
                {
                    // must be a flagged group...
                    for (int i = 0; i < posIdsLen; i++)
                    {
                        int posId = pPositionIds.ElementAt(i);
                        result[posId] = new Tuple<double, string>(
                            double.NaN,
                            ResultEndpoint.NATEXT);
                    }
                    continue;
                }

                // must be an unflagged group with one result where replicates are defined in the layout...
                if (pPositionIds.Count() != pRes.Replicates.Count)
                {
                    // paranoid check
                    throw new InvalidProgramException(
                        "There is a different number of replicates in the group than defined in the layout.  This is not allowed, " +
                    "each ResultEndpointGroup must contain a ResultEndpoint for each replicate defined on the layout (including flagged positions)");
                }

                // now deal with the (possibly) flagged ResultEndpoints in the group

                for (int i = 0; i < posIdsLen; i++)
                {
                    // Replicate i is written to the i-th position id of the group. For example,
                    // with positions {4, 5, 6} and replicates [a, b, c], result[5] takes b's value
                    // and text.
                    ResultEndpoint pEnd = pRes.Replicates[i];
                    double v;
                    // A flagged replicate still keeps its own reported text, but its numeric value
                    // becomes NaN.
                    if (pEnd.HasValue)
                    {
                        v = pEnd.Value;
                    }
                    else
                    {
                        v = double.NaN;
                    }
                    string vTxt = pEnd.ReportedResult;
                    int posId = pPositionIds.ElementAt(i);
                    result[posId] = new Tuple<double, string>(v, vTxt);
                }
            }
            return result;
        }

        #region Validation

        /// <summary>
        /// Fills the three validation matrices and gathers the outcome. The raw matrix must be
        /// populated first, because both later callbacks read it. Throws InvalidProgramException
        /// when the validation and result matrices disagree in group or replicate counts.
        /// </summary>
        internal ValidationResults PopulateValidationResults(
            PlugInSettings.Validation validationSettings,
            ReportResults validationReportResults,
            string rawText, int plateNum)
        {
            // Filled by the validation callback, one pass flag per call, in the order
            // PopulateMatrixByGroup makes those calls. The pairing loop below reads it back in
            // that same order.
            List<bool> evaluationResults = new List<bool>();

            #region Result 0 - raw data matrix

            // Index 0 holds raw data, 1 the rule text and 2 the per-group result text.
            // GetSimpleValidationRows reads 1 and 2 by the same indices.
            Matrix matrixRaw = validationReportResults[0];
            validationReportResults.HeaderRowHeight = 30; //some of the validation text is 2 rows high

            matrixRaw.NumberFormattingOptions = NumberFormattingOptions.SigFigs(3);
            matrixRaw.Title = ReportElementHelpers.GetTextForRaw(rawText);
            matrixRaw.IncludeAverage = true;
            matrixRaw.AutoFit = true;

            // Must run before both PopulateMatrixByGroup calls, which evaluate against matrixRaw.
            PopulateRawDataEndpointMatrix(matrixRaw, plateNum);

            #endregion Result 0 - raw data matrix

            Matrix matrixValidation = validationReportResults[1];
            matrixValidation.Title = "Validation";
            matrixValidation.IncludeAverage = false;
            matrixValidation.AutoFit = true;

            Matrix matrixResult = validationReportResults[2];
            matrixResult.Title = "Result";
            matrixResult.IncludeAverage = false;
            matrixResult.AutoFit = true;

            #region Validation

            //function doing our expression processing...
            PopulateMatrixByGroup(matrixValidation, new ProcessGroup((type, groupNum) =>
            {
                // Item1 is the text shown in the validation cell and Item2 is whether the rule
                // passed.
                Tuple<string, bool> result = EvaluateExpressionsForGroup(matrixRaw, validationSettings, type, groupNum, plateNum);
                // One bool a replicate, in group and replicate order.
                evaluationResults.Add(result.Item2);
                // Validation cells are text only, so their value is NaN.
                return Tuple.Create(double.NaN, result.Item1);
            }), plateNum);

            #endregion Validation

            // Every bool added is read back in group and replicate order by the pairing loop below,
            // so the count must match the total replicate count.

            #region Result

            PopulateMatrixByGroup(matrixResult, new ProcessGroup((type, groupNum) =>
            {
                Matrix inputMatrix = matrixRaw;
                // The group number goes through TestAndUpdateForLastGroupNum before lookup.
                // GetGroupOperandValue and CheckRightGroupIsPresent do the same, so results and
                // rule operands resolve to the same group.
                groupNum = TestAndUpdateForLastGroupNum(type, groupNum, plateNum);
                ResultEndpointGroup r = GetResultForGroup(inputMatrix, type, groupNum, plateNum);

                string groupName = GetSampleName(type, groupNum, plateNum);
                string s;
                double v;
                // There are three cases. A usable endpoint shows its value with blank text. A NaN
                // endpoint gives "FAIL: <name> is <reported text>". Any other endpoint gives
                // "FAIL: <name> = <value>", for example "FAIL: <name> = 0.52".
                if (r.HasEndpoint)
                {
                    // have a group which can be used...
                    s = "";
                    v = r.Endpoint.Value;
                }
                else if (double.IsNaN(r.Endpoint.Value))
                {
                    v = double.NaN;
                    s = string.Format("FAIL: {0} is {1}", groupName, r.Endpoint.ReportedResult);
                }
                else
                {
                    // a group with an endpoint but which can not be used...
                    v = r.Endpoint.Value;
                    s = string.Format("FAIL: {0} = {1}", groupName, r.Endpoint.Value);
                }
                return Tuple.Create(v, s);
            }), plateNum);

            #endregion Result

            // Counted over every collected flag, including those for skipped rules, which were
            // recorded as passes.
            int numFailedValidations = evaluationResults.Count(x => !x);
            int numResultGroups = matrixResult.Count;

            // Both matrices were filled per group over the same plate, so their group counts must
            // match before pairing.
            if (numResultGroups != matrixValidation.Count) throw new InvalidProgramException();

            // Cursor into evaluationResults. It advances once per replicate, and only for groups
            // that have replicates. If the list holds fewer entries, the indexer throws
            // ArgumentOutOfRangeException.
            int iBools = 0;
            List<Tuple<string, string, bool>> resultsList = new List<Tuple<string, string, bool>>();
            for (int i = 0; i < numResultGroups; i++)
            {
                ResultEndpointGroup gValidation = matrixValidation[i];
                if (gValidation.HasReplicates)
                {
                    int numReplicates = gValidation.Replicates.Count;
                    ResultEndpointGroup gResult = matrixResult[i];
                    if (numReplicates != gResult.Replicates.Count) throw new InvalidProgramException();

                    for (int j = 0; j < numReplicates; j++)
                    {
                        // Each entry holds the validation text, the result text and the pass flag,
                        // in that order. AddAdviceForFailedValidation relies on this order.
                        bool resultOfValidation = evaluationResults[iBools++];
                        resultsList.Add(
                            Tuple.Create(
                                gValidation.Replicates[j].ReportedResult,
                                gResult.Replicates[j].ReportedResult,
                                resultOfValidation));
                    }
                }
            }

            // Distinct left-hand sample types, in first-seen order. CreateValidationTable later
            // passes them on as validationTypes.
            List<int> validationGroupTypes = validationSettings
                .Expression
                .Select(a => a.LeftType)
                .Distinct()
                .ToList();

            ValidationResults results = new ValidationResults(
                validationGroupTypes,
                validationSettings,
                numFailedValidations,
                resultsList);
            return results;
        }

        /// <summary>
        /// Counts the replicates that still carry a value. It returns 0 both when the group has no
        /// endpoint and when it has no replicates. For example, three replicates with one flagged
        /// give 2.
        /// </summary>
        protected int GetNumNotFlaggedReplicates(Matrix matrixRaw, int type, int groupNum, int plateNum)
        {
            groupNum = TestAndUpdateForLastGroupNum(type, groupNum, plateNum);
            ResultEndpointGroup r = GetResultForGroup(
                matrixRaw,
                type,
                groupNum,
                plateNum);
            if (r.HasEndpoint)
            {
                // have an endpoint
                if (r.HasReplicates)
                {
                    // have replicates, test to see how many are not flagged...
                    return r.Replicates.Count(x => x.HasValue);
                }
                else
                {
                    // not flagged will be 0 as there are no replicates...
                    return 0;
                }
            }
            else
            {
                // must be flagged...
                return 0;
            }
        }

        /// <summary>
        /// Returns (true, "", mean) when the group's endpoint has a value. Otherwise it returns
        /// (false, "FAIL: &lt;name&gt; is &lt;text&gt;", 0). EvaluateExpression returns at once on
        /// false, so the 0 is never compared.
        /// </summary>
        private Tuple<bool, string, double> GetGroupOperandValue(Matrix matrixRaw, int type, int groupNum, int plateNum)
        {
            groupNum = TestAndUpdateForLastGroupNum(type, groupNum, plateNum);
            ResultEndpointGroup r = GetResultForGroup(
                matrixRaw,
                type,
                groupNum,
                plateNum);
            if (r.HasEndpoint)
            {
                if (r.Endpoint.HasValue)
                {
                    string s = "";
                    double v = r.Endpoint.Value;
                    return Tuple.Create(true, s, v);
                }
            }
            string rs = string.Format("FAIL: {0} is {1}", GetSampleName(type, groupNum, plateNum), r.Endpoint.ReportedResult);
            double rv = 0;
            return Tuple.Create(false, rs, rv);
        }

        /// <summary>
        /// Works out the left operand, which is either a count of unflagged replicates or the group
        /// mean, and the right operand, which is either a constant or another group's mean. It then
        /// compares them with the expression's operator. A rule whose right group is absent is
        /// reported as a skipped PASS.
        /// </summary>
        private Tuple<string, bool> EvaluateExpression(
            Matrix matrixRaw,
            BooleanGroupExpression expression,
            PlugInSettings.Validation validationSettings,
            int plateNum)
        {
            double left;
            double right;
            string s;
            // Only the count mode takes a count as the left side. Every other mode, including
            // EachReplicateReportOne, first requires a usable group mean, and returns that failure
            // text otherwise.
            if (expression.LeftEvaluationType == BooleanGroupExpressionLeftEvaluationType.NumNotFlaggedReplicates)
            {
                left = GetNumNotFlaggedReplicates(matrixRaw, expression.LeftType, expression.LeftGroup, plateNum);
            }
            else
            {
                Tuple<bool, string, double> rm = GetGroupOperandValue(matrixRaw, expression.LeftType, expression.LeftGroup, plateNum);
                s = rm.Item2;
                left = rm.Item3;
                if (!rm.Item1)
                {
                    return Tuple.Create(s, false);
                }
            }
            // A constant right side skips the group checks entirely.
            if (expression.RightValueSpecified)
            {
                right = expression.RightValue;
            }
            else
            {
                Tuple<string, bool> errorMessageRightGroupMissing;
                // A missing right group returns a PASS message with true, so a skipped rule is not
                // counted as a failure.
                if (!CheckRightGroupIsPresent(expression, plateNum, out errorMessageRightGroupMissing))
                {
                    return errorMessageRightGroupMissing;
                }

                // When the right group's mean is unusable, its "FAIL: ..." text is returned
                // instead of the rule's fail label.
                Tuple<bool, string, double> rm = GetGroupOperandValue(matrixRaw, expression.RightType, expression.RightGroup, plateNum);
                s = rm.Item2;
                right = rm.Item3;
                if (!rm.Item1)
                {
                    return Tuple.Create(s, false);
                }
            }

            // This writes the default into the shared expression object, so the setting stays
            // Average for later groups and plates.
            if (!expression.LeftEvaluationTypeSpecified)
            {
                expression.LeftEvaluationType = BooleanGroupExpressionLeftEvaluationType.Average;
            }

            switch (expression.LeftEvaluationType)
            {
                // Both modes compare the single left value with the right. For example, a count of
                // 2 with ">=" and a constant 2 passes.
                case BooleanGroupExpressionLeftEvaluationType.Average:
                case BooleanGroupExpressionLeftEvaluationType.NumNotFlaggedReplicates:
                    bool evalAverage = EvaluateBoolean(left, GetBooleanGroupExpressionOp(expression), right);
                    if (evalAverage)
                    {
                        return Tuple.Create("PASS", true);
                    }
                    break;
                // Each replicate that has a value is compared with the right side, and the loop
                // stops at the first failure. Flagged replicates are skipped, so a group whose
                // replicates are all flagged passes.
                case BooleanGroupExpressionLeftEvaluationType.EachReplicateReportOne:
                    ResultEndpointGroup reportStatsGroup = GetResultForGroup(
                        matrixRaw,
                        expression.LeftType,
                        expression.LeftGroup, plateNum);
                    bool failedOneEvaluation = false;
                    foreach (ResultEndpoint replicateResult in reportStatsGroup.Replicates)
                    {
                        if (replicateResult.HasValue)
                        {
                            if (!EvaluateBoolean(replicateResult.Value, GetBooleanGroupExpressionOp(expression), right))
                            {
                                failedOneEvaluation = true;
                                break;
                            }
                        }
                    }
                    if (!failedOneEvaluation)
                    {
                        return Tuple.Create("PASS", true);
                    }
                    break;
                default:
                    throw new NotImplementedException();
            }

            // Builds the failure text. With display-only set, the text is just the label.
            // Otherwise it is "FAIL" or "FAIL: <label>". For example, the label "Low signal" gives
            // "FAIL: Low signal", and an empty label gives "FAIL".
            StringBuilder failLabelResult = new StringBuilder();
            // The flag counts only when it is both marked as specified and true.
            bool failLabelSpecifiedOnly = validationSettings.DisplaySpecifiedMessageOnlySpecified && validationSettings.DisplaySpecifiedMessageOnly;
            if (failLabelSpecifiedOnly)
            {
                failLabelResult.AppendFormat("{0}", expression.FailLabel);
            }
            else
            {
                failLabelResult.Append("FAIL");
                if (!string.IsNullOrEmpty(expression.FailLabel))
                {
                    failLabelResult.AppendFormat(": {0}", expression.FailLabel);
                }
            }
            return Tuple.Create(failLabelResult.ToString(), false);
        }

        /// <summary>
        /// There are two skip cases: no groups of the right type on the plate, or no group with the
        /// adjusted number. Each returns false and sets a PASS message with true. On success the
        /// out value is null.
        /// </summary>
        private bool CheckRightGroupIsPresent(BooleanGroupExpression expression, int plateNum, out Tuple<string, bool> errorMessageRightGroupMissing)
        {
            bool existsOfType = GetNumGroupsOfType(expression.RightType, plateNum) > 0;
            if (!existsOfType)
            {
                string message = string.Format("PASS (validation skipped because there are no groups of type {0} {1})",
                    GetSampleTypeName(expression.RightType),
                    GetContainerReferenceForUser(plateNum));
                errorMessageRightGroupMissing = Tuple.Create(message, true);
                return false;
            }
            int rightGroupNum = TestAndUpdateForLastGroupNum(expression.RightType, expression.RightGroup, plateNum);
            int index = GetIndexOfGroup(expression.RightType, rightGroupNum, plateNum);
            // GetIndexOfGroup returns -1 when the group is not on the plate.
            if (index == -1)
            {
                string message = string.Format("PASS (validation skipped because there is not a {0} {1} group)",
                    GetSampleName(expression.RightType, rightGroupNum, plateNum),
                    GetContainerReferenceForUser(plateNum));
                errorMessageRightGroupMissing = Tuple.Create(message, true);
                return false;
            }
            errorMessageRightGroupMissing = null;
            return true;
        }

        /// <summary>
        /// Produces "&lt;left name&gt; &lt;op&gt; &lt;right&gt;". For example, with "&lt;=" and a
        /// constant 0.5 it reads "&lt;left name&gt; ≤ 0.5". The constant is printed with
        /// double.ToString, so it follows the current culture.
        /// </summary>
        private string CreateBooleanGroupExpressionDescription(BooleanGroupExpression expression, int plateNum)
        {
            string left = GetSampleName(expression.LeftType, expression.LeftGroup, plateNum);
            string op = GetBooleanGroupExpressionOp(expression);
            op = ConvertOpToSingleChar(op);
            string right = expression.RightValueSpecified ? expression.RightValue.ToString() : GetSampleName(expression.RightType, expression.RightGroup, plateNum);
            return string.Format("{0} {1} {2}", left, op, right);
        }

        /// <summary>
        /// Only "&lt;=" and "&gt;=" are replaced; any other operator text passes through unchanged.
        /// </summary>
        private string ConvertOpToSingleChar(string op)
        {
            switch (op)
            {
                case "<=": return "≤";
                case ">=": return "≥";
                default:
                    return op;
            }
        }

        private static string GetBooleanGroupExpressionOp(BooleanGroupExpression expression)
        {
            // Operator text comes from the XmlEnum attribute name of the ComparisonOp value.
            // EvaluateBoolean receives this same text.
            return EnumHelpers.GetXmlEnumAttributeName(typeof(ComparisonOp), expression.Op);
        }

        /// <summary>
        /// Matches on the left type id and the group number exactly as given, with no last-group
        /// adjustment.
        /// </summary>
        private static IEnumerable<BooleanGroupExpression> GetBooleanGroupExpressionsForGroup(PlugInSettings.Validation validationSettings, SampleType sampleType, int groupNumForType)
        {
            return validationSettings.Expression
                .Where(x => x.LeftType == sampleType.Id && x.LeftGroup == groupNumForType);
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the table type is None, so callers must check
        /// for null. Simple builds the two-column rule table. Otherwise, including when no type is
        /// set, it builds the full group table with 4 significant figures and the validation types.
        /// </summary>
        internal IEnumerable<XElement> CreateValidationTable(
            ReportResults validationReportResults,
            ValidationResults validationResults,
            string tableTitle,
            bool dilutionColumnInGroupTable, int plateNum, string targetSheetName = "")
        {
            bool isSimpleValidationResultTable;
            if (validationResults.ValidationSettings.TableTypeSpecified)
            {
                if (validationResults.ValidationSettings.TableType == ValidationTableType.None)
                {
                    return null;
                }
                isSimpleValidationResultTable = validationResults.ValidationSettings.TableType == ValidationTableType.Simple;
            }
            else
            {
                isSimpleValidationResultTable = false;
            }
            if (isSimpleValidationResultTable)
            {
                return CreateSimpleValidationResultsGroupTable(validationReportResults, tableTitle);
            }
            else
            {
                if (dilutionColumnInGroupTable)
                {
                    // This sets a flag on the shared ReportResults, so the change outlasts this
                    // call.
                    validationReportResults.IncludeEmptyColumnForDilutionFactors = true;
                }
                return CreateResultsGroupTable(
                    validationReportResults,
                    plateNum,
                    NumberFormattingOptions.SigFigs(4),
                    targetSheetName: targetSheetName,
                    tableTitle: tableTitle,
                    validationTypes: validationResults.ValidationTypes
                );
            }
        }

        /// <summary>
        /// This is an iterator, so nothing is built until the caller enumerates it. It yields a
        /// title row spanning two columns, a header row, and a third row that holds every cell from
        /// GetSimpleValidationRows.
        /// </summary>
        protected IEnumerable<XElement> CreateSimpleValidationResultsGroupTable(ReportResults validationReportResults, string tableTitle, string targetSheetName = "")
        {
            yield return new XElement("tr",
                ReportElementHelpers.CreateXmlCellForTableTitle("td", numColumns:2, rowSpan:1, text:tableTitle )
            );
            yield return new XElement("tr",
                CreateXmlCellForHeader("td", 1, "Rule"),
                CreateXmlCellForHeader("td", 1, "Result")
            );
            yield return new XElement("tr",
                GetSimpleValidationRows(validationReportResults[1], validationReportResults[2]));
        }

        /// <summary>
        /// Walks the first column of the result matrix and pairs each row with the same row of the
        /// validation matrix. For each row it yields the result cell and then a text cell. Throws
        /// when the two row counts differ.
        /// </summary>
        IEnumerable<XElement> GetSimpleValidationRows(Matrix expressionMatrix, Matrix resultMatrix)
        {
            Matrix matrixExpression = expressionMatrix;
            Matrix matrixResult = resultMatrix;

            if (matrixResult.Columns[0].Rows.Count != matrixExpression.Columns[0].Rows.Count)
            {
                throw new Exception();
            }

            int iRow = -1;
            foreach (Column column in matrixResult.Columns[0].Rows)
            {
                iRow++;
                ResultEndpoint rs = column.Results[0];
                // A result without a value counts as NaN, which picks the branch below.
                double vd = rs.HasValue ? rs.Value : double.NaN;

                ResultEndpoint re = matrixExpression.Columns[0].Rows[iRow].Results[0];
                var or = re.ReportedResult;
                yield return ReportElementHelpers.CreateXmlCellForResultEndpoint("td", rs);
                // When the result has no number, the validation text is shown as is. Otherwise a
                // leading "FAIL: " is removed. For example, "FAIL: Low signal" becomes "Low
                // signal", and "PASS" is left unchanged.
                if (double.IsNaN(vd))
                {
                    yield return ReportElementHelpers.CreateXmlCellForResultEndpoint("td", new ResultEndpoint(or));
                }
                else
                {
                    // because we are dealing with FAIL: which is different to the generic FAIL - we need to extract this and reformat...
                    string txtFail = "FAIL: ";
                    string txt = or.ToString();
                    bool hasFailLabel = txt.StartsWith(txtFail);
                    string txtWithoutFailLabelStart = hasFailLabel ? txt.Substring(txtFail.Length) : txt;
                    yield return ReportElementHelpers.CreateXmlCellForResultEndpoint("td", new ResultEndpoint(txtWithoutFailLabelStart));
                }
            }
        }


        #endregion

        bool GetDisplaySpecifiedMessageOnlySpecified (PlugInSettings.Quantitative quantitativeSettings)
        {
            // True only when the validation settings mark the flag as specified and set it to
            // true.
            return quantitativeSettings.Validation.DisplaySpecifiedMessageOnlySpecified && quantitativeSettings.Validation.DisplaySpecifiedMessageOnly;
        }

        /// <summary>
        /// Adds one advice entry every time it is called; the decision whether to call it rests
        /// with the caller. The entry is a warning unless Error is explicitly chosen. It contains
        /// one HTML paragraph for each failed entry in ResultsList.
        /// </summary>
        internal void AddAdviceForFailedValidation(PlugInSettings.Quantitative quantitativeSettings, ValidationResults validationResults)
        {
            TipType tipType = TipType.Warning;
            if (quantitativeSettings.Validation.AdviceTypeSpecified)
            {
                if (quantitativeSettings.Validation.AdviceType == ValidationAdviceType.Error)
                {
                    tipType = TipType.Error;
                }
            }


            bool failLabelSpecifiedOnly = GetDisplaySpecifiedMessageOnlySpecified (quantitativeSettings);
            StringBuilder message = new StringBuilder();
            if (!failLabelSpecifiedOnly)
            {
                message.Append("<p>");
                // Exactly 1 failure gives the singular; any other count, including 0, gives the
                // plural.
                message.Append(validationResults.NumFailedValidations == 1 ? "Validation failed" : "Validations failed");
                message.Append(":</p>");
            }
            foreach (Tuple<string, string, bool> item in validationResults.ResultsList)
            {
                if (!item.Item3)
                {
                    if (!failLabelSpecifiedOnly)
                    {
                        // Shows the result text (Item2) in bold, followed by the validation text
                        // (Item1). With display-only set, the paragraph shows only Item2.
                        message.AppendFormat("<p><b>{1}</b> - {0}</p>", item.Item1, item.Item2);
                    }
                    else
                    {
                        message.AppendFormat("<p>{0}</p>", item.Item2);
                    }
                }
            }
            AddAdvice(tipType, message.ToString());
        }


        #region Normalise

        /// <summary>
        /// Applies defaults and output formatting, then checks the first group. A flagged or zero
        /// first group adds error advice, sets anyErrorAdvice and returns null. Only Absolute and
        /// SingleGroupWithCorrection are computed; Normalise reads the second group and then throws
        /// NotImplementedException. On success it returns matrixOutput, filled in place.
        /// </summary>
        protected AssayRun.Matrix ApplyNormalisation(PlugInSettings.QuantitativeNormalise quantitativeNormalise,
            Matrix matrixInput, Matrix matrixOutput, out bool anyErrorAdvice, int plateNum)
        {
            // store default values so that the code has defaults and the schema need not specify them
            SetupNormaliseDefaults(quantitativeNormalise);

            // make sure that there is no legacy junk in the output matrix on our behalf...
            if (quantitativeNormalise.NumericalFormattingNormalisedSpecified)
            {
                // Output formatting comes from the settings when specified; otherwise it is 3
                // significant figures.
                matrixOutput.NumberFormattingOptions = GetNumberFormatting(quantitativeNormalise.NumericalFormattingNormalised);
            }
            else
            {
                matrixOutput.NumberFormattingOptions = NumberFormattingOptions.SigFigs(3);
            }

            // The title also appears in the error message below, so it must be set before the
            // check.
            matrixOutput.Title = string.IsNullOrEmpty(quantitativeNormalise.ResultTitle) ? "%" : quantitativeNormalise.ResultTitle;
            matrixOutput.AutoFit = true;
            matrixOutput.IncludeReplicates = false;

            // get the basic operands...
            ResultEndpointGroup resultGroup1 = GetResultForGroup(matrixInput, quantitativeNormalise.Sample1Type, quantitativeNormalise.Sample1Group, plateNum);
            bool hasEndpoint1 = resultGroup1.HasEndpoint;
            double group1 = hasEndpoint1 ? resultGroup1.Endpoint.Value : double.NaN;
            // Any |group1| below 1e-12 counts as zero. A NaN fails both comparisons, so a missing
            // first group is reported as flagged rather than zero.
            double epsilon = 0.000000000001;
            if (double.IsNaN(group1) || Math.Abs(group1 - 0) < epsilon)
            {
                string rs;
                if (Math.Abs(group1 - 0) < epsilon)
                {
                    rs = "zero";
                }
                else
                {
                    rs = "flagged";
                }
                string message = string.Format("{0} could not be calculated because {1} is {2}.", matrixOutput.Title, GetSampleTypeName(quantitativeNormalise.Sample1Type), rs);
                AddAdvice(TipType.Error, message);
                anyErrorAdvice = true;
                return null;
            }
            // Set on both paths, as an out parameter must be.
            anyErrorAdvice = false;
            double group2 = double.NaN;
            // The correction stays 0 unless the type is SingleGroupWithCorrection and the second
            // group has an endpoint.
            double correctionValue = 0;
            if (quantitativeNormalise.Type == PlugInSettings.QuantitativeNormaliseType.SingleGroupWithCorrection || quantitativeNormalise.Type == PlugInSettings.QuantitativeNormaliseType.Normalise)
            {
                ResultEndpointGroup resultGroup2 = GetResultForGroup(matrixInput, quantitativeNormalise.Sample2Type, quantitativeNormalise.Sample2Group, plateNum);
                bool hasEndpoint2 = resultGroup2.HasEndpoint;
                group2 = hasEndpoint1 ? resultGroup2.Endpoint.Value : double.NaN;
                if (quantitativeNormalise.Type == PlugInSettings.QuantitativeNormaliseType.SingleGroupWithCorrection)
                {
                    if (hasEndpoint2)
                    {
                        correctionValue = group2;
                    }
                }
            }

            // step through the raw data matrix making calculations...
            if (quantitativeNormalise.Type == PlugInSettings.QuantitativeNormaliseType.Absolute || quantitativeNormalise.Type == PlugInSettings.QuantitativeNormaliseType.SingleGroupWithCorrection)
            {
                Matrix inputMatrix = matrixInput;
                Matrix outputMatrix = matrixOutput;

                // Each value less the correction, over the first group less the correction (as a
                // percentage where asked for).
                ResultEndpoint processResultPosition(SampleType sampleType, int groupNum, ResultEndpoint input) =>
                    PerformOperationOnReplicate(input, x => CalculateNormalisation(quantitativeNormalise.Percentage, x - correctionValue, group1 - correctionValue), matrixOutput.NumberFormattingOptions);

                // Each replicate becomes (value − correction) / (group1 − correction), scaled by
                // 100 when Percentage is set. For example, 1.25 with group1 2.0 and correction 0.5
                // gives 0.75 / 1.5 = 0.5, which becomes 50.
                PopulateMatrixAsSimpleTransformWithReplicates(
                    inputMatrix,
                    outputMatrix,
                    new ProcessPositionWithInput(processResultPosition), plateNum);
            }
            else
            {
                // Normalise and any other type are not calculated here.
                throw new NotImplementedException();
            }


            return matrixOutput;

        }

        /// <summary>
        /// Writes defaults into the settings object itself: group 1 for both samples, and
        /// Percentage true. Later reads of the same object therefore see these values.
        /// </summary>
        private static void SetupNormaliseDefaults(PlugInSettings.QuantitativeNormalise quantitativeNormalise)
        {
            if (!quantitativeNormalise.Sample1GroupSpecified)
            {
                quantitativeNormalise.Sample1Group = 1;
            }
            if (!quantitativeNormalise.Sample2GroupSpecified)
            {
                quantitativeNormalise.Sample2Group = 1;
            }
            if (!quantitativeNormalise.PercentageSpecified)
            {
                quantitativeNormalise.Percentage = true;
            }
        }

        /// <summary>
        /// Gives N/A when either input is NaN or the denominator is exactly 0, as it is when the
        /// correction equals group1. For example, x = 3 and denominator = 4 give 0.75, or 75 as a
        /// percentage.
        /// </summary>
        private Tuple<double, string> CalculateNormalisation(bool isPercentage, double x, double denominator)
        {
            if (double.IsNaN(denominator) || double.IsNaN(x) || denominator == 0)
            {
                return CreateTupleForInvalidResult(ResultEndpoint.NATEXT);
            }
            double p = x / denominator;
            if (isPercentage)
            {
                p *= 100;
            }
            return CreateTupleForValidResult(p);
        }

        #endregion

        #region LDL

        /// <summary>
        /// Returns false when the group is absent or the LDL cannot be computed. ldlText is
        /// assigned only on success, so on failure the caller's existing text is kept. The number
        /// uses the input matrix's formatting.
        /// </summary>
        public bool CalculateLdl(Matrix matrixInput,
            int sampleType, int sampleGroup,
            double sdTimes, string concUnits, ref string ldlText, int plateNum)
        {
            ResultEndpointGroup resultForLdlGroup = GetResultForGroupOrNull(matrixInput, sampleType, sampleGroup, plateNum);
            if (resultForLdlGroup == null) return false;

            double ldl;
            if (!CalculateLdl(resultForLdlGroup, sdTimes, out ldl))
            {
                return false;
            }
            FormatLdlText(concUnits, matrixInput.NumberFormattingOptions, out ldlText, ldl);
            return true;
        }

        /// <summary>
        /// Same as CalculateLdl, but the LDL is mapped through the fit, and the text uses the given
        /// formatting rather than the matrix's.
        /// </summary>
        public bool CalculateLdlInterpolated(
            Matrix matrixInput, MantaFit mantaFit,
            int sampleType, int sampleGroup,
            double sdTimes, string concUnits, NumberFormattingOptions numberFormattingOptions, ref string ldlText, int plateNum)
        {
            ResultEndpointGroup resultForLdlGroup = GetResultForGroupOrNull(matrixInput, sampleType, sampleGroup, plateNum);
            if (resultForLdlGroup == null) return false;
            double ldl;
            if (!CalculateLdlInterpolated(
                resultForLdlGroup,
                mantaFit,
                sdTimes,
                out ldl))
            {
                return false;
            }
            FormatLdlText(concUnits, numberFormattingOptions, out ldlText, ldl);
            return true;
        }

        private static void FormatLdlText(string concUnits, NumberFormattingOptions numberFormattingOptions, out string ldlText, double ldl)
        {
            // Formats the number first, then builds the text with the string overload.
            string formatted = NumberFormattingHelpers.Format(ldl, numberFormattingOptions);
            ldlText = FormatLdlText(concUnits, formatted);
        }

        protected static void FormatLdlText(Matrix matrixInput, string units, out string ldlText, double ldl)
        {
            string formatted = NumberFormattingHelpers.Format(ldl, matrixInput.NumberFormattingOptions);
            ldlText = FormatLdlText(units, formatted);
        }

        /// <summary>
        /// Units wrapped in parentheses go after "LDL", giving "LDL (ng/mL) = 1.23". Other units
        /// follow the number, giving "LDL = 1.23 ng/mL". units must not be null, since StartsWith
        /// is called on it.
        /// </summary>
        protected static string FormatLdlText(string units, string formatted)
        {
            string ldlText;
            if (units.StartsWith("(") && units.EndsWith(")"))
            {
                ldlText = string.Format("LDL {1} = {0}", formatted, units);
            }
            else
            {
                ldlText = string.Format("LDL = {0} {1}", formatted, units);
            }
            return ldlText;
        }


        /// <summary>
        /// Computes the LDL in signal space, then converts it with mantaFit.CalculateX. When the
        /// conversion is not valid the method returns false, and ldl keeps the unconverted signal
        /// value.
        /// </summary>
        public static bool CalculateLdlInterpolated(
            ResultEndpointGroup resultForLdlGroup,
            MantaFit mantaFit,
            double sdTimes,
            out double ldl)
        {
            if (!CalculateLdl(
                resultForLdlGroup,
                sdTimes,
                out ldl))
            {
                return false;
            }
            MantaFit.MantaPolationResult result = mantaFit.CalculateX(ldl);
            if (!result.valid)
            {
                return false;
            }
            ldl = result.x;
            return true;
        }

        /// <summary>
        /// Requires replicates, a valued endpoint and at least two valued replicates. The mean is
        /// the group's endpoint value and is not recomputed. For example, an endpoint of 0.10,
        /// sdTimes 3 and an SD of 0.02 give an ldl of 0.16.
        /// </summary>
        public static bool CalculateLdl(
            ResultEndpointGroup resultForLdlGroup,
            double sdTimes,
            out double ldl)
        {
            // ldl is NaN on every early false return.
            ldl = double.NaN;
            if (!resultForLdlGroup.HasReplicates)
            {
                return false;
            }
            if (!resultForLdlGroup.Endpoint.HasValue)
            {
                return false;
            }

            double average = resultForLdlGroup.Endpoint.Value;

            List<double> replicates = resultForLdlGroup
                .Replicates
                .Where(x => x.HasValue)
                .Select(x => x.Value)
                .ToList();
            // With fewer than two values there is no spread to measure, so no LDL is given.
            if (replicates.Count < 2)
            {
                return false;
            }

            double sd = replicates.SampleStandardDeviation();
            ldl = average + sdTimes * sd;
            return true;
        }

        #endregion

        #region Warnings

        /// <summary>
        /// Sets up the warnings output matrix and fills it from raw matrix 0. Warnings must be
        /// configured, and every warning must name the same data, "1" or "Raw"; otherwise the
        /// method throws.
        /// </summary>
        protected void ApplyWarningResult(
            PlugInSettings.Quantitative quantitativeSettings, ReportResults results,
            Matrix warningOutputMatrix, int plateNum)
        {
            warningOutputMatrix.Title = "Warnings";
            warningOutputMatrix.AutoFit = true;
            warningOutputMatrix.IncludeReplicates = false;
            warningOutputMatrix.ExcludeIfEmpty = true;
            QuantitativeGroupTableWarnings warnings = quantitativeSettings.GroupTable.Warnings;

            if (warnings == null)
            {
                // A missing warnings section is thrown explicitly rather than failing later in the
                // LINQ calls.
                throw new NullReferenceException();
            }
            IEnumerable<string> warningData = warnings.Warning.Select(warning => warning.Data);
            string[] distinctWarningData = warningData.Distinct().ToArray();
            // An empty warning list also gives a count of 0 and throws here.
            if (distinctWarningData.Count() != 1)
            {
                throw new NotImplementedException("Currently only warnings which apply to the same matrix are supported.");
            }
            string data = distinctWarningData.First();
            if (data != "1" && data != "Raw")
            {
                throw new NotImplementedException("Currently only raw data matrix is supported.");
            }

            // Both "1" and "Raw" map to index 0.
            int matrixIndex = 0;
            PopulateWarningResult(quantitativeSettings, results[matrixIndex], warningOutputMatrix, plateNum);
        }

        private void PopulateWarningResult(
            PlugInSettings.Quantitative quantitativeSettings,
            Matrix inputMatrix, Matrix outputMatrix, int plateNum)
        {
            // Sample type ids to check are read from a CSV setting.
            int[] typesToEvaluate = quantitativeSettings.GroupTable.Warnings.SampleTypes.SplitCsvAsInt();
            int[] multiDilutionTypes = MultiDilutionTypes;
            // When any multi-dilution types exist, every configured id is multiplied by 1000
            // before matching, so 3 becomes 3000.
            if (multiDilutionTypes.Any())
            {
                // probably not needed cover for a rogue warning which asks for a multidil type group table
                typesToEvaluate = typesToEvaluate.Select(a=>a*1000).Distinct().ToArray();
            }

            // A group of the types evaluated takes the label of each warning its value meets; other
            // groups get no text.
            ResultEndpointGroup processWarningsResultPerGroup(SampleType sampleType, int groupNum, ResultEndpointGroup input)
            {
                // Groups of other types, or without an endpoint, get empty text.
                if (!typesToEvaluate.Contains(sampleType.Id) || !input.HasEndpoint)
                    return new ResultEndpointGroup("");
                // Collects the label of each warning whose comparison holds against the group's
                // endpoint value, in configured order. For example, a value of 5 with a "> 4"
                // warning labelled High gives "High".
                var labels = quantitativeSettings.GroupTable.Warnings.Warning
                    .Where(warning => EvaluateBoolean(input.Endpoint.Value, EnumHelpers.GetXmlEnumAttributeName(typeof(ComparisonOp), warning.Op), warning.Value))
                    .Select(warning => warning.Label);
                return new ResultEndpointGroup(string.Join(", ", labels));
            }

            // Called once per group, without replicates, writing one text result per group.
            PopulateMatrixAsSimpleTransformWithoutReplicates(
                inputMatrix,
                outputMatrix,
                new ProcessGroupWithInput(processWarningsResultPerGroup), plateNum);
        }
        #endregion
    }
}
