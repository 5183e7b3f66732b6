/*
 * Converts each sample group's measured response into a concentration by inverting a curve fit
 * loaded from a curve library file, then builds report elements and data for an interactive chart.
 * ValidateSettings resolves the library curve into CurveSetting, prepares axis titles and fills in
 * default axis types, and Execute relies on that state. Execute builds the fit through
 * CurveFitFromLibraryFactory, fills the output matrix, collects per-position flag labels, clones
 * report tables, equations and charts from the curve's own report content, and adds transform
 * output variables. Chart series and descriptions accumulate in instance state across Execute
 * calls, and CreateAnalysisControl later assembles them into one chart.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Analysis.Core.Fitting;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Saam;


namespace NormeRex.Analysis.Core.Transforms
{
    /// <summary>
    /// Standard curve fit transform based on a library as its settings.
    /// </summary>
    internal sealed class StandardCurveFitFromLibrary : TransformBase
    {
        /// <summary>
        /// Assigned in ValidateSettings from Transform.Settings.Item; here it is only read there,
        /// to get the library path of the curve file.
        /// </summary>
        private TransformSettingsStandardCurveFitFromLibrary TransformSettings { get; set; }
        /// <summary>
        /// Curve read from the library in ValidateSettings; it supplies fit settings, units,
        /// replicates and the report element templates, and some of its settings are overwritten
        /// (transform type, default axis types).
        /// </summary>
        private Curve CurveSetting { get; set; }
        /// <summary>
        /// Rebuilt on every Execute; its CalculateX turns a response value into a concentration and
        /// reports success or failure in a PredictResult.
        /// </summary>
        private ITransformCurveFit TransformCurveFit { get; set; }

        /// <summary>
        /// Maps a position id to a flag label for positions that are not calculated or whose
        /// prediction failed. Execute hands out this same instance, so a later Execute clears what
        /// an earlier caller received. Dictionary.Add throws on a key already present, so each
        /// position id can be labelled once per run.
        /// </summary>
        private readonly Dictionary<string, string> _customFlagLabels = new Dictionary<string, string>();

        /// <summary>
        /// Never cleared in Execute: sample series keep accumulating across runs, while the fit
        /// line and library standard series are added once, guarded by the two flags below.
        /// </summary>
        private CloneableList<ChartTypeDataSeries> Series { get; } = new CloneableList<ChartTypeDataSeries>();
        /// <summary>
        /// Stays null until the first GenerateDataForAnalysisControl call; after that it is never
        /// rebuilt.
        /// </summary>
        private List<ChartTypeContent> Descriptions { get; set; }

        /// <summary>
        /// Fallback colour and name for the library standard series when the curve gives none; the
        /// average series always uses AverageColour and AverageName.
        /// </summary>
        const string AverageColour = "Pink";
        const string AverageName = "Library Average";
        const string StandardColour = "Red";
        const string StandardName = "Library Standard";

        /// <summary>
        /// Sample chart points have X and Y rounded to this many decimal places; the library
        /// standard and average points are not rounded.
        /// </summary>
        const int Decimals = 12;

        /// <summary>
        /// Set once the curve fit line or the library standard series have been added to Series, so
        /// repeated runs do not add them again.
        /// </summary>
        bool AnalysisControlFitLineCreated { get; set; } = false;
        bool AnalysisControlStandardSeriesCreated { get; set; } = false;

        /// <summary>
        /// Built once in InitializeAxisTitles, with units and macros already applied, and used as
        /// the chart axis titles.
        /// </summary>
        private string _xAxisTitle;
        private string _yAxisTitle;

        public StandardCurveFitFromLibrary(Transform transform,
            ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        /// <summary>
        /// Only the first input matrix is used and it must be a Matrix1D, or the cast throws.
        /// TransformCurveFit must exist before the concentrations are computed and before the fit
        /// line is drawn, so the factory call comes first.
        /// </summary>
        protected override IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices,
            out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            // Clears labels left from the previous run before new ones are collected.
            _customFlagLabels.Clear();

            // The curve's transform type is set to StandardCurve before the factory reads
            // CurveSetting to build the fit.
            CurveSetting.TransformSettings.TransformType = ClassName.StandardCurve;
            CurveFitFromLibraryFactory factory = new CurveFitFromLibraryFactory(AnalysisContext,
                TransformContext.TransformCurveFitFactory, TransformLogger);

            TransformCurveFit = factory.Create(CurveSetting, ZContainerIndex, ZTransformIndex);

            var output = new List<IMatrix<double>>
            {
                CalculateOutputMatrix((Matrix1D<double>)inputMatrices[0])
            };

            customFlagLabels = _customFlagLabels;

            // ToList forces the lazy report element enumeration now. Nulls, from unsupported or
            // absent elements, are dropped.
            reportContent = GetReportContent().Where(x => x != null).ToList();

            AddTransformOutputVariables();

            // The description content is a second, separate set of clones with fixed ids, so it
            // does not share element instances with reportContent.
            GenerateDataForAnalysisControl((Matrix1D<double>)inputMatrices[0], output[0] as Matrix1D<double>, GetReportContentForDescription());
            return output;
        }

        /// <summary>
        /// Each curve variable becomes an analysis variable and is logged as name = value. The fit
        /// method and weight method properties are added even when the curve has no output
        /// variables.
        /// </summary>
        private void AddTransformOutputVariables()
        {
            // The null-conditional with == true treats a null list the same as an empty one.
            if (CurveSetting.TransformOutputVariables?.Any() == true)
            {
                ICalculationLoggerBase sampleToCurveLogger = TransformLogger.Write("TOVs", CalculationLogLevel.Intermediate);

                foreach (CurveVariable tov in CurveSetting.TransformOutputVariables)
                {
                    AnalysisVariable outputVariable = TovBuilder.Build(tov.ReferenceName, tov.Value, null);
                    AnalysisOutputs.AddVariable(outputVariable);

                    sampleToCurveLogger.Write(
                        $"{outputVariable.ReferenceName} = {outputVariable.Value}",
                        CalculationLogLevel.Intermediate);
                }
            }

            AnalysisOutputs.TransformProperties.Add(GetFitMethodTovProperty());
            AnalysisOutputs.TransformProperties.Add(GetWeightMethodTovProperty());
        }

        /// <summary>
        /// Indices are stored one-based: a transform at ZTransformIndex 0 in container 0, with an
        /// output matrix at ZIndex 2, is recorded as (1, 1, 3).
        /// </summary>
        private TransformProperty GetFitMethodTovProperty()
        {
            return new TransformProperty(ZTransformIndex + 1, ZContainerIndex + 1,
                OutputMatrices.First().ZIndex + 1, "FitMethodStr",
                CurveSetting.TransformSettings.FactoryFitMethod);
        }

        private TransformProperty GetWeightMethodTovProperty()
        {
            return new TransformProperty(ZTransformIndex + 1, ZContainerIndex + 1,
                OutputMatrices.First().ZIndex + 1, "WeightMethodStr",
                CurveSetting.TransformSettings.FactoryWeightMethod);
        }

        private IMatrix<double> CalculateOutputMatrix(Matrix1D<double> matrix)
        {
            return CalculateConcentrationsOfSamplesFromCurveFit(matrix);
        }

        /// <summary>
        /// A position qualifies only if it has points, is not flagged itself, and its first point
        /// is not flagged. If there is no first point, the comparison with false is false, so the
        /// position is excluded.
        /// </summary>
        private bool IsPositionCalculable(Position1D<double> position)
        {
            return position.HasPoints && position.IsFlagged == false && position.FirstOrDefault()?.IsFlagged == false;
        }

        /// <summary>
        /// Walks every used sample group whose type is in UsedTypes and writes concentrations into
        /// the output matrix. Positions that are not calculable get the flag label, and failed
        /// predictions also get the label (when it is not blank) rather than a value. Depending on
        /// CalculateFrom, either one averaged prediction serves all replicates of a group, or each
        /// replicate is predicted on its own.
        /// </summary>
        private Matrix1D<double> CalculateConcentrationsOfSamplesFromCurveFit(Matrix1D<double> input)
        {
            // The output matrix comes from the factory, based on the input. Positions skipped
            // below keep whatever the factory put there.
            var matrix = GetOutputMatrixFactory().Create<Matrix1D<double>>(input);
            var flaggedValues = false;
            var calculatedValues = false;

            foreach (SampleInfo sampleGroup in SampleGroups.Where(x => x.IsUsed && UsedTypes.Contains(x.TypeId)))
            {
                // Each group writes to its own log section, so the per-group messages below land
                // under that sample.
                CurrentLog = GetSampleLog(sampleGroup);

                var allPositions = LayoutDetails.Positions(ZLayoutContainerIndex, sampleGroup).ToList();
                var positions = allPositions.Where(x => IsPositionCalculable(input[x])).ToList();
                // Layout indices are zero-based but GetPositionId takes one-based numbers, so
                // index 0 maps to GetPositionId(1).
                var positionIds = positions.Select(x => LayoutDetails.GetPositionId((uint)(x + 1))).ToList();
                var positionsString = string.Join(", ", positionIds);

                CurrentLog.Write($"Positions: {positionsString}", CalculationLogLevel.Intermediate);

                //this is a list of positions we are not going to output / these are not calcuable 
                var okPositions = allPositions.Where(x => !positions.Contains(x)).ToList();
                // Non-calculable positions always receive the output matrix flag label. Unlike the
                // failure branches below, there is no check for a blank label here.
                if (okPositions.Count > 0)
                {
                    string flagLabel = OutputMatrices.First().FlagLabel.TranslateFromCurrentToInvariant();
                    okPositions.ForEach(x =>
                        _customFlagLabels.Add(LayoutDetails.GetPositionId((uint)(x + 1)), flagLabel));
                }

                // Skips the group when none of its positions are calculable. A group with no
                // positions also skips, since 0 equals 0.
                if (okPositions.Count != allPositions.Count)
                {
                    // Curve mode: the replicates are averaged and one prediction serves the whole
                    // group. For example, values 1.2 and 1.4 average to 1.3, CalculateX(1.3)
                    // returns r, and r is written to every calculable position.
                    if (CurveSetting.TransformSettings.CalculateFrom == CurveTransformSettingsCalculateFrom.Curve)
                    {
                        List<double> values = input.GetValuesByPositions(positions).ToList();
                        CurrentLog.Write($"Values: {string.Join(", ", values)}", CalculationLogLevel.Intermediate);
                        // Enumerable.Average throws on an empty sequence, so the empty case is
                        // skipped.
                        if (values.Count != 0)
                        {
                            var average = values.Average();
                            CurrentLog.Write($@"Values average: {average}", CalculationLogLevel.Intermediate);

                            PredictResult predictResult = TransformCurveFit.CalculateX(average);
                            if (predictResult.Success)
                            {
                                calculatedValues = true;
                                CurrentLog.Write($@"Result: {predictResult.Result}", CalculationLogLevel.Intermediate);
                                matrix.SetValueByPositions(positions, predictResult.Result);
                            }
                            else
                            {
                                // On failure no values are written; every calculable replicate in
                                // the group gets the flag label instead.
                                flaggedValues = true;
                                CurrentLog.Write(@"Evaluation has failed. All sample replicates are flagged",
                                    CalculationLogLevel.Intermediate);

                                string flagLabel = OutputMatrices.First().FlagLabel.TranslateFromCurrentToInvariant();
                                if (string.IsNullOrWhiteSpace(flagLabel) == false)
                                {
                                    positionIds.ForEach(x => _customFlagLabels.Add(x, flagLabel));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Per-position mode: each calculable position is predicted from its own
                        // first point's value. A failure labels just that position.
                        foreach (int position in positions)
                        {
                            var positionId = LayoutDetails.GetPositionId((uint)(position + 1));
                            var inputValue = input[position].First().Value;

                            PredictResult predictResult = TransformCurveFit.CalculateX(inputValue);
                            if (predictResult.Success)
                            {
                                calculatedValues = true;
                                CurrentLog.Write(
                                    $@"Position '{positionId}' input value = {inputValue}, calculated result = {predictResult.Result}",
                                    CalculationLogLevel.Intermediate);
                                matrix[position] = new Position1D<double>(predictResult.Result);
                            }
                            else
                            {
                                flaggedValues = true;
                                CurrentLog.Write(
                                    $@"Position '{positionId}' calculation failed. Output position is flagged",
                                    CalculationLogLevel.Intermediate);

                                string flagLabel = OutputMatrices.First().FlagLabel.TranslateFromCurrentToInvariant();
                                if (string.IsNullOrWhiteSpace(flagLabel) == false)
                                {
                                    _customFlagLabels.Add(positionId, flagLabel);
                                }
                            }
                        }
                    }
                }
            }

            // The caution appears only for a mix of successes and failures. A run where every
            // prediction fails, or none are attempted, shows no message here.
            if (flaggedValues && calculatedValues)
            {
                ShowSaam(MtaKnownNotifications.StandardCurveFitSampleOutsideOfTheRange, "Some of the samples are outside of the quantification range of the curve (i.e. their concentrations cannot be calculated from the curve). These samples have been flagged.", 
                    SaamMessageType.Caution, false, true);
            }
            
            // Flags on input positions are copied onto the same output positions after all
            // calculation, so an input-flagged position is always flagged in the output.
            for (var k = 0; k < input.Count; k++) if (input[k].IsFlagged) matrix[k].IsFlagged = true;
            
            return matrix;
        }

        /// <summary>
        /// Lazy: the elements are cloned only when the sequence is enumerated, which Execute does
        /// at once with ToList.
        /// </summary>
        protected override IEnumerable<IReportContent> GetReportContent()
        {
            return GetReportElements().Select(WrapElementAsContent);
        }

        /// <summary>
        /// Yields one element, possibly null, per content item in the transform definition. It
        /// yields nothing when there is no content list.
        /// </summary>
        private IEnumerable<BaseReportElementWithId> GetReportElements()
        {
            if (Transform.ReportContent?.Item == null)
            {
                yield break;
            }

            foreach (TransformContentItem contentItem in Transform.ReportContent.Item)
            {
                yield return CreateReportElement(contentItem);
            }
        }

        /// <summary>
        /// Item types other than table, equation and chart give null, which callers filter out.
        /// </summary>
        private BaseReportElementWithId CreateReportElement(TransformContentItem contentItem)
        {
            switch (contentItem.Type)
            {
                case TransformContentItemType.Table:
                    return CreateTable(contentItem);

                case TransformContentItemType.Equation:
                    return GetEquation(contentItem);
                case TransformContentItemType.Chart:
                    return CreateChart(contentItem);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Units in the axis title are swapped only when both the transform and the curve define
        /// units. Otherwise the clone is returned unchanged.
        /// </summary>
        private BaseReportElementWithId CreateChart(TransformContentItem contentItem)
        {
            ReportChart chart = CloneChart(contentItem.Id, "Chart");

            if (chart == null || String.IsNullOrEmpty(Transform.Settings.Units) || String.IsNullOrEmpty(CurveSetting.TransformSettings.Units))
                return chart;
            else
            {
                ReplaceChartTitleUnits(chart);
                return chart;
            }
            
        }

        /// <summary>
        /// Adds a table to be added to the report
        /// </summary>
        /// <param name="settings">Definition file information for the table types</param>
        /// <returns>Report element containing added table</returns>

        private GroupTable CreateTable(TransformContentItem settings)
        {
            // The item name selects which curve element to clone. An unknown name returns null
            // without the logging that unknown equations get.
            switch (settings.Name)
            {
                case "GoodnessMeasuresTable":
                    return CloneGroupTable(settings.Id, "GoodnessMeasuresTable");
                case "CoefficientsTable":
                    return CloneGroupTable(settings.Id, "CoefficientsTable");
                case "CurveDataTable":
                {
                    GroupTable dataTable = CloneGroupTable(settings.Id, "CurveDataTable");

                    // Header units are swapped only when both unit strings are set; a null clone
                    // is passed through.
                    if (dataTable == null || String.IsNullOrEmpty(Transform.Settings.Units) || String.IsNullOrEmpty(CurveSetting.TransformSettings.Units))
                        return dataTable;
                    else
                    {
                        ReplaceUnitsInHeader(dataTable);
                        return dataTable;
                    }
                }
                case "FitEvaluationTable":
                {
                    GroupTable fitTable = CloneGroupTable(settings.Id, "FitEvaluationTable");
                    
                    // Only the first column of the fit evaluation rows is rewritten, and only when
                    // both unit strings are set.
                    if (fitTable == null || String.IsNullOrEmpty(Transform.Settings.Units) || String.IsNullOrEmpty(CurveSetting.TransformSettings.Units))
                        return fitTable;
                    else
                    {
                        ReplaceUnitsInFirstColumn(fitTable);
                        return fitTable;
                    }
                }
                case "BestFitResultsTable":
                    return CloneGroupTable(settings.Id, "BestFitResultsTable");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the first axis title is changed, and only the parenthesised unit text. With curve
        /// units "ng/mL" and transform units "pg/mL", "Concentration (ng/mL)" becomes
        /// "Concentration (pg/mL)".
        /// </summary>
        private void ReplaceChartTitleUnits(ReportChart chart)
        {
            chart.Axis[0].Title = chart.Axis[0].Title.Replace("(" + CurveSetting.TransformSettings.Units + ")", "(" + Transform.Settings.Units + ")");
        }

        private void ReplaceUnitsInFirstColumn(GroupTable fitTable)
        {
            // Replace units of all the cells in leftmost column having only one value (not the header)
            // We suppose that if the first column is not numeric (e.g. standard error), the cell's
            // units are not specified and thus aren't replaced.
            foreach (var row in fitTable.Row)
            {
                // Only rows whose first cell has non-empty first text are rewritten; rows without
                // cells or with empty text are left alone.
                if (!string.IsNullOrEmpty(row.Col.FirstOrDefault()?.Text[0]))
                {
                    row.Col[0].Text[0] = row.Col[0]?.Text[0].Replace("(" + CurveSetting.TransformSettings.Units + ")", "(" + Transform.Settings.Units + ")");
                }
            }
        }

        private void ReplaceUnitsInHeader(GroupTable table)
        {
            foreach (var column in table.Header.Col)
            {
                // Replace the units of all of the header cells of the supplied table - in this we suppose
                // that the units are always specified. This is working as intended for the curve library; if
                // we intend to use other groups types in the tables, we would have to check the group type
                // and replace the units in the rows bases on the actual content of the column.
                column.Value = column.Value.Replace("(" + CurveSetting.TransformSettings.Units + ")", "(" + Transform.Settings.Units + ")");
            }
        }

        /// <summary>
        /// Adds an equation to be added to the report
        /// </summary>
        /// <param name="contentItem">Definition file information for the equation</param>
        /// <returns>Report element containing added equation</returns>
        private ReportEquation GetEquation(TransformContentItem contentItem)
        {
            // Each known name clones the matching equation from the curve's report content and
            // gives it the item's id.
            switch (contentItem.Name)
            {
                case "FitEquation":
                    return CloneEquation(contentItem.Id, "FitEquation");
                case "FitEquationWithValues":
                    return CloneEquation(contentItem.Id, "FitEquationWithValues");
                case "FitEquationInverse":
                    return CloneEquation(contentItem.Id, "FitEquationInverse");
                case "FitEquationInverseWithValues":
                    return CloneEquation(contentItem.Id, "FitEquationInverseWithValues");
                default:
                    // Unknown equation names are logged at Stop level and produce null.
                    return LogUnsupportedEquation(contentItem.Name);
            }
        }

        private ReportEquation LogUnsupportedEquation(string name)
        {
            return LogUnsupportedElement<ReportEquation>("Equation", name);
        }

        /// <summary>
        /// For the reference type T, default is null, so callers receive nothing to add to the
        /// report.
        /// </summary>
        private T LogUnsupportedElement<T>(string type, string name) where T : BaseReportElementWithId
        {
            TransformLogger.Write($"{type} of type {name} is not supported.", CalculationLogLevel.Stop);
            return default;
        }



        /// <summary>
        /// All callers in this class use the default curve, which means CurveSetting.
        /// </summary>
        private GroupTable CloneGroupTable(string contentItemId, string elementName, Curve curve=null)
        {
            return CloneReportElement<GroupTable>(contentItemId, elementName, curve);
        }

        private ReportEquation CloneEquation(string contentItemId, string elementName, Curve curve = null)
        {
            return CloneReportElement<ReportEquation>(contentItemId, elementName, curve);
        }

        private ReportChart CloneChart(string contentItemId, string elementName, Curve curve = null)
        {
            return CloneReportElement<ReportChart>(contentItemId, elementName, curve);
        }

        /// <summary>
        /// Clones a report element from the curve setting's report content.
        /// </summary>
        /// <typeparam name="T">Type of the element to be cloned.</typeparam>
        /// <param name="contentItemId">New element id.</param>
        /// <param name="elementName">Name of the element to be cloned from the curve report.</param>
        /// <returns>Cloned report element.</returns>
        private T CloneReportElement<T>(string contentItemId, string elementName, Curve curve = null) where T: BaseReportElementWithId
        {
            // A null curve argument falls back to the library curve loaded in ValidateSettings.
            if (curve == null)
                curve = CurveSetting;
            // Matching is by substring on Id, and the first match in item order wins; for example,
            // the name "FitEquation" would also match an Id containing "FitEquationInverse". A
            // missing report content or item list gives null.
            var element = curve.ReportContent?.Items?.OfType<T>().FirstOrDefault(r => r.Id.Contains(elementName));
            // The element found is passed through ModelSerializer.Clone before its Id is
            // overwritten with the id the caller asked for.
            var clonedElement = CloneSupportedReportItem(element);

            if (clonedElement != null)
            {
                clonedElement.Id = contentItemId;
            }

            return clonedElement;
        }

        /// <summary>
        /// Only charts, group tables and equations are cloned; anything else, including null,
        /// yields null, because an `is` test on null is false.
        /// </summary>
        private T CloneSupportedReportItem<T>(T original) where T : BaseReportElementWithId
        {
            return original is ReportChart
                || original is GroupTable
                || original is ReportEquation
                ? ModelSerializer.Clone(original)
                : null;
        }

        /// <summary>
        /// The content ID is taken from the element's (already replaced) Id; a null element stays
        /// null so it can be filtered.
        /// </summary>
        private ReportElementWithIdContent WrapElementAsContent(BaseReportElementWithId element)
        {
            return element == null
                ? null
                : new ReportElementWithIdContent
                {
                    ReportElement = element,
                    ID = element.Id
                };
        }

        private IEnumerable<IReportContent> GetReportContentForDescription()
        {
            return GetReportItemsForDescription().Select(WrapElementAsContent);
        }

        /// <summary>
        /// Builds the five description elements with fixed ids, independent of the transform's
        /// report definition. Each may be null if the curve lacks the element.
        /// </summary>
        private IEnumerable<BaseReportElementWithId> GetReportItemsForDescription()
        {
            yield return CloneEquation("FitEquationWithValues1", "FitEquationWithValues");
            yield return CloneEquation("FitEquationInverseWithValues1", "FitEquationInverseWithValues");

            yield return CloneFitEvaluationTableForDescription();
            yield return CloneCoefficientsTableForDescription();
            yield return CloneGoodnessMeasuresTableForDescription();

        }

        /// <summary>
        /// Clone FitEvaluationTable from curve and modify for use as data set in description.
        /// </summary>
        private GroupTable CloneFitEvaluationTableForDescription()
        {
            // The description copy of the fit evaluation table floats, is aligned left, and has
            // units swapped in its first column when both unit strings are set.
            var clonedFitTableElement = CloneGroupTable("FitEvaluationTable1", "FitEvaluationTable");

            if (clonedFitTableElement == null)
                return null;

            // Each Specified flag is set next to its value, following the XmlSerializer pattern,
            // so that Float and ElementAlignment are actually written out.
            SetFloat(clonedFitTableElement);
            SetAlignment(clonedFitTableElement, BaseReportElementWithIdElementAlignment.Left); // Same as rest of the report, just to be sure.
            ReplaceUnitsIfSpecified(clonedFitTableElement);
            return clonedFitTableElement;
        }

        private GroupTable CloneCoefficientsTableForDescription()
        {
            var clonedElement = CloneGroupTable("CoefficientTable1", "CoefficientsTable");

            if (clonedElement == null)
                return null;

            SetFloat(clonedElement);
            return clonedElement;
        }

        private GroupTable CloneGoodnessMeasuresTableForDescription()
        {
            var clonedElement = CloneGroupTable("GoodnessTable1", "GoodnessMeasuresTable");

            if (clonedElement == null)
                return null;

            SetFloat(clonedElement);
            return clonedElement;
        }

        private void SetFloat(BaseReportElementWithId element)
        {
            element.Float = true;
            element.FloatSpecified = true;
        }

        private void SetAlignment(BaseReportElementWithId element, BaseReportElementWithIdElementAlignment alignment)
        {
            element.ElementAlignmentSpecified = true;
            element.ElementAlignment = alignment;
        }

        /// <summary>
        /// Mirrors the unit guard used for report tables: both the transform and the curve must
        /// define units.
        /// </summary>
        private void ReplaceUnitsIfSpecified(GroupTable table)
        {
            if (String.IsNullOrEmpty(Transform.Settings.Units) || String.IsNullOrEmpty(CurveSetting.TransformSettings.Units))
                return;
            ReplaceUnitsInFirstColumn(table);
        }

        /// <summary>
        /// Besides validating, this loads the library curve and prepares the state that Execute and
        /// the chart code use. A non-empty message from the curve library counts as failure.
        /// </summary>
        protected override bool ValidateSettings(out string errorMessage)
        {
            if (!ValidateSettingsOfType<TransformSettingsStandardCurveFitFromLibrary>(out errorMessage))
            {
                return false;
            }


            TransformSettings = Transform.Settings?.Item as TransformSettingsStandardCurveFitFromLibrary;

            // TryGetCurve returns an error message instead of a bool; an empty or null message
            // means curveRef was found.
            errorMessage = AnalysisDependencies.CurveLibrary.TryGetCurve(TransformSettings.CurveFilePath, out ICurveReference curveRef);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            CurveSetting = curveRef.GetCurve();

            InitializeAxisTitles(CurveSetting);

            // When the curve does not state its axis types, the x axis defaults to logarithmic and
            // the y axis to linear. CreateAnalysisControl maps these to chart axis types.
            if (!CurveSetting.TransformSettings.XAxisTypeSpecified)
            {
                CurveSetting.TransformSettings.XAxisType = CurveLibraryChartAxisType.Log;
            }

            if (!CurveSetting.TransformSettings.YAxisTypeSpecified)
            {
                CurveSetting.TransformSettings.YAxisType = CurveLibraryChartAxisType.Linear;
            }

            return true;
        }

        /// <summary>
        /// Empty titles default to "X" and "Y". Units are appended to the x title only, preferring
        /// the transform's units over the curve's: with no x title and transform units "ng/mL" it
        /// becomes "X (ng/mL)". Macros are then expanded for the container, or replaced with empty
        /// values when plex containers are off.
        /// </summary>
        private void InitializeAxisTitles(Curve curveSetting)
        {
            _xAxisTitle = curveSetting.TransformSettings.XAxisTitle;
            _yAxisTitle = curveSetting.TransformSettings.YAxisTitle;

            if (string.IsNullOrEmpty(_xAxisTitle))
            {
                _xAxisTitle = "X";
            }

            if (string.IsNullOrEmpty(_yAxisTitle))
            {
                _yAxisTitle = "Y";
            }

            if (!string.IsNullOrEmpty(Transform.Settings?.Units))
            {
                _xAxisTitle = _xAxisTitle + " (" + Transform.Settings?.Units + ")";
            }
            else if (!string.IsNullOrEmpty(curveSetting.TransformSettings.Units))
            {
                _xAxisTitle = _xAxisTitle + " (" + curveSetting.TransformSettings.Units + ")";
            }
            if (UsePlexContainers)
            {
                _xAxisTitle = Helpers.ReportElementMacrosHelper.ApplyMacros(_xAxisTitle, ZContainerIndex);
                _yAxisTitle = Helpers.ReportElementMacrosHelper.ApplyMacros(_yAxisTitle, ZContainerIndex);
            }
            else
            {
                _xAxisTitle = Helpers.ReportElementMacrosHelper.ApplyEmptyMacros(_xAxisTitle);
                _yAxisTitle = Helpers.ReportElementMacrosHelper.ApplyEmptyMacros(_yAxisTitle);
            }
        }

        /// <summary>
        /// The fit method shown is the display name when there is one, and otherwise the factory
        /// method name; a missing weight method is shown as "None".
        /// </summary>
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            string description = string.IsNullOrEmpty(CurveSetting.TransformSettings.FitMethodDisplayName) ? CurveSetting.TransformSettings.FactoryFitMethod : CurveSetting.TransformSettings.FitMethodDisplayName;

            yield return "Fit Method: " + description;

            string weight = !String.IsNullOrEmpty(CurveSetting.TransformSettings.FactoryWeightMethod)
                ? "Weight method: " + CurveSetting.TransformSettings.FactoryWeightMethod
                : "Weight method: None";

            yield return weight;
        }

        /// <summary>
        /// Add a series to be used for charting
        /// </summary>
        /// <param name="points">A list of points for that series</param>
        /// <param name="color">The color to use in charting either an RGB hex code or a colour name.</param>
        /// <param name="name">The name of the series</param>
        /// <param name="marker">The marker style to use for this series</param>
        /// <param name="isInputField">Is this an input matrix field type </param>
        /// <param name="hidden">Should the series be hidden in the report</param>
        private void AnalysisControlCreateSeries(ChartTypeDataSeriesPoint[] points, string color, string name,
            Marker marker, bool isInputField = false, int uMatrixIndex = 1,
            int uContainerIndex = 1, ChartTypeDataSeriesType type = ChartTypeDataSeriesType.Point, bool hidden = true,
            bool allowFlagging = true)
        {
            // The marker colour and style are the only appearance settings given. MarkerSpecified
            // makes the marker be written.
            var appearance = new ChartTypeDataSeriesAppearance
            {
                Marker = marker,
                MarkerSpecified = true,
                MarkerColour = color
            };

            // AllowFlagging is only written explicitly when flagging is disabled. Container and
            // matrix indices are written only for flaggable series, and the container index only
            // when it is above 1. Series are hidden unless the caller says otherwise.
            Series.Add(new ChartTypeDataSeries
            {
                AllowFlagging = allowFlagging,
                AllowFlaggingSpecified = !allowFlagging,
                Name = name,
                Type = type,
                Hidden = hidden,
                HiddenSpecified = true,
                Appearance = appearance,
                Point = points,
                IsInputField = isInputField,
                ContainerIndex = uContainerIndex,
                ContainerIndexSpecified = allowFlagging && uContainerIndex > 1,
                MatrixIndex = uMatrixIndex,
                MatrixIndexSpecified = allowFlagging
            });
        }

        /// <summary>
        /// Returns null until GenerateDataForAnalysisControl has added series. The first series
        /// that is not a line is made visible so that the chart shows at least that one. The series
        /// list is cloned into the chart, so later runs do not change a control already built.
        /// </summary>
        public override AnalysisControl CreateAnalysisControl(string id)
        {
            if (Series.Count == 0)
            {
                return null;
            }

            Series.First(x => x.Type != ChartTypeDataSeriesType.Line).Hidden = false;

            // Axis types other than Linear map to Log10; titles come from InitializeAxisTitles.
            var chart = new ChartType
            {
                Id = id,
                Type = ChartTypeType.Default,
                LegendPosition = Position.Right,
                LegendPositionSpecified = true,
                FitLine = new ChartTypeFitLine
                {
                    Type = ChartTypeFitLineType.Default
                },
                Axis = new[]
                {
                    ChartTypeAxis(ChartTypeAxisID.x, CurveSetting.TransformSettings.XAxisType == CurveLibraryChartAxisType.Linear ? ChartTypeAxisType.Linear : ChartTypeAxisType.Log10, _xAxisTitle), 
                    ChartTypeAxis(ChartTypeAxisID.y, CurveSetting.TransformSettings.YAxisType == CurveLibraryChartAxisType.Linear ? ChartTypeAxisType.Linear : ChartTypeAxisType.Log10, _yAxisTitle)
                },
                Data = new ChartTypeData
                {
                    Series = Series.GetClonedArray()
                }
            };

            // The description report is attached only when CreateDescription produced one.
            if (Descriptions != null && Descriptions.Count > 0)
            {
                chart.Description = Descriptions.ToArray();
            }

            return new AnalysisControl
            {
                Chart = chart
            };
        }

        private ChartTypeAxis ChartTypeAxis(ChartTypeAxisID id, ChartTypeAxisType axisType, string title)
        {
            return new ChartTypeAxis
            {
                Id = id,
                Type = axisType,
                Title = title,
            };
        }

        /// <summary>
        /// The fit line spans the x range of the curve's own replicates rather than the sample
        /// values.
        /// </summary>
        private ChartTypeDataSeries CreateAnalysisChartFitLineSeries()
        {
            var fitProperties = new FitProperties(CurveSetting.TransformSettings);
            Bounds bounds = GetXAxisBounds();

            var factory = new FitLineFactory(fitProperties, bounds, CurveSetting.TransformSettings,
                null);
            return factory.CreateAnalysisChartSeries(TransformCurveFit, null);
        }

        /// <summary>
        /// Min and Max throw on an empty sequence, so this requires the library curve to have at
        /// least one replicate.
        /// </summary>
        private Bounds GetXAxisBounds()
        {
            IReadOnlyList<CurveFitDataPoint> scaledReplicates = CurveSetting.GetReplicates();

            double min = scaledReplicates.Min(p => p.X);
            double max = scaledReplicates.Max(p => p.X);
            return new Bounds(min, max);
        }

        /// <summary>
        /// Builds chart data for one run: a one-time description, fit line and library standard
        /// series, then one series per sample type. Unlike the calculation, it takes all used
        /// groups of the container without the UsedTypes filter.
        /// </summary>
        private void GenerateDataForAnalysisControl(Matrix1D<double> inputMatrix, Matrix1D<double> calcMatrix,
            IEnumerable<IReportContent> description)
        {
            // Only the first call's description is kept; see CreateDescription.
            CreateDescription(description);

            if (!AnalysisControlFitLineCreated)
            {
                Series.Add(CreateAnalysisChartFitLineSeries());
                AnalysisControlFitLineCreated = true;
            }

            if (!AnalysisControlStandardSeriesCreated)
            {
                CreateStandardPoints();
                AnalysisControlStandardSeriesCreated = true;
            }

            // Sample groups are collected per container and then grouped by type, so each type
            // ends up as one chart series.
            List<SampleInfo> sampleGroups = LayoutDetails.SampleGroups(ZLayoutContainerIndex)
                .Where(x => x.IsUsed)
                .ToList();

            string containerName = GetContainerName(ZContainerIndex);

            //Group by sample type
            foreach (var group in sampleGroups.GroupBy(x => x.TypeId))
            {
                // Points collected for all groups of one sample type; they become a single series.
                var pointsQuery = new List<ChartTypeDataSeriesPoint>();

                //Sample groups
                foreach (SampleInfo info in group)
                {
                    var sampleName = GetSampleName(info);

                    var positions = LayoutDetails.Positions(ZLayoutContainerIndex, info).ToList();

                    // Curve mode plots one point per sample group: x is the calculated
                    // concentration of the first unflagged output position, and y is the average
                    // of the first values of the unflagged input positions.
                    if (CurveSetting.TransformSettings.CalculateFrom == CurveTransformSettingsCalculateFrom.Curve)
                    {
                        var positionString = string.Join(",", positions);

                        var outInputMatrix = positions.Select(x => inputMatrix[x])
                            .Where(x => x.HasPoints && !x.IsFlagged).ToList();
                        var outCalcMatrix = positions.Select(x => calcMatrix[x])
                            .Where(x => x.HasPoints && !x.IsFlagged).ToList();

                        if (outInputMatrix.Any() && outCalcMatrix.Any())
                        {
                            // A group whose first output point has no value or is flagged is
                            // skipped; the loop moves on to the next group of the same type.
                            if (!outCalcMatrix.First()[0].HasValue || outCalcMatrix.First()[0].IsFlagged)
                                continue;

                            if (outInputMatrix.Select(x => x.First()).Any(x => x.HasValue || x.IsFlagged))
                            {
                                var reference =
                                    $"{sampleName} [{containerName}] = ({FormatValueAsOutputMatrix(outCalcMatrix.First()[0].Value)},{FormatValueAsInputMatrix(outInputMatrix.Select(x => x[0].Value).Average(), "")})";

                                pointsQuery.Add(CreateChartTypeDataSeriesPoint(outCalcMatrix.First()[0].Value,
                                    outInputMatrix.Select(x => x[0].Value).Average(), positionString, reference,
                                    ZContainerIndex + 1));
                            }
                        }
                    }
                    else
                    {
                        //Make reference string for only one positionString
                        var replicates = 1;
                        // The replicate counter counts only plotted positions, while the total
                        // counts all of them. With three positions and the middle one flagged, the
                        // labels read "replicate 1 of 3" and "replicate 2 of 3".
                        var replicateCount = positions.Count;
                        foreach (var pos in positions)
                        {
                            Position1D<double> outInputMatrix = inputMatrix[pos];
                            Position1D<double> outCalcMatrix = calcMatrix[pos];

                            if (outCalcMatrix.HasPoints && !outCalcMatrix.IsFlagged &&
                                outCalcMatrix[0].HasValue && !outCalcMatrix[0].IsFlagged)
                            {
                                var positionId =  LayoutDetails.GetPositionId((uint) (pos + 1));
                                var reference =  $"{sampleName} ({containerName}, {positionId} replicate {replicates++} of {replicateCount}) = ({FormatValueAsOutputMatrix(outCalcMatrix[0].Value)},{FormatValueAsInputMatrix(outInputMatrix[0].Value, "")})";

                                // In this mode the point id is the zero-based layout index as
                                // invariant text, while Curve mode uses the comma-joined index
                                // list.
                                pointsQuery.Add(CreateChartTypeDataSeriesPoint(outCalcMatrix[0].Value,
                                    outInputMatrix[0].Value, pos.ToString(CultureInfo.InvariantCulture), reference,
                                    ZContainerIndex + 1));
                            }
                        }

                    }

                }

                // Looks up the sample type for the group key to get the series name and colour;
                // First throws if the type is not in the layout.
                SampleType sampleType =
                    LayoutDetails.SampleTypes.First(x => x.Id == group.Key);
                // Types with no plottable points get no series. Sample series are created hidden,
                // since hidden is true by default.
                if (pointsQuery.Any())
                {
                    string seriesName = sampleType.Name;

                    AnalysisControlCreateSeries
                    (
                        pointsQuery.ToArray(),
                        sampleType.Colour,
                        seriesName,
                        Marker.AutomaticDefault,
                        IsInputMatrixFieldType,
                        InputMatrix.ZIndex + 1,
                        ZContainerIndex + 1
                    );
                }
            }
        }

        /// <summary>
        /// Descriptions is set to a new list before the content is examined, so even an empty
        /// result stops later calls from trying again.
        /// </summary>
        private void CreateDescription(IEnumerable<IReportContent> description)
        {
            if (Descriptions != null)
            {
                return;
            }
            Descriptions = new List<ChartTypeContent>();

            IEnumerable<IReportContent> descriptionQuery = description.Where(x => x != null);

            if (descriptionQuery.Any())
            {
                // Only non-null content is converted; the result is kept only if it is non-null
                // and has at least one item.
                Report descriptionReport = ConvertToReport(TransformLogger, descriptionQuery);

                if (descriptionReport != null && descriptionReport.Items.Length != 0)
                {
                    Descriptions.Add(new ChartTypeContent
                    {
                        Report = descriptionReport
                    });
                }
            }
        }

        /// <summary>
        /// Sample points carry their container index one-based and explicitly specified, unlike the
        /// library standard points.
        /// </summary>
        private ChartTypeDataSeriesPoint CreateChartTypeDataSeriesPoint(double x, double y, string id, string label,
            int uContainerIndex)
        {
            return new ChartTypeDataSeriesPoint
            {
                X = Math.Round(x, Decimals),
                Y = Math.Round(y, Decimals),
                Id = id,
                Label = label,
                ContainerIndex = uContainerIndex,
                ContainerIndexSpecified = true
            };
        }

        /// <summary>
        /// Creates a curve point series and a point series for the standard average
        /// </summary>
        private void CreateStandardPoints()
        {
            // A missing average list becomes empty, so no average series is added. Replicates and
            // averages are plotted as they come, without rounding.
            IReadOnlyList<CurveFitDataPoint> replicates = CurveSetting.GetReplicates();
            IReadOnlyList<CurveFitDataPoint> average = CurveSetting.GetAverage() ?? Array.Empty<CurveFitDataPoint>();

            string jsColour = string.IsNullOrEmpty(CurveSetting.TransformSettings.StandardSampleColour) ? StandardColour : CurveSetting.TransformSettings.StandardSampleColour;
            // A curve-defined standard name is prefixed with "Library "; otherwise "Library
            // Standard" is used.
            string standardName = string.IsNullOrEmpty(CurveSetting.TransformSettings.StandardSampleName) ? StandardName : "Library " + CurveSetting.TransformSettings.StandardSampleName;

            var queryPoints = replicates.Select(p => new ChartTypeDataSeriesPoint()
            {
                X = p.X,
                Y = p.Y,
                Id = standardName ?? "",
                Label = standardName ?? "",
                ContainerIndexSpecified = false

            }).ToArray();

            var queryAveragePoints = average.Select(p => new ChartTypeDataSeriesPoint()
            {
                X = p.X,
                Y = p.Y,
                Id = $"AverageFor{standardName}",
                Label = $"Average for {standardName}",
                ContainerIndexSpecified = false
            }).ToArray();

            if (queryPoints.Any())
            {
                // Both library series are visible and cannot be flagged. The standard series uses
                // the input matrix index, and the average series is fixed to matrix and container
                // index 1.
                AnalysisControlCreateSeries(queryPoints, jsColour, standardName, Marker.AutomaticDefault, IsInputMatrixFieldType, InputMatrix.ZIndex + 1, 1, hidden: false, allowFlagging: false);
            }
            if (queryAveragePoints.Any())
            {
                AnalysisControlCreateSeries(queryAveragePoints, AverageColour, AverageName, Marker.Star, IsInputMatrixFieldType, 1, 1, hidden: false, allowFlagging: false);
            }
        }
    }
}
