/*
 * Builds sample tables for one transform content item and z container by finding the matching
 * curve data tables in the session's report content and running a CurveDataTableBuilder on each.
 * All builders share one ColumnBuilderContext over the whole report content. Each built table has
 * its id prefixed with the transform content id before it is yielded.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.Analysis.Core.Generators.TransformContentGenerators
{
    internal class SampleTableDataGenerator : TransformContentGeneratorBase
    {
        public SampleTableDataGenerator(AnalysisSessionData analysisSessionData, IGeneratorContext generatorContext, ICalculationLoggerBase logger, TransformContentReportContent contentItem, int zContainerNum)
            : base(generatorContext, logger, contentItem, zContainerNum)
        {
            // Session data is required: null throws ArgumentNullException at construction rather
            // than failing later during generation.
            AnalysisSessionData = analysisSessionData ?? throw new System.ArgumentNullException(nameof(analysisSessionData));
        }

        private AnalysisSessionData AnalysisSessionData { get; }

        protected override IEnumerable<ITableData> DoGenerate(string transformContentId)
        {
            // A match needs the same ItemId, a ZPlateIndex equal to this generator's container
            // number, and must be a CurveDataTable instance. When nothing matches, nothing is
            // yielded.
            var contents = AnalysisSessionData.ReportContent
                .Where(x => x.ID == ReportTransformContent.ItemId && x.ZPlateIndex == ZContainerNum && x is Core.ReportContents.CurveDataTable)
                .ToList();

            var builderContext = new ColumnBuilderContext(Context, AnalysisSessionData.ReportContent, Log, ReportTransformContent.ItemId);

            for (var contentIndex = 0; contentIndex < contents.Count; contentIndex++)
            {
                var table = GenerateCurveDataTable(builderContext, ReportTransformContent, contents[contentIndex] as Core.ReportContents.CurveDataTable);
                // Index -1 marks a single table, which gets no suffix; with several tables,
                // suffixes keep the ids apart. For example, transform id "T1" and built id "X"
                // give "T1XTable0" and "T1XTable1".
                var index = contents.Count > 1 ? contentIndex : -1;
                SetUniqueId(table, transformContentId, index);
                yield return table;
            }
        }

        /// <summary>
        /// A null table is left unchanged here and is still yielded by the caller.
        /// </summary>
        private void SetUniqueId(SampleTableData table, string transformContentId, int index)
        {
            if (table == null)
            {
                return;
            }

            var extra = index > -1 ? $"Table{index}" : "";
            table.Id = transformContentId + table.Id + extra;
        }

        private SampleTableData GenerateCurveDataTable(ColumnBuilderContext columnBuilderContext, TransformContentReportContent contentItem, Core.ReportContents.CurveDataTable curveDataTable)
        {
            var builder = new CurveDataTableBuilder(Context.AnalysisDependencies, columnBuilderContext, curveDataTable, contentItem);
            return builder.Build();
        }
    }

}
