/*
 * Builds report content for one transform: curve data tables with one row per calibrator and one
 * column per included key, fit-equation strings filled from format templates, and evaluation
 * tables whose expressions are evaluated per container. GenerateCurveDataTable first sets which
 * columns are included from the content settings. It then builds the headers, recomputes the
 * raw-value columns from the plate containers when they are requested, and walks calibrators and
 * columns to fill replicate cells. Equation output comes from GetEquation, which selects a
 * template from Equations, EquationsInversed or ComplexEquationsWithValue and fills it with
 * parameter names or fitted values. Evaluation tables either copy precomputed rows or evaluate
 * each configured expression, logging each outcome and recording named results as transform output
 * variables.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ReportContents;

namespace NormeRex.MatrixTransform.Analysis.Generators
{
    public partial class TableGenerator : System.IDisposable
    {
        /// <summary>
        /// Returns null when the content item is missing or not included; otherwise returns a table
        /// whose header list and each row's cell list follow the same included-column order.
        /// </summary>
        private SampleTableData GenerateCurveDataTable(string transformContentId,
            MatrixTransformAnalysisReportTransformContentContent contentItem,
            CurveDataTable curveDataTable, Containers<double> containers, int tableId = -1)
        {
            // TransformNumber is 1-based, so transform 1 reads index 0 of the configured transform
            // list.
            var transform = _config.Transforms.Transform[curveDataTable.TransformNumber - 1];

            if (contentItem == null || !contentItem.Include)
                return null;

            // This must run before the headers and rows are built, because both read
            // GetIncludedColumnNames and would disagree if inclusion changed between them.
            AddRemoveColumnsToInclude(contentItem, curveDataTable);

            // First() throws when the transform lists no input or output matrix; only the first of
            // each is used for names and formatting.
            var inputMatrix = transform.Matrices.Input.First();
            var outputMatrix = transform.Matrices.Output.First();
            // The raw matrix may be absent; it is only needed, and only checked, when a raw column
            // is included.
            var rawMatrix =
                _config.Raw.FirstOrDefault(x => x.Type == MatrixTransformAnalysisMatrixType.Raw);
            var inputMatrixNumForm = _matricesInfo[inputMatrix.Id].MatrixSetting.NumericalFormatting;
            var outputMatrixNumForm = _matricesInfo[outputMatrix.Id].MatrixSetting.NumericalFormatting;
            // Stays null unless raw columns are included, and GetNumberFormatting receives it as
            // null in that case.
            NumericalFormatting rawMatrixNumForm = null;

            var tableData = CreateDefaultTableDataForCurveDataTable(transformContentId, curveDataTable);
            PrepareCurveDataColumns(curveDataTable, tableData, inputMatrix, outputMatrix);

            if (curveDataTable.IsRawColumnsIncluded())
            {
                // With raw columns requested but no Raw matrix configured, generation stops with
                // an exception that names this content element and this table.
                if (rawMatrix == null)
                    throw new InvalidReportContentConfigurationException(
                              $"{curveDataTable.ID} is configured to include Raw data column(s), but there's no compatible Raw matrix to display. " +
                              "Please exclude the columns and recalculate.")
                    { ReportElementId = transformContentId, ReportElementName = curveDataTable.ID };

                rawMatrixNumForm = _matricesInfo[rawMatrix.Id].MatrixSetting.NumericalFormatting;
                // Refills the raw columns on the table before the row loop reads them back through
                // GetCell.
                GenerateRawData(curveDataTable, containers, rawMatrix);
            }


            // Builds one row per calibrator; ColorRule and the cell lists are indexed by the same
            // calNum, so they must line up with the Calibrator list.
            for (var calNum = 0; calNum < curveDataTable.Calibrator.Count; calNum++)  // calibrator list
            {
                var includedColumns = curveDataTable.GetIncludedColumnNames();

                // Cells gets one empty Cell per included column, so index i in the column loop
                // below addresses the matching header.
                var row = new SampleTableData.Row
                    {
                        Color = curveDataTable.Calibrator[calNum].Colour,
                        SampleName = curveDataTable.Calibrator[calNum].Name,
                        Positions =
                            curveDataTable.GetPositionNames(calNum),
                        Cells = includedColumns.Select(_ => new Cell()).ToList()
                    };

                // Rule values other than Success and Fail leave BackgroundColor unset.
                switch (curveDataTable.ColorRule[calNum])
                {
                    case CurveDataTable.ColorRuleTypes.Success:
                        row.BackgroundColor = SuccessColor;
                        break;
                    case CurveDataTable.ColorRuleTypes.Fail:
                        row.BackgroundColor = FailColor;
                        break;
                }

                var i = 0;
                foreach (var columnKey in includedColumns)
                {
                    var format = curveDataTable.GetNumberFormatting(columnKey, inputMatrixNumForm, outputMatrixNumForm,
                        rawMatrixNumForm);

                    // A column can hold several replicate values for one calibrator; each becomes
                    // its own Rep in the same cell.
                    var cells = curveDataTable.GetCell(calNum, columnKey);
                    var isFlaggedByKeySubset = curveDataTable.GetIsCellFlaggedNumber(columnKey, calNum);
                    for (var j = 0; j < cells.Count; j++)
                    {
                        // The subset flag list may be shorter than the replicate list, and missing
                        // entries count as not flagged; with three replicates and two flags, the
                        // third replicate is unflagged.
                        var isSubsetFlagged = isFlaggedByKeySubset.Count > j && isFlaggedByKeySubset[j];

                        var valueCell = cells[j];
                        bool isFlagged;
                        var value = GetValueOrFlaggedTextOrNa(valueCell, columnKey, format, out isFlagged);
                        var isDoubleNaN = double.IsNaN(valueCell);
                        // A replicate is flagged when it is NaN in a column that shows the flagged
                        // text, or when its subset flag is set; a NaN in the Calculated column
                        // shows "(NA)" and stays unflagged unless the subset flag marks it.
                        row.Cells[i].Reps.Add(new Cell.Rep(value, isFlagged && isDoubleNaN || isSubsetFlagged));
                    }
                    i++;
                }
                tableData.Rows.Add(row);
            }

            // The default of -1 means no suffix; for example, Id "T1CD" with tableId 2 becomes
            // "T1CDTable2".
            if (tableId != -1)
                tableData.Id += string.Format("Table{0}", tableId);

            return tableData;
        }

        /// <summary>
        /// Headers are produced in GetIncludedColumnNames order, which the row loop also uses for
        /// cell positions.
        /// </summary>
        private void PrepareCurveDataColumns(CurveDataTable curveDataTable, SampleTableData tableData,
            MatrixTransformAnalysisTransformsTransformMatricesMatrix inputMatrix,
            MatrixTransformAnalysisTransformsTransformMatricesMatrix1 outputMatrix)
        {
            var outputMatrixName = outputMatrix.Name;
            // A table that mixes input matrices shows its own combined input name in place of the
            // first input matrix's name.
            var matrixInfoName = curveDataTable.HasDifferentInputMatricesNames ? 
                curveDataTable.TableInputMatrixName : _matricesInfo[inputMatrix.Id].Name;

            tableData.ColumnHeaders = curveDataTable.GetIncludedColumnNames()
                .Select(column => new SampleTableData.Header
                {
                    HeaderName = GetColumnHeader(curveDataTable, column, outputMatrixName, matrixInfoName)
                }).ToList();
        }

        /// <summary>
        /// Rebuilds the raw, raw average, raw %CV, raw SEM and raw SD columns from the plate
        /// containers, appending one entry per position group.
        /// </summary>
        private void GenerateRawData(CurveDataTable curveDataTable, Containers<double> containers,
            MatrixTransformAnalysisMatrix rawMatrix)
        {
            // Index is the matrix slot inside each plate container.
            var rawMatrixNum = _matricesInfo[rawMatrix.Id].Index;

            // Clearing first means repeated generation replaces the raw columns; without it, new
            // entries would be appended after old ones and shift the calibrator indexes.
            curveDataTable.ClearColumn(CurveDataTable.KeyIncludeRaw);
            curveDataTable.ClearColumn(CurveDataTable.KeyIncludeRawAverage);
            curveDataTable.ClearColumn(CurveDataTable.KeyIncludeRawPCV);
            curveDataTable.ClearColumn(CurveDataTable.KeyIncludeRawStandardErrorRaw);
            curveDataTable.ClearColumn(CurveDataTable.KeyIncludeRawSD);

            // Each position group yields one entry per raw column, so the columns fill in
            // Positions order, and the row loop reads them back by calibrator index.
            foreach (var positions in curveDataTable.Positions)
            {
                //for each cal (point) data
                var cells = new List<double>();
                var flaggedNumbers = new List<bool>();

                foreach (var plateId in curveDataTable.PlateIds)
                {
                    // we should get data by plate id because is could be different for input and output matrices
                    var matrix = (Matrix1D<double>)containers[plateId - 1][rawMatrixNum];
                    // Only positions on the current plate are read, so the replicates are grouped
                    // plate by plate in PlateIds order.
                    var rawValuePositions = positions.Where(x => x.PlateId == plateId).Select(position => position.PositionNum).ToList();
                    var values = rawValuePositions.Select(p => matrix[p]);
                    
                    // A position with no points, or with a first point that has no value,
                    // contributes NaN so that the replicate count is kept.
                    cells.AddRange(
                        values.Select(
                            v => 
                                v.HasPoints && v[0].HasValue 
                                ? v[0].Value : double.NaN).ToList());

                    // The flag list runs parallel to the cell list: a position is flagged if the
                    // value itself or its first point is flagged.
                    flaggedNumbers.AddRange(
                        values.Select(
                            v => 
                                v.IsFlagged || (v.HasPoints && v[0].IsFlagged)).ToList());
                }

                curveDataTable.AddFlaggedNumberCell(CurveDataTable.KeyIncludeRaw, flaggedNumbers);
                // NaN replicates are dropped before any statistic is computed.
                var rawDataNumbers = cells.Where(x => !double.IsNaN(x)).ToList();
                bool hasRawDataNumbers = rawDataNumbers.Any();
                // Average and SEM need one number, while %CV and SD need two. For [1.2, NaN, 1.4],
                // every statistic is computed over [1.2, 1.4], and the average is 1.3. For [NaN,
                // 2.0], the average is 2.0 and SEM is computed, but %CV and SD are NaN.
                bool moreThanOneCalAsNumber = rawDataNumbers.Count > 1;

                curveDataTable.AddCellToColumn(CurveDataTable.KeyIncludeRaw, cells);
                curveDataTable.AddCellToColumn(CurveDataTable.KeyIncludeRawAverage,
                    hasRawDataNumbers ? rawDataNumbers.Average() : double.NaN);
                curveDataTable.AddCellToColumn(CurveDataTable.KeyIncludeRawPCV, moreThanOneCalAsNumber
                    ? StatisticHelpers.SamplePercentageCV(rawDataNumbers) : double.NaN);
                curveDataTable.AddCellToColumn(CurveDataTable.KeyIncludeRawStandardErrorRaw, hasRawDataNumbers
                    ? StatisticHelpers.SampleStandardError(rawDataNumbers) : double.NaN);
                curveDataTable.AddCellToColumn(CurveDataTable.KeyIncludeRawSD, moreThanOneCalAsNumber
                    ? StatisticHelpers.SampleStandardDeviation(rawDataNumbers) : double.NaN);
            }
        }

        /// <summary>
        /// An empty PositionsColumnName is used when positions are not included.
        /// </summary>
        private static SampleTableData CreateDefaultTableDataForCurveDataTable(string transformContentId, CurveDataTable curveDataTable)
        {
            return new SampleTableData
            {
                Id = transformContentId + curveDataTable.ID,
                SampleColumnName = "Calibrator",
                PositionsColumnName = curveDataTable.IncludePositions ? "Positions" : string.Empty,
                RepOrientation = "Vertical",
                Rows = new List<SampleTableData.Row>(),
                Notes = curveDataTable.GetNotes().ToArray(),
            };
        }

        /// <summary>
        /// A number is formatted with the column's formatting. A NaN in the Calculated, Calculated
        /// %CV or % Accuracy columns reads "(NA)" without a flag, and a NaN in any other column
        /// reads as FlaggedValue and sets isFlagged.
        /// </summary>
        private string GetValueOrFlaggedTextOrNa(double value, string columnKey, NumericalFormatting format, out bool isFlagged)
        {
            isFlagged = false;

            if (!double.IsNaN(value))
                return Format(format, value, null);

            if (columnKey == CurveDataTable.KeyIncludeCalculated
                || columnKey == CurveDataTable.KeyIncludeCalculatedPCV
                || columnKey == CurveDataTable.KeyIncludePercentAccuracy)
                return "(NA)";

            isFlagged = true;
            return FlaggedValue;
        }

        /// <summary>
        /// Applies per-column settings in two passes: first, settings whose value parses as false
        /// turn off existing columns; then the raw columns and calculated SEM are forced to opt-in.
        /// </summary>
        private static void AddRemoveColumnsToInclude(MatrixTransformAnalysisReportTransformContentContent contentSettings,
            CurveDataTable curveDataTable)
        {
            // for backward 
            if (contentSettings.Setting != null)
            {
                // Values that are true or do not parse as a boolean leave the column as it is;
                // only an explicit false excludes it.
                foreach (var setting in contentSettings.Setting)
                {
                    bool include;
                    if (bool.TryParse(setting.Value, out include) && include == false)
                            // by default information about column in curve data table should be included
                    {
                        if (curveDataTable.ColumnExists(setting.Property))
                        {
                            curveDataTable.ChangeColumnInclude(setting.Property, false);
                            // Turning off the transform input column also turns off its average
                            // column.
                            if (setting.Property == CurveDataTable.KeyIncludeTransformInput
                                && curveDataTable.IsColumnIncluded(CurveDataTable.KeyIncludeTransformInputAverage))
                            {
                                curveDataTable.ChangeColumnInclude(CurveDataTable.KeyIncludeTransformInputAverage, false);
                            }
                        }
                    }
                }
            }

            // These columns run after the loop and stay off unless a setting explicitly says true,
            // whatever the first pass did.
            CheckColumnIsIncluded(curveDataTable, contentSettings, CurveDataTable.KeyIncludeRaw);
            CheckColumnIsIncluded(curveDataTable, contentSettings, CurveDataTable.KeyIncludeRawAverage);
            CheckColumnIsIncluded(curveDataTable, contentSettings, CurveDataTable.KeyIncludeRawPCV);
            CheckColumnIsIncluded(curveDataTable, contentSettings, CurveDataTable.KeyIncludeRawSD);
            CheckColumnIsIncluded(curveDataTable, contentSettings, CurveDataTable.KeyIncludeRawStandardErrorRaw);
            CheckColumnIsIncluded(curveDataTable, contentSettings, CurveDataTable.KeyIncludeCalculatedStandardError);
        }

        /// <summary>
        /// Opt-in check: the column is excluded unless its setting exists and parses as true. A
        /// null Setting array, a missing entry or a value such as "yes" all exclude it, and only
        /// the first entry with a matching Property is read.
        /// </summary>
        private static void CheckColumnIsIncluded(CurveDataTable curveDataTable,
                                                  MatrixTransformAnalysisReportTransformContentContent transformContentSettings,
                                                  string columnId)
        {
            bool include = false;

            var setting =
                transformContentSettings.Setting?.FirstOrDefault(x => x.Property == columnId);

            if (setting != null)
                bool.TryParse(setting.Value, out include);

            if (!include)
                curveDataTable.ChangeColumnInclude(columnId, false);
        }

        private static string GetColumnHeader(CurveDataTable curveDataTable, string columnId, string outputMatrixName, string matrixInfoName)
        {
            // Standard-curve fits label amounts "Conc.", and other fits label them "Dose".
            string conc = curveDataTable.IsStandardCurveFit ? "Conc." : "Dose";
            switch (columnId)
            {
                case CurveDataTable.KeyIncludeRaw:
                    return "Raw";
                case CurveDataTable.KeyIncludeRawAverage:
                    return "Raw (Average)";
                case CurveDataTable.KeyIncludeRawPCV:
                    return "%CV (Raw)";
                case CurveDataTable.KeyIncludeTransformInput:
                    return matrixInfoName;
                case CurveDataTable.KeyIncludeTransformInputAverage:
                    return string.Format("{0}\n(Average)", matrixInfoName);
                case CurveDataTable.KeyIncludeCalculated:
                    // An output matrix named "Concentration" is shown with the Conc./Dose label.
                    // For example, a standard curve with units "ng/mL" gives "Conc.
                    // ng/mL\n(Calc.)".
                    return string.Format("{0} {1}\n(Calc.)", (outputMatrixName == "Concentration" ? conc : outputMatrixName), curveDataTable.Units);
                case CurveDataTable.KeyIncludeCalculatedPCV:
                    return string.Format("%CV\n({0} Calc.)", conc);
                case CurveDataTable.KeyIncludeRawStandardErrorRaw:
                    return "SEM (Raw)";
                case CurveDataTable.KeyIncludeCalculatedStandardError:
                    return "SEM (Conc. Calculated)";
                case CurveDataTable.KeyIncludePercentAccuracy:
                    return "% Accuracy";
                case CurveDataTable.KeyCurveKeysColumn:
                    return string.Format("{0} {1}\n(Defined)", conc, curveDataTable.Units);
                case CurveDataTable.KeyIncludeRawSD:
                    return "SD (Raw)";
                default:
                    // Unknown keys use the key itself as the header text.
                    return columnId;
            }
        }

        /// <summary>
        /// Returns null when no equation text can be produced, so the caller can skip the element.
        /// </summary>
        private EquationData GenerateEquation(string transformContentId, EquationContent equation)
        {
            if (string.IsNullOrEmpty(GetEquation(equation)))
                return null;

            return new EquationData
            {
                Id = transformContentId + equation.ID,
                MathMLString = GetEquation(equation),
                Float = equation.Float
            };
        }

        /// <summary>
        /// Returns an empty string when a fit or inverse-fit equation names a key missing from its
        /// dictionary; other equation types go straight to GetFitEquation.
        /// </summary>
        private string GetEquation(EquationContent equation)
        {
            if ((equation.EquationType == EquationType.FitEquation || equation.EquationType == EquationType.FitEquationWithValues) &&
                !Equations.ContainsKey(equation.Equation))
                return string.Empty;

            if ((equation.EquationType == EquationType.FitEquationInverse || equation.EquationType == EquationType.FitEquationInverseWithValues) &&
                !EquationsInversed.ContainsKey(equation.Equation))
                return string.Empty;

            return GetFitEquation(equation);
        }

        /// <summary>
        /// Chooses the template and fills it with String.Format. A null argument list, caused by a
        /// missing fit parameter, yields an empty string and therefore no equation element.
        /// </summary>
        private string GetFitEquation(EquationContent equation)
        {
            // Item1 of the chosen dictionary entry is the format template.
            string format = IsComplexEquationWithValue(equation)
                ? ComplexEquationsWithValue[equation.Equation].Item1
                : GetEquationFormat(equation);

            string[] args = GetFormatParams(equation);
            return args != null ? String.Format(format, args) : string.Empty;
        }

        /// <summary>
        /// Item2 is a comma-separated list of parameter names, and empty entries are removed, so
        /// "A,,B" gives two names.
        /// </summary>
        private string[] GetFormatParams(EquationContent equation)
        {
            var format = IsComplexEquationWithValue(equation) ? ComplexEquationsWithValue[equation.Equation].Item2
                            .Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                            : GetEquationFormatParams(equation)
                                .Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            // Plain fit and inverse-fit equations use the parameter names themselves as the format
            // arguments.
            if (equation.EquationType == EquationType.FitEquation || equation.EquationType == EquationType.FitEquationInverse)
                return format;

            var result = new List<string>();
            foreach (var param in format)
            {
                // The WithValues types replace each name with its fitted value, formatted in the
                // current culture; one unknown name makes the whole list null.
                var fitParameter = equation.CurveFit.FitParameters.ByParameter(param);
                if (fitParameter == null)
                    return null;
                result.Add(Format(fitParameter.Value, CultureInfo.CurrentCulture));
            }

            return result.ToArray();
        }

        /// <summary>
        /// FitEquation and FitEquationWithValues read Equations, and every other type reads
        /// EquationsInversed.
        /// </summary>
        private string GetEquationFormat(EquationContent equation)
        {
            if (equation.EquationType == EquationType.FitEquation || equation.EquationType == EquationType.FitEquationWithValues)
                return Equations[equation.Equation].Item1;

            return EquationsInversed[equation.Equation].Item1;
        }

        private string GetEquationFormatParams(EquationContent equation)
        {
            if (equation.EquationType == EquationType.FitEquation || equation.EquationType == EquationType.FitEquationWithValues)
                return Equations[equation.Equation].Item2;

            return EquationsInversed[equation.Equation].Item2;
        }

        /// <summary>
        /// Only FitEquationWithValues uses the complex template table; the inverse-with-values type
        /// keeps its regular template.
        /// </summary>
        private bool IsComplexEquationWithValue(EquationContent equation)
        {
            return ComplexEquationsWithValue.ContainsKey(equation.Equation) &&
                   equation.EquationType == EquationType.FitEquationWithValues;
        }

        /// <summary>
        /// Copies a table whose rows are already evaluated into report form, and also writes the
        /// combined Id back onto the source table's data.
        /// </summary>
        private ITableData GenerateEvaluationContentTable(string transformContentId, EvaluationTable evaluationTable)
        {
            evaluationTable.TableData.Id = transformContentId + evaluationTable.ID;
            var evaluationTableData = new EvaluationTableData
            {
                Id = evaluationTable.TableData.Id,
                IncludeDescription = evaluationTable.TableData.IncludeDescription,
                IncludeExpression = evaluationTable.TableData.IncludeExpression,
                IncludeHeader = evaluationTable.TableData.IncludeHeader,
                Float = evaluationTable.TableData.Float,
                Title = evaluationTable.TableData.Title,
                DescriptionColumnIsBold = evaluationTable.TableData.DescriptionColumnIsBold,
                Rows = evaluationTable.TableData.Rows.Select(x => new EvaluationTableData.Row()
                    {
                        Description = x.Description,
                        Expression = x.Expression,
                        Result = x.Result,
                        IsError = x.IsError
                    }).ToList()
            };

            // Alignment is copied only when set, so the report data keeps its own default
            // otherwise.
            if (evaluationTable.ElementAlignment.HasValue)
                evaluationTableData.ElementAlignment = evaluationTable.ElementAlignment.Value;

            return evaluationTableData;
        }

        /// <summary>
        /// Evaluates every expression of the configured table matching the item's Id for one
        /// container; returns null when no configured table matches.
        /// </summary>
        private ITableData GenerateEvaluationTable(Containers<double> pmc, int zContainerNum, EvaluationsTableReport item)
        {
            var evaluationTableFromSettings = _config.EvaluationTables?.FirstOrDefault(x => x.Id == item.Id);
            if (evaluationTableFromSettings == null)
                return null;

            // evalTableIndex ends as the 1-based position of the matched table in the
            // configuration, found by reference; the third table gives 3.
            var evalTableIndex = 0;
            foreach (var evalTable in _config.EvaluationTables)
            {
                evalTableIndex++;
                if (evaluationTableFromSettings == evalTable)
                    break;
            }

            _logger.WriteCalculationLog("Starting evaluations.", AnalysisLoggerLevel.Summary);
            // Each Include flag defaults to true when its Specified flag is unset.
            var evaluationTableData = new EvaluationTableData
            {
                Id = AddPlateNumToId(item.Id, pmc, zContainerNum), // needed for multiple container
                SheetName = ReportElementMacrosHelper.ApplyMacros(item.SheetName, zContainerNum),
                IncludeHeader = !item.IncludeHeaderSpecified || item.IncludeHeader,
                IncludeDescription = !item.IncludeDescriptionSpecified || item.IncludeDescription,
                IncludeExpression = !item.IncludeExpressionSpecified || item.IncludeExpression,
                Title = ReportElementMacrosHelper.ApplyMacros(item.Title, zContainerNum),
                MatrixConditionalFormatting = new MatrixConditionalFormatting
                {
                    ConditionalFormattingSpecified = evaluationTableFromSettings.ConditionalFormattingSpecified,
                    ConditionalFormatting =
                        evaluationTableFromSettings.ConditionalFormatting == EvaluationTableConditionalFormatting.FullGradient
                            ? NormeRex.Data.Xml.ReportGroupTableHeaderColConditionalFormatting.FullGradient
                            : NormeRex.Data.Xml.ReportGroupTableHeaderColConditionalFormatting.Default,
                    ConditionalFormattingDataBarBorder =
                        evaluationTableFromSettings.ConditionalFormattingDataBarBorder ==
                         EvaluationTableConditionalFormattingDataBarBorder.No
                            ? NormeRex.Data.Xml.ReportGroupTableHeaderColConditionalFormattingDataBarBorder.No
                            : NormeRex.Data.Xml.ReportGroupTableHeaderColConditionalFormattingDataBarBorder.Yes,
                    ConditionalFormattingDataBarBorderColour = evaluationTableFromSettings.ConditionalFormattingDataBarBorderColour,
                    ConditionalFormattingDataBarBorderSpecified = evaluationTableFromSettings.ConditionalFormattingDataBarBorderSpecified,
                    ConditionalFormattingDataBarFill =
                        evaluationTableFromSettings.ConditionalFormattingDataBarFill ==
                         EvaluationTableConditionalFormattingDataBarFill.Yes
                            ? NormeRex.Data.Xml.ReportGroupTableHeaderColConditionalFormattingDataBarFill.Yes
                            : NormeRex.Data.Xml.ReportGroupTableHeaderColConditionalFormattingDataBarFill.No,
                    ConditionalFormattingDataBarFillColour = evaluationTableFromSettings.ConditionalFormattingDataBarFillColour,
                    ConditionalFormattingDataBarFillSpecified = evaluationTableFromSettings.ConditionalFormattingDataBarFillSpecified,
                    ConditionalFormattingDataBarMax = evaluationTableFromSettings.ConditionalFormattingDataBarMax,
                    ConditionalFormattingDataBarMin = evaluationTableFromSettings.ConditionalFormattingDataBarMin
                }
            };

            // calculate all evaluations
            foreach (var ev in evaluationTableFromSettings.Evaluation)
            {
                // A null row, returned for a matrix that is not an endpoint matrix, is skipped
                // instead of added.
                var row = PerformEvaluation(evaluationTableFromSettings.Id, ev, zContainerNum, evalTableIndex, evaluationTableFromSettings.ReportLabels);
                if (row != null)
                    evaluationTableData.Rows.Add(row);
            }

            _logger.WriteCalculationLog("Evaluations finished", AnalysisLoggerLevel.Summary);
            // Evaluations run, and output variables are recorded, even when the item is not
            // included; only the table itself is dropped.
            return !item.Include ? null : evaluationTableData;
        }

        private EvaluationTableData.Row PerformEvaluation(string tableId, 
            EvaluationTableEvaluation evaluation, int zContainerNum, int evalTableIndex, ReportLabelRule[] evaluationTableReportLabels)
        {
            // "(NA)" marks an evaluation that is not tied to a matrix; any other id must name a
            // known endpoint matrix, or the evaluation is logged and produces no row.
            if (evaluation.MatrixId != "(NA)")
            {
                if (!_matricesInfo.ContainsKey(evaluation.MatrixId) ||
                    _matricesInfo[evaluation.MatrixId].Type != assayMatrixType.EndPoint)
                {
                    _logger.WriteCalculationAndErrorLog(
                        $"Evaluation {evaluation.Description} could be performed only for endpoint matrix.",
                        AnalysisLoggerLevel.Summary);
                    return null;
                }
            }

            // A blank expression still produces a row, marked as an error and carrying this
            // message, with 0 as its result and no labels.
            if (string.IsNullOrWhiteSpace(evaluation.Expression))
                return GetEvaluationTableRow(tableId, evaluation, "Evaluation expression not specified.", 0.0d, null, null);

            // The evaluator is created for this container, with "x" as its variable list.
            var evaluator = CreateEvaluator(zContainerNum, new List<string> { "x" });

            if (evaluation.MatrixId != "(NA)")
                evaluator.EvaluationContext.MatrixNum = _matricesInfo[evaluation.MatrixId].Index + 1;

            double result;
            var errorMessage = EvaluatorHelper.EvaluateSafe(evaluator, evaluation.Expression, out result);
            // Only successful evaluations with a Name become output variables, and the container
            // number is stored 1-based.
            if (string.IsNullOrEmpty(errorMessage) && !string.IsNullOrEmpty(evaluation.Name))
                _transformOutputData.TransformOutputVariables.Add(TransformOutputData.TransformOutputVariable.CreateEvaluationOutput(evaluation.Name, result, evalTableIndex, zContainerNum + 1));

            return GetEvaluationTableRow(tableId, evaluation, errorMessage, result, evaluationTableReportLabels, evaluator);
        }

        private EvaluationTableData.Row GetEvaluationTableRow(string tableId, EvaluationTableEvaluation evaluation, string errorMessage,
            double result, ReportLabelRule[] evaluationTableReportLabels, Evaluator ev)
        {
            // Any non-blank message counts as an error, and the message is then shown in place of
            // the formatted result.
            var isOk = string.IsNullOrWhiteSpace(errorMessage);
            var resultText = isOk ? FormatEvaluationResult(evaluation, result) : errorMessage;

            if (isOk)
                _logger.WriteCalculationLog($"Evaluation of '{evaluation.Description}' finished. Result = {resultText}",
                    AnalysisLoggerLevel.Summary);
            else
            {
                _logger.WriteCalculationAndErrorLog(GetEvaluationAndValidationErrorMessage(tableId, evaluation.Description, 
                    evaluation.Expression, resultText), AnalysisLoggerLevel.Summary);
            }

            // When label rules produce text, those labels, joined by LabelsComaSeparator, replace
            // the numeric or error result in the row.
            var info = ExpandEvaluationLabels(evaluation, result, evaluationTableReportLabels, ev, isOk);

            return new EvaluationTableData.Row
            {
                Result = info.Result.Any() ? string.Join(LabelsComaSeparator, info.Result) : resultText
                           ,
                ResultStockImage = info.StockImage,
                Description = evaluation.Description,
                Expression = evaluation.Expression,
                IsError = !isOk,
                Style = info.Style,
                HighlightRow = info.HighlightRow
            };
        }
    }
}
