/*
 * Turns each sample-table entry in an analysis session's report content into table data for a
 * named transform result, yielding the tables lazily. GenerateTableData picks out those entries
 * and builds one shared column-builder context. It then has a CurveDataTableReportBuilder create
 * each table and renames the table's Id with the result name, adding a per-table suffix only when
 * there are two or more tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    class SampleTableReportGenerator : TransformContentGeneratorBase
    {
        private readonly AnalysisSessionData analysisSessionData;

        public SampleTableReportGenerator(AnalysisSessionData analysisSessionData, IGeneratorContext context,
            ICalculationLoggerBase log, TransformContentReportContent headerReportContent, int itemId)
            : base(context, log, headerReportContent, itemId)
        {
            // Failing here surfaces a missing session at construction rather than during later,
            // deferred enumeration.
            if (analysisSessionData == null)
                throw new ArgumentNullException("analysisSessionData");

            this.analysisSessionData = analysisSessionData;
        }

        private AnalysisSessionData AnalysisSessionData { get { return analysisSessionData; } }

        #region Overrides

        protected override IEnumerable<ITableData> GenerateTableData(string resultName)
        {
            // ToList fixes the matches so Count can decide below whether tables need
            // distinguishing suffixes.
            var tablesContents = AnalysisSessionData.ReportContent.Where(reportContent => reportContent is SampleTableReportContent).ToList();
            // The context receives the session's full report content, not only the filtered
            // sample-table entries, and is reused for every table.
            var columnBuilderContext = new NormeRex.Analysis.SampleTable.ColumnBuilderContext(Context, AnalysisSessionData.ReportContent, Log, ReportTransformContent.ItemId);

            for (int tableIndex = 0; tableIndex < tablesContents.Count; tableIndex++)
            {
                var table = CreateSampleTable(columnBuilderContext, ReportTransformContent, ReportContentHelper.ToCurveDataReportContent(tablesContents[tableIndex]));

                // With one table, -1 suppresses the suffix; with three, indices 0, 1 and 2 yield
                // Table0, Table1 and Table2.
                int currentTableIndex = tablesContents.Count < 2 ? -1 : tableIndex;
                UpdateReportDataTableId(table, resultName, currentTableIndex);

                yield return table;
            }
        }

        #endregion

        #region Private Methods

        private void UpdateReportDataTableId(SampleTableData resultTable, string resultName, int tableIndex)
        {
            // A null table is left as is and still yielded by GenerateTableData.
            if (resultTable == null)
                return;

            string tableName = tableIndex > -1 ? string.Format("Table{0}", tableIndex) : "";
            // The new Id joins the result name, the builder-assigned Id and the suffix, which is
            // empty for a lone table.
            resultTable.Id = CurveFitSupport.ThreeStringConcatenator.Concat(resultName, resultTable.Id, tableName);
        }

        private SampleTableData CreateSampleTable(NormeRex.Analysis.SampleTable.ColumnBuilderContext context, TransformContentReportContent reportContent, CurveDataReportContent table)
        {
            CurveDataTableReportBuilder builder = new CurveDataTableReportBuilder(Context.AnalysisDependencies, context, table, reportContent);
            return builder.CreateSampleTableData();
        }

        #endregion
    }
}
