/*
 * Builds the report tables for one container of the data set, judged by container index
 * `zContainerNum`. `Generate` walks the validation tables, summary items and layout items in a
 * fixed order and yields a table for each one included for that container. It then appends tables
 * built from transform content, where configured content entries are matched to already computed
 * report contents by item id and routed by the runtime type name of each report content.
 * Validation tables evaluate each configured condition with an evaluator from the shared
 * `_evaluatorProvider` and give one pass, fail or error row per condition.
 * `_transformContentIndex` is counter state kept across calls so that transform contents without
 * an id receive distinct generated ids, and `Dispose` releases the evaluator provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Utilities;
using NormeRex.Data.Xml;
using NormeRex.Data.ZPrime;
using NormeRex.MatrixTransform.Analysis.Calculator;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using Series = NormeRex.Data.Xml.Series;

namespace NormeRex.MatrixTransform.Analysis.Generators
{
    public partial class TableGenerator : IDisposable
    {
        /// <summary>
        /// Iterator method: nothing is built until the caller enumerates, and each table is
        /// generated only when it is reached. Sections always come in this order: validation,
        /// summary, layout, then transform content. Each configured item is tested for the given
        /// container before its generator is called.
        /// </summary>
        public IEnumerable<ITableData> Generate(Containers<double> pmc, int zContainerNum)
        {
            // Validation table
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.ValidationTable1, zContainerNum))
            {
                // The generator is yielded as is, so a null is passed on when
                // `GenerateValidationTable` finds no matching configuration or the item is not
                // included. Only the transform content loop below filters out nulls.
                yield return GenerateValidationTable(pmc, zContainerNum, _config.ValidationTable1);
            }
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.ValidationTable2, zContainerNum))
            {
                yield return GenerateValidationTable(pmc, zContainerNum, _config.ValidationTable2);
            }

            // Summary report
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.Summary.MeasurementMetaData, zContainerNum))
            {
                yield return GenerateMeasurementMetaData(pmc, _config.Summary.MeasurementMetaData, zContainerNum);
            }
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.Summary.ExecutionMetaData, zContainerNum))
            {
                yield return GenerateExecutionMetaData(pmc, _config.Summary.ExecutionMetaData, zContainerNum);
            }
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.Summary.QCResults, zContainerNum))
            {
                yield return GenerateQCResults(pmc, _config.Summary.QCResults, zContainerNum);
            }
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.Summary.CCD, zContainerNum))
            {
                yield return GenerateCCD(zContainerNum, pmc, _config.Summary.CCD);
            }
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.Summary.Text, zContainerNum))
            {
                yield return GenerateText(_config.Summary.Text, zContainerNum);
            }
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.Summary.Notes, zContainerNum))
            {
                yield return GenerateNotesContent(zContainerNum, pmc, _config.Summary.Notes);
            }

            // Layout
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.LayoutReportContents.IdBarcode, zContainerNum))
            {
                yield return GenerateIdBarcode(_config.LayoutReportContents.IdBarcode, zContainerNum, pmc);
            }
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.LayoutReportContents.CompoundLayout, zContainerNum))
            {
                // The same layout generator serves the compound, sample and replicate layouts and
                // differs only in the `LayoutType` passed.
                yield return GenerateLayout(_config.LayoutReportContents.CompoundLayout, pmc, LayoutType.Compound,
                    zContainerNum);
            }
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.LayoutReportContents.SampleLayout, zContainerNum))
            {
                yield return GenerateLayout(_config.LayoutReportContents.SampleLayout, pmc, LayoutType.Samples,
                    zContainerNum);
            }
            if (Helpers.GeneratorHelpers.ValidateInclusion(_config.LayoutReportContents.ReplicateNumLayout, zContainerNum))
            {
                yield return GenerateLayout(_config.LayoutReportContents.ReplicateNumLayout, pmc, LayoutType.Replicate,
                    zContainerNum);
            }

            // Transform Content
            foreach (var elementData in TransformContentGenerator(_reportContents))
            {
                if (elementData != null)
                {
                    yield return elementData;
                }
            }
        }

        /// <summary>
        /// Inclusion rule for a report item and a container. If no explicit setting exists,
        /// measurement metadata, QC results, notes and text appear only for container 0. Layouts
        /// appear for every container unless plex containers are in use, and then only for
        /// container 0. Every other item appears for all containers. With an explicit setting,
        /// container 0 is always included and other containers only when the setting is `Each`. For
        /// example, an unspecified layout with `_usePlexContainers` true and container 2 returns
        /// false.
        /// </summary>
        private bool ValidateInclusion(ReportItemBase reportItem, int zContainerNum)
        {
            // If includeSpecified was not set, compute default inclusion
            if (!reportItem.ContainerInclusionSpecified)
            {
                if (reportItem is MatrixTransformAnalysisReportMeasurementMetaData ||
                    reportItem is MatrixTransformAnalysisReportQCResults ||
                    reportItem is MatrixTransformAnalysisReportNotes ||
                    reportItem is MatrixTransformAnalysisReportText)
                {
                    return zContainerNum == 0;
                }
                if (reportItem is MatrixTransformAnalysisReportLayout)
                {
                    return !_usePlexContainers || zContainerNum == 0;
                }
                return true;
            }

            return zContainerNum == 0 || reportItem.ContainerInclusion == ContainerInclusionType.Each;
        }

        /// <summary>
        /// Pairs each transform content from the report configuration with the report contents in
        /// `items` whose ID equals the content entry's ItemId. A transform content or entry is
        /// skipped when Include is false, and a transform content is also skipped when it has no
        /// Content. Each generated element is yielded one at a time, with the transform content's
        /// SheetName copied onto it when that name is non-empty.
        /// </summary>
        public IEnumerable<ITableData> TransformContentGenerator(IEnumerable<IReportContent> items)
        {
            if (items == null) yield break;

            var transformContents = _config.Report.Items.OfType<MatrixTransformAnalysisReportTransformContent>().ToList();
            
            for (var i = 0; i < transformContents.Count; i++)
            {
                var item = transformContents[i];
                if (!item.Include || item.Content == null)
                    continue;

                // Every transform content without an id advances the shared
                // `_transformContentIndex`, so generated ids keep rising across calls.
                var uniqueTransformContentId = !string.IsNullOrEmpty(item.Id) ? item.Id : GetTransformContentUniqueId();

                List<ITableData> generationResult = new List<ITableData>();

                foreach (var contentItem in item.Content)
                {
                    if (!contentItem.Include) continue;

                    foreach (var reportContent in items.Where(x => x.ID == contentItem.ItemId))
                    {
                        ITableData tableData = null;
                        // The switch matches the exact runtime type name, so a report content
                        // whose type has any other name falls through and yields nothing.
                        switch (reportContent.GetType().Name)
                        {
                            case "CurveDataTable":
                                // Every content with this ItemId is gathered here, and the outer
                                // loop goes over the same set. They are generated only on the pass
                                // for the first of them, so each table is produced once.
                                var curveDataTables = items.Where(x => x.ID == contentItem.ItemId)
                                    .Cast<CurveDataTable>()
                                    .ToArray();
                                if (!ReferenceEquals(reportContent, curveDataTables[0]))
                                    break;

                                for (int plateIndex = 0; plateIndex < curveDataTables.Length; plateIndex++)
                                {
                                    // A single table gets plate number -1, and several tables get
                                    // their index. For example, three CurveDataTables sharing one
                                    // ItemId are produced with plate numbers 0, 1 and 2, all on
                                    // the pass for the first of them.
                                    var plateNum = curveDataTables.Length > 1 ? plateIndex : -1;
                                    generationResult.Add(GenerateCurveDataTable(item.Id, contentItem, (CurveDataTable)curveDataTables[plateIndex], PMC, plateNum));
                                }
                                break;
                            case "SampleContent":
                                generationResult.Add(GenerateSampleContent(uniqueTransformContentId, contentItem, reportContent as SampleContent, reportContent.PlateIndex));
                                break;
                            case "SimpleCurveFitTable":
                                generationResult.Add(GenerateSimpleCurveFitTable(uniqueTransformContentId, contentItem, (SimpleCurveFitTable)reportContent));
                                break;
                            case "ChartContent":
                                generationResult.Add(GenerateChart(item.Id, contentItem, (ChartContent)reportContent));
                                break;
                            case "EvaluationTable":
                                generationResult.Add(GenerateEvaluationContentTable(item.Id, (EvaluationTable)reportContent));
                                break;
                            case "ReportElementWithIdContent":
                                // Here the report element is wrapped directly, with no id prefix,
                                // unlike `GenerateReportElementData`.
                                tableData = new ReportElementData()
                                {
                                    ReportElement = ((ReportElementWithIdContent)reportContent).ReportElement
                                };
                                generationResult.Add(tableData);
                                break;
                            case "EquationContent":
                                generationResult.Add(GenerateEquation(item.Id, (EquationContent)reportContent));
                                break;
                        }

                        // `dynamic` is used so that SheetName can be assigned on the concrete
                        // element type through the `ITableData` reference.
                        foreach (dynamic element in generationResult)
                        {
                            if (element == null)
                                continue;

                            if (!string.IsNullOrEmpty(item.SheetName))
                            {
                                element.SheetName = item.SheetName;
                            }

                            yield return element;
                        }

                        // The list is cleared after each report content so that elements already
                        // yielded are not yielded again on the next pass.
                        generationResult.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a single `TransformContentData` for one container that holds all generated items
        /// of a transform content. Only report contents whose PlateIndex equals `zContainerNum` are
        /// used. Returns null when there are no report contents, the transform content is excluded,
        /// or it has no Content.
        /// </summary>
        private ITableData TransformContentGenerate(MatrixTransformAnalysisReportTransformContent transformContent, Containers<double> pmc, int zContainerNum)
        {
            if (_reportContents == null || !transformContent.Include || transformContent.Content == null)
                return null;

            var transformContentId = !string.IsNullOrEmpty(transformContent.Id) ? transformContent.Id : GetTransformContentUniqueId();
            // With more than one container the id gets a plate or analyte prefix, so the ids of
            // different containers stay distinct.
            transformContentId = AddPlateNumToId(transformContentId, pmc, zContainerNum);

            List<ITableData> contentItems = new List<ITableData>();
            // These two flags carry state from one content entry to the next, so an equation's
            // floating setting can depend on what came just before it.
            var previousItemSkipped = false;
            var previousItemIsEquation = false;

            foreach (var contentItem in transformContent.Content)
            {
                if (!contentItem.Include)
                {
                    // An excluded entry marks the next included equation as following a skip, and
                    // `UpdateFloatInEquationContent` then clears its Float.
                    previousItemSkipped = true;
                    continue;
                }

                List<ITableData> generationResult = new List<ITableData>();
                var reportContent = _reportContents.FirstOrDefault(x => x.ID == contentItem.ItemId && x.PlateIndex == zContainerNum);
                // When no report content matches, neither flag is updated, so the state of the
                // last processed entry carries on past this one.
                if (reportContent == null)
                    continue;

                switch (reportContent.GetType().Name)
                {
                    case "CurveDataTable":
                        generationResult.AddRange(GenerateSampleTableData(pmc, zContainerNum, contentItem, transformContentId, reportContent as CurveDataTable));
                        break;
                    case "SampleContent":
                        generationResult.Add(GenerateSampleContent(transformContentId, contentItem, reportContent as SampleContent, zContainerNum));
                        break;
                    case "SimpleCurveFitTable":
                        generationResult.Add(GenerateSimpleCurveFitTable(transformContentId, contentItem, reportContent as SimpleCurveFitTable));
                        break;
                    case "ChartContent":
                        generationResult.Add(GenerateChart(transformContentId, contentItem, reportContent as ChartContent));
                        break;
                    case "EvaluationTable":
                        generationResult.Add(GenerateEvaluationContentTable(transformContentId, reportContent as EvaluationTable));
                        break;
                    case "ReportElementWithIdContent":
                        generationResult.Add(GenerateReportElementData(reportContent, transformContentId));
                        break;
                    case "EquationContent":
                        var equationData = GenerateEquation(transformContentId, reportContent as EquationContent);
                        if (equationData != null)
                        {
                            UpdateFloatInEquationContent(equationData, previousItemSkipped, previousItemIsEquation);
                            generationResult.Add(equationData);
                        }
                        break;
                }

                // Any processed entry, whatever its type, ends the effect of an earlier skip.
                previousItemSkipped = false;

                foreach (var element in generationResult)
                {
                    if (element == null)
                        continue;

                    ApplyContentSheetName(transformContent, element, zContainerNum, contentItem);
                    contentItems.Add(element);
                }

                // Recorded after generation, so the next equation may float only if this entry was
                // itself an equation.
                previousItemIsEquation = reportContent is EquationContent;
            }

            return new TransformContentData
            {
                Id = transformContentId,
                Title = ReportElementMacrosHelper.ApplyMacros(transformContent.Title, zContainerNum),
                SheetName = ReportElementMacrosHelper.ApplyMacros(transformContent.SheetName, zContainerNum),
                Items = contentItems
            };
        }

        /// <summary>
        /// Sets the floating flag of an equation. It becomes null after a skipped entry. Otherwise
        /// it is true only when the previous entry was an equation and the equation's own Float was
        /// true. For example, Float true after a table gives false, and Float true after an
        /// equation stays true. A Float of null becomes false unless a skip preceded it.
        /// </summary>
        private static void UpdateFloatInEquationContent(EquationData tableData, bool prevItemSkipped, bool canFloatEquation)
        {
            // An equation placed after a skipped item keeps no floating setting
            if (prevItemSkipped)
            {
                tableData.Float = null;
                return;
            }

            var isFloating = tableData.Float;
            tableData.Float = canFloatEquation && isFloating.HasValue && isFloating.Value;
        }

        /// <summary>
        /// Builds a sample table for every CurveDataTable with this ItemId on this container. The
        /// `reportContent` argument is not used. Plate numbers follow the same rule as in
        /// `TransformContentGenerator`: -1 for a single table, otherwise the index in the list.
        /// </summary>
        private List<SampleTableData> GenerateSampleTableData(Containers<double> pmc, int zContainerNum, MatrixTransformAnalysisReportTransformContentContent contentItem, string transformContentId, IReportContent reportContent)
        {
            List<SampleTableData> sampleTables = new List<SampleTableData>();
            var curveDataTables = _reportContents
                .Where(x => x.ID == contentItem.ItemId && x.PlateIndex == zContainerNum && x is CurveDataTable)
                .ToList();

            for (int plateIndex = 0; plateIndex < curveDataTables.Count; plateIndex++)
            {
                var plateNum = curveDataTables.Count > 1 ? plateIndex : -1;
                sampleTables.Add(GenerateCurveDataTable(transformContentId, contentItem, curveDataTables[plateIndex] as CurveDataTable, pmc, plateNum));
            }

            return sampleTables;
        }

        private static ITableData GenerateReportElementData(IReportContent reportContent, string transformContentId)
        {
            // The cast assumes the caller has already dispatched on the
            // "ReportElementWithIdContent" type name.
            var reportElement = ((ReportElementWithIdContent)reportContent).ReportElement;
            // Prefixes the element's id with the transform content id. For example, "Plate2T1" and
            // "Chart" give "Plate2T1Chart".
            reportElement.Id = $"{transformContentId}{reportElement.Id}";
            return new ReportElementData()
            {
                ReportElement = reportElement
            };
        }

        /// <summary>
        /// A sheet name on the content entry takes precedence over the one on the transform
        /// content. Macros are expanded for the container, and when both names are empty the
        /// element's existing SheetName is left untouched.
        /// </summary>
        private static void ApplyContentSheetName(MatrixTransformAnalysisReportTransformContent transformContent, ITableData generatedElement, int zContainerNum, MatrixTransformAnalysisReportTransformContentContent contentItem)
        {
            var sheetName = string.IsNullOrEmpty(contentItem.SheetName) ? transformContent.SheetName : contentItem.SheetName;
            if (!string.IsNullOrEmpty(sheetName))
            {
                generatedElement.SheetName = ReportElementMacrosHelper.ApplyMacros(sheetName, zContainerNum);
            }
        }

        /// <summary>
        /// Prefixes an id only when there are several containers, using the one-based container
        /// number. For example, with 3 containers, container 1, no plex containers and id "T1", the
        /// result is "Plate2T1", while with plex containers it is "Analyte2T1". With a single
        /// container the id is returned unchanged.
        /// </summary>
        private string AddPlateNumToId(string id, Containers<double> pmc, int zContainerNum)
        {
            if (pmc.NumContainers > 1)
            {
                var prefix = _usePlexContainers ? "Analyte" : "Plate";
                return $"{prefix}{zContainerNum + 1}" + id;
            }

            return id;
        }

        /// <summary>
        /// Generates ids "TransformContent1", "TransformContent2" and so on from the shared
        /// counter, and skips any id already used by a configured transform content. For example,
        /// with the counter at 0 and "TransformContent1" configured, the result is
        /// "TransformContent2" and the counter is left at 2.
        /// </summary>
        private string GetTransformContentUniqueId()
        {
            var uniqueId = $"TransformContent{++_transformContentIndex}";

            while (_config.Report.Items.OfType<MatrixTransformAnalysisReportTransformContent>().Any(content => content.Id == uniqueId))
                uniqueId = $"TransformContent{++_transformContentIndex}";

            return uniqueId;
        }

        private string Format(double value, CultureInfo culture = null)
        {
            // Passing null formatting leaves the number format entirely to `FormatHelper`.
            return Format(null, value, culture);
        }

        private string Format(NumericalFormatting formatting, double value, CultureInfo culture = null)
        {
            return FormatHelper.Format(formatting, value, culture);
        }

        /// <summary>
        /// Sets a public property of this generator by name through reflection. Returns false
        /// instead of throwing when the property does not exist (`GetProperty` returns null), when
        /// it has no setter, or when the value has the wrong type.
        /// </summary>
        public bool SetProperty(string name, object value)
        {
            try
            {
                GetType().GetProperty(name).SetValue(this, value, null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// `zPositionIndex` is zero-based, but the layout's row and column lookups take one-based
        /// positions, so one is added before the lookup and one is subtracted from the row and
        /// column returned.
        /// </summary>
        protected SampleInfo GetSample(int containerIndex, int zPositionIndex)
        {
            return _layout.GetSampleAt(_layout.GetContainerIndexByPlateIndex(containerIndex), _layout.GetRowFromPos((uint)zPositionIndex + 1) - 1,
                _layout.GetColFromPos((uint)zPositionIndex + 1) - 1);
        }

        protected string GetSampleName(int zContainerIndex, int zPositionIndex)
        {
            var sampleInfo = GetSample(zContainerIndex, zPositionIndex);
            return GetSampleName(sampleInfo, zContainerIndex);
        }

        protected string GetSampleName(SampleInfo sampleInfo, int zContainerIndex)
        {
            // The name depends on whether plex containers are in use and on `_unknownSampleNames`,
            // not only on the sample.
            return _layout.GetSampleName(sampleInfo, zContainerIndex, _usePlexContainers, _unknownSampleNames);
        }

        /// <summary>
        /// The provider is a single shared instance, so it is cleared and reconfigured on each
        /// call. Any evaluator obtained earlier from it shares that state. Every variable listed is
        /// registered with a starting value of 0.
        /// </summary>
        private Evaluator CreateEvaluator(int zContainerNum, int zMatrixNum, List<string> variables = null)
        {
            _evaluatorProvider.Clear();
            // Evaluation context layouts and matrices are indexed from 1
            _evaluatorProvider.EvaluationContextContainer = zContainerNum + 1;
            _evaluatorProvider.EvaluationContextMatrix = zMatrixNum + 1;
            if (variables != null)
            {
                foreach (var v in variables)
                {
                    _evaluatorProvider.AddCurrentVariable(v, 0);
                }
            }
            return _evaluatorProvider.GetEvaluator(zContainerNum);
        }

        /// <summary>
        /// Same as the overload above, except that it does not set the evaluation context matrix.
        /// </summary>
        private Evaluator CreateEvaluator(int zContainerNum, IEnumerable<string> variables = null)
        {
            _evaluatorProvider.Clear();
            // Evaluation context layouts and matrices are indexed from 1
            _evaluatorProvider.EvaluationContextContainer = zContainerNum + 1;
            if (variables != null)
            {
                foreach (var v in variables)
                {
                    _evaluatorProvider.AddCurrentVariable(v, 0);
                }
            }
            return _evaluatorProvider.GetEvaluator(zContainerNum);
        }

        /// <summary>
        /// The label is first translated to invariant notation, and then each "{x}" is replaced by
        /// the value formatted in the invariant culture, so the number matches that notation.
        /// </summary>
        private string EvaluateLabelVariables(string label, double xValue, NumericalFormatting formatting)
        {
            //replace x value if it is present in label
            return ExpressionHelper.TranslateFromCurrentToInvariant(label).Replace("{x}", Format(formatting, xValue, CultureInfo.InvariantCulture));
        }
        private StockImageType? GetRuleLabelSymbol(MatrixTransformAnalysisMatrixRule rule)
        {
            // The symbol enum's integer value is used as an index into `_sampleLabelsImages`.
            // `None` and an unspecified symbol both give null.
            return rule.SymbolSpecified 
                && rule.Symbol != MatrixTransformAnalysisMatrixRuleSymbol.None ?
                _sampleLabelsImages[(int)rule.Symbol] : (StockImageType?)null;
        }
        private StockImageType? GetRuleLabelSymbol(ReportLabelRule rule)
        {
            return rule.SymbolSpecified
                && rule.Symbol != ReportLabelRuleSymbol.None ?
                _sampleLabelsImages[(int)rule.Symbol] : (StockImageType?)null;
        }
        /// <summary>
        /// Unlike the numeric overload, the value is inserted exactly as given, with no formatting.
        /// </summary>
        private string EvaluateLabelVariables(string label, string value)
        {
            //replace x value if it is present in label
            return ExpressionHelper.TranslateFromCurrentToInvariant(label).Replace("{x}", value);
        }

        /// <summary>
        /// Selects the matrices that belong in a given table. A matrix is dropped when its
        /// container settings explicitly exclude it from this kind of table, or when it is an empty
        /// field data matrix that may be excluded. It is kept only if `IsMatrixIncludedInTables`
        /// agrees and it is either unassigned or assigned to `tableId`. The result is then
        /// reordered so the field data matrix comes before or after the others.
        /// </summary>
        private Dictionary<string, MatrixInfo> GetMatricesForTable(string tableId, bool includeThumbPlot, bool isSampleTable, bool fieldDataPositionIsAfter, int zContainerNum)
        {
            Dictionary<string, MatrixInfo> matrices = new Dictionary<string, MatrixInfo>();
            foreach (KeyValuePair<string, MatrixInfo> matrixInfo in _matricesInfo)
            {
                var matrixReportContents = matrixInfo.Value.MatrixSetting.ReportContents;
                ContainerMatrixInfo info = matrixInfo.Value.GetContainerMatrixInfo(zContainerNum);
                // Check whether the matrix should be included
                if (isSampleTable && info.IncludeInSampleTablesSpecified && !info.IncludeInSampleTables)
                {
                    continue;
                }
                if (!isSampleTable && info.IncludeInMatrixTablesSpecified && !info.IncludeInMatrixTables)
                {
                    continue;
                }
                // include field data matrix only if it is not empty or do not exclude it if empty
                if (matrixInfo.Value.Type == assayMatrixType.FieldData && !IncludeFieldDataMatrix(matrixInfo))
                {
                    continue;
                }

                var assignedTables = isSampleTable ? matrixReportContents.SampleTableIds : matrixReportContents.MatrixTableIds;
                if (matrixInfo.Value.IsMatrixIncludedInTables(includeThumbPlot))
                {
                    // A null assignment list means the matrix goes into every table. Otherwise the
                    // comma-separated ids are compared exactly, without trimming, so "A,B" matches
                    // "B" but "A, B" does not.
                    if (assignedTables == null ||
                        assignedTables.Split(Convert.ToChar(",")).ToList().Contains(tableId))
                    {
                        matrices.Add(matrixInfo.Key, matrixInfo.Value);
                    }
                }
            }
            return matrices.ReorderFieldDataMatrix(fieldDataPositionIsAfter);
        }

        /// <summary>
        /// An explicit ExcludeIfEmpty of false always keeps the field data matrix. Otherwise it is
        /// kept only when field data exists and this matrix is not empty in it.
        /// </summary>
        private bool IncludeFieldDataMatrix(KeyValuePair<string, MatrixInfo> matrixInfo)
        {
            if (matrixInfo.Value.MatrixSetting.ReportContents.ExcludeIfEmptySpecified &&
                matrixInfo.Value.MatrixSetting.ReportContents.ExcludeIfEmpty == false)
            {
                return true;
            }

            if (this.Data.FieldData == null)
            {
                return false;
            }

            return !this.Data.FieldData.IsMatrixEmpty(matrixInfo.Value.Index);
        }

        #region Disposable

        /// <summary> 
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            // The flag makes repeated calls do nothing, so the provider is disposed only once.
            if (!_isDisposed)
            {
                GC.SuppressFinalize(this);
                DisposeCore();

                _isDisposed = true;
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="TableGenerator"/>.
        /// </summary>
        protected virtual void DisposeCore()
        {
            _evaluatorProvider?.Dispose();
        }

        #endregion Disposable

        /// <summary>
        /// Builds the validation table for one container. Header and column switches default to
        /// true when they are not specified, and the id gets the container prefix. The condition
        /// configuration is found by the unprefixed item id. All conditions are evaluated and
        /// logged even when the item is not included, in which case null is returned at the end.
        /// </summary>
        private ITableData GenerateValidationTable(Containers<double> pmc, int zContainerNum, MatrixTransformAnalysisReportValidationsTable item)
        {
            _logger.WriteCalculationLog("Starting validation.", AnalysisLoggerLevel.Summary);

            var validationTableData = new ValidationTableData
            {
                Id = AddPlateNumToId(item.Id, pmc, zContainerNum),
                SheetName = ReportElementMacrosHelper.ApplyMacros(item.SheetName, zContainerNum),
                IncludeDescription = !item.IncludeDescriptionSpecified || item.IncludeDescription,
                IncludeExpression = !item.IncludeExpressionSpecified || item.IncludeExpression,
                IncludeHeader = !item.IncludeHeaderSpecified || item.IncludeHeader,
                DescriptionColumnText = item.DescriptionText,
                ResultsColumnText = item.ResultsText,
                ResultColumnPosition = item.ResultsColumn,
                Title = ReportElementMacrosHelper.ApplyMacros(item.Title, zContainerNum)
            };

            var validationTableConfig = _config.ValidationTables?.FirstOrDefault(x => x.Id == item.Id);

            if (validationTableConfig == null) return null;
            foreach (var condition in validationTableConfig.Condition)
            {
                ValidationTableData.Row row;
                // Do not compute if the expression is null
                if (string.IsNullOrWhiteSpace(condition.Expression))
                {
                    // A blank expression is not evaluated. It gives a red-X row whose result text
                    // states that no expression was specified.
                    row = GetRow(validationTableConfig.Id, condition, "Validation expression not specified", 0, "");
                    validationTableData.Rows.Add(row);
                    continue;
                }

                _logger.WriteCalculationLog($"Starting {condition.Type.ToString().ToLower()} condition validation in matrix '{condition.MatrixId}'.", AnalysisLoggerLevel.Summary);
                row = CheckCondition(validationTableConfig.Id, condition, pmc, zContainerNum);

                _logger.WriteCalculationLog($"{condition.Type} condition validation finished.", AnalysisLoggerLevel.Summary);
                // `CheckCondition` returns null for a matrix that is not raw data, and that
                // condition then adds no row to the table.
                if (row != null)
                {
                    validationTableData.Rows.Add(row);
                }
            }

            _logger.WriteCalculationLog("Validation successful finished", AnalysisLoggerLevel.Summary);

            return item.Include ? validationTableData : null;
        }

        /// <summary>
        /// Evaluates one condition against its matrix. Only raw data matrices are supported, and
        /// any other type is logged and gives null. The evaluator registers "x" at 0. A Single
        /// condition is evaluated once with that value. Group and Position conditions first resolve
        /// their sample types, and an empty type list gives an error row without evaluating
        /// anything.
        /// </summary>
        private ValidationTableData.Row CheckCondition(string tableId, MatrixTransformAnalysisTableCondition condition, Containers<double> pmc, int zContainerNum)
        {
            var matrixInfo = _matricesInfo[condition.MatrixId];
            if (matrixInfo.Type != assayMatrixType.RawData)
            {
                _logger.WriteCalculationAndErrorLog($"Cannot perform {condition.Type} validation for Kinetics matrix '{condition.MatrixId}'.", AnalysisLoggerLevel.Summary);
                return null;
            }
            var evaluator = CreateEvaluator(zContainerNum, matrixInfo.Index, new List<string>() { "x" });

            if (condition.Type == MatrixTransformAnalysisTableConditionType.Single)
            {
                return CheckSingleCondition(tableId, condition, evaluator);
            }
            var types = condition.Types.ResolveSampleTypes(_layout, false).ToList();
            if (!types.Any()) return GetRow(tableId, condition, "Validation not evaluated for any sample types (None)", 0, "");

            switch (condition.Type)
            {
                case MatrixTransformAnalysisTableConditionType.Group:
                    return CheckGroupCondition(tableId, condition, zContainerNum, types, evaluator);
                case MatrixTransformAnalysisTableConditionType.Position:
                    return CheckPositionCondition(tableId, condition, pmc, zContainerNum, types, evaluator, matrixInfo);
                default:
                    // Any condition type other than Single, Group or Position reaches this point
                    // and throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Checks every group of each sample type in turn. Each group's sample name is evaluated to
        /// get x, and then the condition is evaluated with that x. The first group whose result is
        /// not clearly nonzero (absolute value 0.001 or less) gives a Fail row naming that group,
        /// and later groups are not checked. For example, for a type with groups 1 to 3 where group
        /// 2 evaluates to 0, the row names group 2 and group 3 is never evaluated.
        /// </summary>
        private ValidationTableData.Row CheckGroupCondition(string tableId,
            MatrixTransformAnalysisTableCondition condition, int zContainerNum, List<int> types, Evaluator evaluator)
        {
            double result = 0;
            var layout = _layout.GetCorrespondingContainer(zContainerNum);

            foreach (var type in types)
            {
                var lowestGroupNum = layout.LowestGroupNum(type);
                var highestGroupNum = layout.HighestGroupNum(type);
                // A type with no groups reports 0 as its lowest or highest group number and is
                // skipped.
                if (highestGroupNum == 0 || lowestGroupNum == 0) continue;

                for (int group = lowestGroupNum; group <= highestGroupNum; group++)
                {
                    var sampleName = _layout.SampleName(new SampleInfo(type, group));

                    // Checked per group before evaluation, so a syntax error gives an error row on
                    // the first group reached.
                    var errorMessage = evaluator.CheckForErrors(condition.Expression);
                    if (!string.IsNullOrWhiteSpace(errorMessage)) return GetRow(tableId, condition, errorMessage, 0, "");

                    double xValue;
                    try
                    {
                        xValue = evaluator.EvaluateAsDouble(sampleName);
                    }
                    catch (Exception)
                    {
                        // Since all sample types are checked and group number might not be existent, just continue without aborting.
                        // No value to show in the tooltip.
                        continue;
                    }

                    // NaN is returned when all replicates of the group are flagged. A row is
                    // returned with no error and result 0, which `GetRow` reports as Fail with no
                    // group name.
                    if (double.IsNaN(xValue))
                    {
                        _logger.WriteCalculationAndErrorLog($"Validation expression '{condition.Expression}' could not be evaluated for group {sampleName} because all replicates are flagged.", AnalysisLoggerLevel.Summary);
                        return GetRow(tableId, condition, "", 0, "");
                    }

                    evaluator.SetVariableValue("x", xValue);
                    result = evaluator.EvaluateAsDouble(condition.Expression);
                    var passed = Math.Abs(result) > 0.001;
                    _logger.WriteCalculationLog($"{sampleName}: X = {evaluator.EvaluateAsDouble("x")}, expression '{condition.Expression}' = {passed.ToString().ToLower()}.", AnalysisLoggerLevel.Detailed);

                    if (!passed) return GetRow(tableId, condition, "", result, sampleName);
                }
            }
            // `result` holds only the last evaluated group's value. If every group was skipped it
            // stays 0, and the row is then reported as Fail.
            return GetRow(tableId, condition, "", result);
        }

        /// <summary>
        /// Evaluates the condition at each position of the matrix for this container, using the
        /// first point's value as x. The expression is checked for errors once, before the loop.
        /// The first failing position gives a Fail row with its position id, and positions after it
        /// are not checked.
        /// </summary>
        private ValidationTableData.Row CheckPositionCondition(string tableId, MatrixTransformAnalysisTableCondition condition, Containers<double> pmc, int zContainerNum,
            ICollection<int> types, Evaluator evaluator, MatrixInfo matrixInfo)
        {
            double result = 0;
            var errorString = evaluator.CheckForErrors(condition.Expression);
            if (!string.IsNullOrWhiteSpace(errorString)) return GetRow(tableId, condition, errorString, 0, "");

            // The matrix is cast to a one-dimensional matrix here, since `CheckCondition` only
            // lets raw data matrices through.
            var matrix = (Matrix1D<double>)pmc[zContainerNum][matrixInfo.Index];
            for (int position = 0; position < matrix.Count; position++)
            {
                var positionData = matrix[position];
                var layoutPositionId = (uint)position + 1;
                var samplePosition = _layout.GetLayoutPosition(zContainerNum, position);

                // Positions are skipped when their sample type is not selected, when they have no
                // points, when the position or its first point is flagged, or when the first point
                // has no value.
                if (!types.Contains(samplePosition.TypeId) || !positionData.HasPoints || positionData.IsFlagged || positionData[0].IsFlagged || !positionData[0].HasValue) continue;

                evaluator.SetVariableValue("x", positionData[0].Value);
                errorString = EvaluatorHelper.EvaluateSafe(evaluator, condition.Expression, out result);
                if (!string.IsNullOrWhiteSpace(errorString)) return GetRow(tableId, condition, errorString, 0, "");

                // The layout position id is one-based, so position index 0 is looked up as 1.
                var positionId = _layout.GetPositionId(layoutPositionId);
                var passed = Math.Abs(result) > 0.001;
                _logger.WriteCalculationLog($"{positionId}: X = {evaluator.EvaluateAsDouble("x")}, expression '{condition.Expression}' = {passed.ToString().ToLower()}.", AnalysisLoggerLevel.Detailed);

                if (!passed) return GetRow(tableId, condition, "", result, positionId);
            }

            // As in the group check, if no position qualified, `result` is still 0 and the row is
            // reported as Fail.
            return GetRow(tableId, condition, "", result);
        }
        /// <summary>
        /// Evaluated once, with x still at the 0 it was registered with. An evaluation error string
        /// produces an error row.
        /// </summary>
        private ValidationTableData.Row CheckSingleCondition(string tableId,
            MatrixTransformAnalysisTableCondition condition, Evaluator evaluator)
        {
            var errorString = EvaluatorHelper.EvaluateSafe(evaluator, condition.Expression, out var result);
            return GetRow(tableId, condition, errorString, result);
        }

        /// <summary>
        /// Turns an evaluation outcome into a table row. A non-blank error message gives a red-X
        /// row that shows the message, and is also logged with table and condition context.
        /// Otherwise an absolute result below 0.001 gives a red Fail row, and any other result
        /// gives a blue-check Pass row. For example, 0.0005 fails and 1 passes. `elementName`
        /// appears only in the failure log.
        /// </summary>
        private ValidationTableData.Row GetRow(string tableId, MatrixTransformAnalysisTableCondition condition, string errorMessage,
            double result, string elementName = "")
        {
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                var errorWithContext = GetEvaluationAndValidationErrorMessage(tableId, condition.Description, condition.Expression, errorMessage);
                _logger.WriteCalculationAndErrorLog(errorWithContext, AnalysisLoggerLevel.Summary);

                return new ValidationTableData.Row
                {
                    Image = StockImageType.RedX,
                    Result = errorMessage,
                    Description = condition.Description,
                    Expression = string.IsNullOrWhiteSpace(condition.Expression)
                                ? "(Not specified)" : condition.Expression
                };
            }

            if (Math.Abs(result) < 0.001)
            {
                _logger.WriteCalculationLog($"Condition '{condition.Expression}' failed for {elementName}.", AnalysisLoggerLevel.Summary);
                return new ValidationTableData.Row
                {
                    Image = StockImageType.RedFail,
                    Result = "Fail",
                    Description = condition.Description,
                    Expression = condition.Expression
                };
            }
            _logger.WriteCalculationLog($"Condition '{condition.Expression}' pass.", AnalysisLoggerLevel.Summary);
            return new ValidationTableData.Row
            {
                Image = StockImageType.BlueCheck,
                Result = "Pass",
                Description = condition.Description,
                Expression = condition.Expression
            };
        }
    }
}
