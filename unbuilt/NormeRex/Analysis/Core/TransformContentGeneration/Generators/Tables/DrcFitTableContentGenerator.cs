/*
 * Builds the dose-response-curve fit table for one Z container as a SampleContent. The headers
 * come from the FitTable settings entries, and each row is keyed by the sample of a
 * DrcTransformData in that container. For each row, an evaluator is prepared with that sample's
 * custom variables, and DrcFitTableColumnBuilder turns each curve evaluation result into one cell.
 * A row may also get a highlight background. Nothing is produced when FitTable is null or empty.
 */
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.SampleTable;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;
using NormeRex.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal class DrcFitTableContentGenerator : IReportContentGenerator
    {
        private TransformReportGeneratorContext<DoseResponseCurvesSettings> Context { get; }
        private int ZContainerIndex { get; }

        public DrcFitTableContentGenerator(
            TransformReportGeneratorContext<DoseResponseCurvesSettings> context,
            int zContainerIndex)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            ZContainerIndex = zContainerIndex;
        }

        public IEnumerable<IReportContent> Generate(
            ICalculationLoggerBase logger,
            TransformContentItem contentItem)
        {
            // This check runs lazily, when the caller first enumerates the result.
            if (Context.TransformSettings.FitTable == null || !Context.TransformSettings.FitTable.Any())
            {
                yield break;
            }

            yield return BuildDilutionsCurveFitTable(logger, contentItem);
        }

        private IReportContent BuildDilutionsCurveFitTable(ICalculationLoggerBase logger, TransformContentItem transformContentItem)
        {
            // Icons are shown for any non-zero TableSampleIcons value. The default icon shape is
            // used only for ColorAndSymbol, and any other non-zero value shows icons with shape
            // None.
            var sampleContent = new SampleContent(transformContentItem.Id)
            {
                IncludeSampleIcons = (uint)Context.TransformSettings.TableSampleIcons > 0,
                SampleIconType = Context.TransformSettings.TableSampleIcons == TableSampleIcons.ColorAndSymbol
                    ? ShapeIconType.Default
                    : ShapeIconType.None
            };

            var columnHeaders = BuildDilutionsCurveFitTableHeaders();
            var sampleRows = BuildDilutionsCurveFitTableRows(logger);
            sampleContent.Headers.AddRange(columnHeaders);
            foreach (var sampleRow in sampleRows)
            {
                // Rows are keyed by SampleInfo, so a sample built twice keeps only its last row.
                sampleContent[sampleRow.Key] = sampleRow.Value;
            }

            return sampleContent;
        }

        private IEnumerable<SampleContent.SampleContentHeader> BuildDilutionsCurveFitTableHeaders()
        {
            // The header uses each entry's Description for both of its arguments. The cells of
            // each row are added in CurveEvaluationResults order, which the code does not tie to
            // this header order.
            return Context
                .TransformSettings
                .FitTable
                .Select(x => new SampleContent.SampleContentHeader(x.Description, x.Description));
        }

        private Dictionary<SampleInfo, SampleContent.SampleTableRow> BuildDilutionsCurveFitTableRows(
            ICalculationLoggerBase logger)
        {
            var sampleRows = new Dictionary<SampleInfo, SampleContent.SampleTableRow>();
            // The container filter runs before OfType, so only DRC transform data of this
            // container remain.
            var transformsData = Context
                .TransformSessionData
                .Where(x => x.ZContainerIndex == ZContainerIndex)
                .OfType<DrcTransformData>();
            foreach (var transformData in transformsData)
            {
                // The first transform data with no evaluation results ends the whole loop and
                // returns only the rows built so far; later transform data are not visited.
                if (!transformData.CurveEvaluationResults.Any())
                {
                    return sampleRows;
                }

                // Only the first sample group of each transform data produces a row.
                var sampleGroup = transformData.SampleData[0];
                BuildDilutionsCurveFitTableRow(logger, transformData, sampleGroup, sampleRows);
            }

            return sampleRows;
        }

        private void BuildDilutionsCurveFitTableRow(
            ICalculationLoggerBase logger,
            DrcTransformData transformData,
            SampleGroupInfo sampleGroup,
            Dictionary<SampleInfo, SampleContent.SampleTableRow> sampleRows)
        {
            var sampleColor = Context.SampleColorCollection.GetTableColor(sampleGroup.Sample);
            var sampleTableRow = new SampleContent.SampleTableRow() { SampleIconColor = sampleColor };
            // The row is stored before its cells are filled. The same object is then filled in
            // place, so the dictionary sees the cells.
            sampleRows[sampleGroup.Sample] = sampleTableRow;

            var evaluator = PrepareEvaluator(transformData, sampleGroup.Sample);
            var drcFitTableColumnBuilder = new DrcFitTableColumnBuilder(evaluator, logger);
            foreach (var curveEvaluationTableColumn in transformData.CurveEvaluationResults)
            {
                var builderResult = drcFitTableColumnBuilder.Build(curveEvaluationTableColumn);
                // Every highlighting cell overwrites the background, so the last highlight color
                // in column order wins.
                if (builderResult.IsRowHighlight)
                {
                    sampleTableRow.Background = builderResult.HighlightColor;
                }

                sampleTableRow.Columns.Add(builderResult.Column);
            }
        }

        private IContextualEvaluator PrepareEvaluator(DrcTransformData transformData, SampleInfo sampleInfo)
        {
            bool usePlexContainers = Context.ProcessorData.Measurements.UsePlexContainers;
            var sampleName = Context.ProcessorData.LayoutDetails.GetSampleName(
                sampleInfo,
                transformData.ZContainerIndex,
                usePlexContainers);
            var numberOfZContainers = Context.ProcessorData.Containers.Count;
            // With zero or one container, both the variable match and the evaluator use -1 instead
            // of the real index. For example, one container gives -1, and three containers at
            // index 2 give 2.
            var zIndex = numberOfZContainers <= 1 ? -1 : transformData.ZContainerIndex;
            var customVariables = transformData
                .EvaluationVariables
                .Where(v => string.Equals(v.SampleInfoName, sampleName) && v.ZContainerIndex == zIndex);
            var evaluator = Context.GetEvaluator(zIndex);
            // ToDictionary throws if the matched variables repeat a VariableName for this sample
            // and container.
            var sampleVariables = customVariables.ToDictionary(v => v.VariableName, v => v.Value);
            // WithVars returns the evaluator that is used from here on, so its result must be
            // kept.
            evaluator = evaluator.WithVars(sampleVariables);
            return evaluator;
        }
    }
}
