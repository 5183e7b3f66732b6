/*
 * Builds one sample table per container, starting from the session layout and ending with either
 * table data or a note. Each run logs the table settings and then builds row content from the
 * columns that have content. If rows exist, it may switch on ordering by a position column, then
 * filters the rows, orders them, caps their count and maps them into the table's data. An empty
 * build yields an empty table, and a filter that removes every row yields a text note describing
 * the filter. The current container number is stored in ZContainerNum first, and every later step
 * reads it.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    internal abstract class SampleTableGenerator2 : TableGeneratorBase
    {
        private readonly AnalysisSessionData analysisSessionData;
        private readonly SampleTableBase sampleTable;

        /// <summary>
        /// Only analysisSessionData is null-checked here; sampleTable is also handed to the base
        /// constructor.
        /// </summary>
        protected SampleTableGenerator2(IGeneratorContext generatorContext, AnalysisSessionData analysisSessionData, SampleTableBase sampleTable, bool reportableParameterQuery)
            : base(generatorContext, sampleTable, reportableParameterQuery)
        {
            if (analysisSessionData == null) throw new ArgumentNullException(nameof(analysisSessionData));

            this.analysisSessionData = analysisSessionData;
            this.sampleTable = sampleTable;
        }

        private AnalysisSessionData AnalysisSessionData => analysisSessionData;

        private SampleTableBase SampleTable => sampleTable;

        protected abstract IEnumerable<SampleTableColumnBase> GetColumns();

        /// <summary>
        /// As an iterator, nothing runs until the result is enumerated, and ZContainerNum must be
        /// set before any helper runs because they all read it.
        /// </summary>
        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            ZContainerNum = zContainerNum;

            var id = GetReportItemId(ZContainerNum);

            // Settings are logged before ValidatePositionColumn can turn ordering on, so the
            // logged order values are the ones from before that change.
            ApplyTableSettingsLogging();

            var tableColumns = GetColumns().ToArray();

            var sampleTableContent = GetSampleTableContent(tableColumns, id);

            if (sampleTableContent.Rows.Any())
            {
                var tableData = GetTableData(tableColumns, sampleTableContent, id);

                // Only the path with rows reaches this call; empty containers skip it.
                ClearLogsOnEveryFiveSamples();

                yield return tableData;
            }
            else
            {
                foreach (var tableData in GenerateEmptyPrivate(zContainerNum))
                {
                    yield return tableData;
                }
            }
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            yield return TableData.CreateEmpty<SampleTableData>(GetReportItemId(zContainerNum));
        }

        /// <summary>
        /// The position check must run before the sorter is built, because both work on the same
        /// SampleTable settings object. Filtering runs before ordering and limiting, so the row cap
        /// counts only rows that passed the filter.
        /// </summary>
        private ITableData GetTableData(SampleTableColumnBase[] sampleTableColumns, SampleTableContent sampleTableContent, string reportItemId)
        {
            ValidatePositionColumn(sampleTableColumns);

            var filterRowsBuilder = GetFilterRowsBuilder(sampleTableColumns);
            var sorter = GetSorter(sampleTableColumns);

            var content = filterRowsBuilder.ApplyFilter(sampleTableContent);

            if (!content.Rows.Any())
            {
                // No rows resulting from filtration
                return GetNoNotesData(reportItemId, filterRowsBuilder.DescribeFilter(sampleTableContent));
            }

            content = sorter.ApplyOrder(content);
            content = LimitRows(content);

            SampleTableData sampleTableData = CreateSampleTableData();
            ApplyThumbPlotSettings(sampleTableData);
            MapContent(sampleTableData, content);

            return sampleTableData;
        }

        /// <summary>
        /// Switches ordering on only for rack layouts that have a Position-type position column
        /// while ordering is off. The settings object is changed in place, so later containers find
        /// ordering already on. OrderByColumn is 1-based: a position column at array index 2 gives
        /// OrderByColumn 3.
        /// </summary>
        private void ValidatePositionColumn(SampleTableColumnBase[] sampleTableColumns)
        {
            var positionColumn = sampleTableColumns.OfType<PositionColumn>().FirstOrDefault(x => x.Type == PositionColumnType.Position);

            if (!GeneratorContext.GetIsRack() || positionColumn == null)
                return;

            var settings = SampleTable;

            if (settings.IsOrderEnabled)
                return;

            settings.Order = true;
            settings.OrderByColumn = Array.IndexOf(sampleTableColumns, positionColumn) + 1;
            settings.OrderByColumnSpecified = true;
        }

        /// <summary>
        /// Headers and rows are copied into new lists before the visible header names are logged.
        /// </summary>
        private void MapContent(SampleTableData sampleTableData, SampleTableContent content)
        {
            sampleTableData.ColumnHeaders = content.Headers.ToList();
            sampleTableData.Rows = content.Rows.ToList();

            LogColumnHeaders(sampleTableData);
        }

        /// <summary>
        /// Title and SheetName macros are expanded for the current container, so each container can
        /// get its own title and sheet name.
        /// </summary>
        private SampleTableData CreateSampleTableData()
        {
            return new SampleTableData
            {
                Id = GetReportItemId(ZContainerNum),
                Title = ReportElementMacrosHelper.ApplyMacros(SampleTable.Title, ZContainerNum),
                SheetName = ReportElementMacrosHelper.ApplyMacros(SampleTable.SheetName, ZContainerNum),
                RepOrientation = SampleTable.RepOrientation,
                ZContainerIndex = ZContainerNum,
                IncludeHeader = SampleTable.IncludeHeader
            };
        }

        /// <summary>
        /// Columns whose HasContent is false are left out of the build, so the header count logged
        /// below can be lower than the number of configured columns.
        /// </summary>
        private SampleTableContent GetSampleTableContent(SampleTableColumnBase[] sampleTableColumns, string reportItemId)
        {
            var logger = LogSummary("Data generation started");

            var columns = sampleTableColumns.Where(x => x.HasContent).ToArray();

            var rowEnumerator = GetSampleTableRowEnumerator();

            var contentBuilder = new SampleTableContentBuilder(GetColumnBuilderFactory(reportItemId, logger), columns, ZContainerNum);
            var content = contentBuilder.Build(rowEnumerator.Enumerate());

            logger.Write($"Data generation completed. Generated {content.Headers.Count} columns with {content.Rows.Count} rows");

            return content;
        }

        private SampleTableRowEnumerator GetSampleTableRowEnumerator()
        {
            return new SampleTableRowEnumerator(GeneratorContext.GetLayout(), ZContainerNum, SampleTable.Types);
        }

        /// <summary>
        /// The builders log through the "Data generation started" entry passed in here and share
        /// the report item id.
        /// </summary>
        private ColumnBuilderFactory GetColumnBuilderFactory(string reportItemId, ICalculationLoggerBase logger)
        {
            return new ColumnBuilderFactory(GeneratorContext, AnalysisSessionData.ReportContent, logger, reportItemId);
        }

        private void LogColumnHeaders(SampleTableData sampleTableData)
        {
            // Hidden headers are left out, and line breaks are flattened so that each name stays
            // on one line of the CSV.
            var includedColumns = sampleTableData.ColumnHeaders.Where(x => !x.IsHidden).Select(x => RemoveLineBreaks(x.HeaderName)).ToArray();
            var includedColumnsValue = CsvFormatter.ConvertToCsv(includedColumns, CultureHolder.Culture);

            var logger = LogSummary($"Included columns: {includedColumnsValue}");
        }

        /// <summary>
        /// A matrix is included when IncludeInSampleTables is unspecified or true and this table's
        /// Id appears in its comma-separated SampleTableIds. For example, an unspecified flag with
        /// ids "T1,T2" includes the matrix for table T2.
        /// </summary>
        protected override bool IsMatrixIncluded(IMatrixFacade matrix)
        {
            var rc = matrix.GetSettings().ReportContents;
            return (!rc.IncludeInSampleTablesSpecified || rc.IncludeInSampleTables) && CsvContains(rc.SampleTableIds, Id);
        }

        /// <summary>
        /// The note's id adds "_Note" to the report item id, so "S1" becomes "S1_Note".
        /// </summary>
        private ITableData GetNoNotesData(string id, string message)
        {
            return new TextData
            {
                Id = id + "_Note",
                Text = message,
                SheetName = SampleTable.SheetName
            };
        }

        /// <summary>
        /// Content is returned unchanged when limiting is off or the row count is below LimitRows.
        /// With LimitRows 10, 25 rows are cut to the first 10. Exactly 10 rows still passes through
        /// Take, which builds new content and writes the log entry.
        /// </summary>
        private SampleTableContent LimitRows(SampleTableContent content)
        {
            if (!SampleTable.IsLimitEnabled || content.Rows.Count < SampleTable.LimitRows)
                return content;

            var logger = LogSummary("Data limit process started");

            var rows = content.Rows.Take(SampleTable.LimitRows).ToArray();

            logger.Write($"Data limit process completed. Only the first {rows.Count()} samples are shown");

            return new SampleTableContent(content.Headers, rows);
        }

        /// <summary>
        /// The evaluator is scoped to the current container, so filter expressions are evaluated
        /// against that container's data.
        /// </summary>
        private FilterTransform GetFilterRowsBuilder(IReadOnlyList<SampleTableColumnBase> tableColumns)
        {
            return new FilterTransform(GeneratorContext, AnalysisSessionData, SampleTable, Logger, GetEvaluator().ForContainer(ZContainerNum), tableColumns);
        }

        private OrderTransform GetSorter(IReadOnlyList<SampleTableColumnBase> tableColumns)
        {
            return new OrderTransform(GeneratorContext, AnalysisSessionData, SampleTable, Logger, tableColumns);
        }

        /// <summary>
        /// Writes three groups of settings, in the order filter, order, limit, under one "Sample
        /// Table Settings" entry.
        /// </summary>
        private void ApplyTableSettingsLogging()
        {
            var logger = LogSummary("Sample Table Settings");

            LogFilterSettings(logger);
            LogOrderSettings(logger);
            LogLimitSettings(logger);
        }

        /// <summary>
        /// The messages are written through the logger that Write returns for the title, not
        /// through the outer logger.
        /// </summary>
        private void LogMessages(ICalculationLoggerBase logger, string title, IEnumerable<string> messages)
        {
            var titleLogger = logger.Write(title);
            LogMessages(titleLogger, messages);
        }

        private void LogMessages(ICalculationLoggerBase logger, IEnumerable<string> messages)
        {
            foreach (var message in messages)
            {
                var messageLogger = logger.Write(message);
            }
        }

        private void LogFilterSettings(ICalculationLoggerBase logger)
        {
            LogMessages(logger, "Filter Settings", GetFilterSettingsMessages());
        }

        /// <summary>
        /// When filtering is off, only the "Filter Enabled" line is produced.
        /// </summary>
        private IEnumerable<string> GetFilterSettingsMessages()
        {
            yield return $"Filter Enabled: {SampleTable.IsFilterEnabled}";

            if (!SampleTable.IsFilterEnabled)
                yield break;

            yield return $"Filter Rows By Column: {SampleTable.FilterRowsByColumn}";
            yield return $"Filter By Text: {FormatSettingStringValue(SampleTable.FilterRows)}";
            yield return $"Filter By Regular Expression: {FormatSettingStringValue(SampleTable.FilterRowsRegularExpression)}";
            yield return $"Filter By Numeric Expression: {FormatSettingStringValue(SampleTable.FilterRowsNumericExpression)}";
            yield return $"Filter Negate: {SampleTable.FilterNegate}";
            yield return $"Filter Column Hide: {SampleTable.FilterColumnHide}";
        }

        private void LogOrderSettings(ICalculationLoggerBase logger)
        {
            LogMessages(logger, "Order Settings", GetOrderSettingsMessages());
        }

        private IEnumerable<string> GetOrderSettingsMessages()
        {
            yield return $"Order Enabled: {SampleTable.IsOrderEnabled}";

            if (!SampleTable.IsOrderEnabled)
                yield break;

            yield return $"Order Column: {SampleTable.OrderByColumn}";
            // Any OrderBySequence other than Desc is logged as not descending.
            yield return $"Order Descending: {SampleTable.OrderBySequence == TableOrderBy.Desc}";
        }

        private void LogLimitSettings(ICalculationLoggerBase logger)
        {
            LogMessages(logger, "Limit Settings", GetLimitSettingsMessages());
        }

        private IEnumerable<string> GetLimitSettingsMessages()
        {
            // This log reads the Limit flag, while LimitRows checks IsLimitEnabled.
            yield return $"Limit Enabled: {SampleTable.Limit}";

            if (!SampleTable.Limit)
                yield break;

            yield return $"Limit Rows to Maximum Count: {SampleTable.LimitRows}";
        }

        private void ClearLogsOnEveryFiveSamples()
        {
            // The modulo test is true for containers 0, 5, 10 and so on. On those, a full garbage
            // collection is forced; nothing else in this method touches logs.
            if (ZContainerNum % 5 == 0)
            {
                GC.Collect();
            }
        }

        internal static string RemoveLineBreaks(string value)
        {
            // CRLF is replaced first so that each Windows line break becomes one space instead of
            // two: "a\r\nb" becomes "a b". A lone "\r" is left as it is.
            return value.Replace("\r\n", " ").Replace("\n", " ");
        }
    }
}
