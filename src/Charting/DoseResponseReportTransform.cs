/*
 * Builds one sample table of dose-response fit results for a single Z container, or no content at
 * all when no fit columns are configured. GenerateReportContents checks the fit table settings and
 * then asks ReportTablePercentageActivity for the table. That method takes headers from the fit
 * table descriptions and rows from GetTableBody. GetTableBody walks this container's DRC transform
 * data, and AddTableContentRow turns each item's curve evaluation results into columns through a
 * SampleReportBuilder. That builder uses a per-sample evaluator made by GetCustomEvaluator. Every
 * step reads the shared Context, which the constructor requires to be non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;
using SampleInfo = NormeRex.Data.Layout.LayoutDetails.SampleInfo;
using SampleTableRow = NormeRex.Analysis.Core.ReportContents.SampleContent.SampleTableRow;

namespace Charting
{
    internal class DoseResponseReportTransform : IReportContentGenerator
    {
        #region Construction and instance variables

        private readonly TransformReportGenerator<DoseResponseCurvesSettings> m_Context;
        /// <summary>
        /// Selects which transform data are rendered; each item's ZContainerIndex is compared to it
        /// for equality.
        /// </summary>
        private readonly int m_ZContainerIndex;

        public DoseResponseReportTransform(TransformReportGenerator<DoseResponseCurvesSettings> context, int zContainerIndex)
        {
            m_Context         = context ?? throw new ArgumentNullException(nameof(context));
            m_ZContainerIndex = zContainerIndex;
        }

        private TransformReportGenerator<DoseResponseCurvesSettings> Context => m_Context;

        private int ZContainerIndex => m_ZContainerIndex;

        #endregion

        #region Interface methods

        public IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase calculationLogger, TransformContentItem content)
        {
            // A null or empty fit table gives an empty sequence, so no header-only table is
            // produced.
            if (Context.TransformSettings.FitTable == null || !Context.TransformSettings.FitTable.Any())
                yield break;
            yield return ReportTablePercentageActivity(calculationLogger, content);
        }

        #endregion

        #region Private methods

        private IReportContent ReportTablePercentageActivity(ICalculationLoggerBase calculationLogger, TransformContentItem content)
        {
            // Icons appear unless the setting is NotShown; only ShowAsCircle gives a circle shape,
            // and any other shown value gives None.
            var sampleContent = new SampleContent(content.Id)
            {
                IncludeSampleIcons = Context.TransformSettings.TableSampleIcons != TableSampleIcons.NotShown,
                SampleIconType     = Context.TransformSettings.TableSampleIcons == TableSampleIcons.ShowAsCircle ? ShapeIconType.Circle : ShapeIconType.None
            };

            var headers   = GetHeadersTablePercentageActivity();
            var tableBody = GetTableBody(calculationLogger);
            sampleContent.Headers.AddRange(headers);
            // Rows go in through the indexer keyed by sample, so their order follows the
            // dictionary's enumeration.
            foreach (var sampleTableRow in tableBody)
                sampleContent[sampleTableRow.Key] = sampleTableRow.Value;

            return sampleContent;
        }

        private IEnumerable<SampleContent.SampleContentHeader> GetHeadersTablePercentageActivity()
        {
            return Context.TransformSettings.FitTable.Select(f => new SampleContent.SampleContentHeader(f.Description, f.Description));
        }

        private Dictionary<SampleInfo, SampleTableRow> GetTableBody(ICalculationLoggerBase calculationLogger)
        {
            var tableContent = new Dictionary<SampleInfo, SampleTableRow>();
            foreach (var transformData in Context.TransformSessionData.Where(f => f.ZContainerIndex == ZContainerIndex).OfType<DrcTransformData>())
            {
                // An empty result set skips only this item; later items still get their rows.
                if (transformData.CurveEvaluationResults.Any() == false)
                    continue;
                // Only the first entry of SampleData keys the row; any further entries are ignored
                // here.
                var sampleInfo = transformData.SampleData[0];
                AddTableContentRow(calculationLogger, transformData, sampleInfo, tableContent);
            }
            return tableContent;
        }

        private void AddTableContentRow(ICalculationLoggerBase calculationLogger, DrcTransformData transformData, SampleGroupInfo sampleGroupInfo, Dictionary<SampleInfo, SampleTableRow> tableContent)
        {
            var tableColor = Context.SampleColors.GetTableColor(sampleGroupInfo.Sample);
            var tableRow   = new SampleTableRow
            {
                SampleIconColor = tableColor
            };
            // The row is stored before its columns are filled, and a later item for the same
            // sample replaces it through the indexer.
            tableContent[sampleGroupInfo.Sample] = tableRow;
            var customEvaluator     = GetCustomEvaluator(transformData, sampleGroupInfo.Sample);
            var sampleReportBuilder = new SampleReportBuilder(customEvaluator, calculationLogger);

            foreach (var fitTableValue in transformData.CurveEvaluationResults)
            {
                var rowColumn = sampleReportBuilder.BuildSampleContent(fitTableValue);
                if (rowColumn.IsRowHighlight)
                    tableRow.Background = rowColumn.HighlightColor;
                // Column positions follow CurveEvaluationResults order, while headers follow
                // FitTable order.
                tableRow.Columns.Add(rowColumn.Column);
            }
        }

        private IContextualEvaluator GetCustomEvaluator(DrcTransformData transformData, SampleInfo sampleInfo)
        {
            var hasMultiplexContainers = Context.ProcessorData.Measurements.UsePlexContainers;
            var sampleName             = Context.ProcessorData.LayoutDetails.GetSampleName(sampleInfo, transformData.ZContainerIndex, hasMultiplexContainers, Context.ProcessorData.UnknownSampleNames);
            // With only one container, -1 is used both for the evaluator and for filtering
            // variables. For example, with one container and an item index of 0, z is -1, so only
            // variables stored with index -1 match.
            var z                      = Context.ProcessorData.Containers.Count > 1 ? transformData.ZContainerIndex : -1;
            // Names are compared with ordinal string equality, and ToDictionary throws if two
            // matching variables share a VariableName.
            return Context.CreateContainerEvaluator(z).WithVars(transformData.EvaluationVariables.Where(v => string.Equals(v.SampleInfoName, sampleName) && v.ZContainerIndex == z).ToDictionary(k => k.VariableName, v => v.Value));
        }

        #endregion
    }
}
