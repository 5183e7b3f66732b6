/*
 * Builds one sample table per Z container. A derived class supplies the columns,
 * SampleTableContentBuilder turns the layout's rows for that container into headers and rows, and
 * the result then goes through rack ordering, filtering, ordering and a row limit before it is
 * copied into a SampleTableData. ZContainerNum is set at the start of GeneratePrivate and read by
 * the helper methods, so they only give sensible results after that assignment. Settings, steps
 * and outcomes go to the calculation log. When no rows are built, an empty table is returned
 * instead, and when the filter removes every row a text note is returned instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;
using NormeRex.Types;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.LayoutRendering;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits;
using NormeRex.PlugIns.Fitting;
using NormeRex.Analysis.CellEvaluation;


namespace NormeRex.Analysis.Core.Generators
{
    internal abstract class SampleTableGeneratorBase : TableGeneratorBase
    {
        /// <summary>
        /// Throws ArgumentNullException for a null session data, so AnalysisSessionData is never
        /// null afterwards. The report item is kept as SampleTable, and its order settings may
        /// later be changed by rack ordering.
        /// </summary>
        protected SampleTableGeneratorBase(IGeneratorContext context, AnalysisSessionData analysisSessionData, SampleTableBase reportItem, bool evaluateIfExcluded)
            : base(context, reportItem, evaluateIfExcluded)
        {
            AnalysisSessionData = analysisSessionData ?? throw new ArgumentNullException(nameof(analysisSessionData));
            SampleTable = reportItem;
        }

        /// <summary>
        /// This is an iterator, so nothing here runs until the caller enumerates the result. It
        /// yields exactly one item: an empty table when the builder produced no rows, otherwise a
        /// table or a filter note.
        /// </summary>
        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            ZContainerNum = zContainerNum;
            var sampleTableDataId = GetReportItemId(ZContainerNum);

            // This runs before rack ordering, so the logged order settings are the ones
            // configured, not any ordering switched on automatically later.
            LogTableSettings();

            // The columns are materialized once so that content building, filtering, ordering and
            // the Array.IndexOf lookup in rack ordering all see the same column instances.
            var columns = EnumerateColumns().ToArray();
            var sampleTableContent = GetSampleTableContent(columns, sampleTableDataId);

            if (!sampleTableContent.Rows.Any())
            {
                foreach (var item in GenerateEmptyPrivate(zContainerNum))
                    yield return item;
            }
            else
            {
                var sampleTableData = GetTableData(columns, sampleTableContent, sampleTableDataId);

                // Runs only after a non-empty table has been generated, so an empty container
                // never triggers a collection.
                DoMemoryCleanup();

                yield return sampleTableData;
            }
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            yield return TableData.CreateEmpty<SampleTableData>(GetReportItemId(zContainerNum));
        }

        /// <summary>
        /// The steps run in a fixed order: filter, then order, then limit. The limit therefore
        /// keeps the first rows of the sorted result, not of the raw layout order.
        /// </summary>
        private ITableData GetTableData(SampleTableColumnBase[] columns, SampleTableContent sampleTableContent, string sampleTableDataId)
        {
            // This must run before the orderer is built, because it can switch ordering on in the
            // SampleTable settings that the orderer reads.
            ApplyRackRowOrderingIfShould(columns);

            var filterer = GetFilter(columns);
            var orderer = GetOrderer(columns);

            var filteredContent = filterer.Filter(sampleTableContent);
            if (!filteredContent.Rows.Any())
            {
                // Instead of an empty table, a text element carrying the filter's own explanation
                // is returned.
                return GetFilterErrorElement(sampleTableDataId, filterer.GetFilterError(sampleTableContent));
            }

            filteredContent = orderer.Order(filteredContent);

            filteredContent = GetLimitedContent(filteredContent);

            var sampleTableData = GetEmptySampleTableData();

            ApplyThumbPlotSettings(sampleTableData);
            ApplySampleTableContent(sampleTableData, filteredContent);

            return sampleTableData;
        }

        private void ApplyRackRowOrderingIfShould(SampleTableColumnBase[] columns)
        {
            // Only the first reference-type position column counts. Other position column types
            // never trigger rack ordering.
            var rackTubePosition = columns.OfType<PositionColumn>()
                .FirstOrDefault(c => c.Type == PositionColumnType.Reference);

            // Ordering is forced only for rack layouts and only when the user has not already
            // enabled ordering, so an explicit user order is left alone.
            if (GeneratorContext.GetIsRack() && rackTubePosition != null && !SampleTable.IsOrderEnabled)
            {
                SampleTable.Order = true;
                // OrderByColumn is 1-based: a position column at array index 2 gives OrderByColumn
                // 3.
                SampleTable.OrderByColumn = Array.IndexOf(columns, rackTubePosition) + 1;
                SampleTable.OrderByColumnSpecified = true;
            }
        }

        private void ApplySampleTableContent(SampleTableData sampleTableData, SampleTableContent orderedContent)
        {
            sampleTableData.ColumnHeaders = orderedContent.Headers.ToList();
            sampleTableData.Rows = orderedContent.Rows.ToList();
            LogIncludedColumns(sampleTableData);
        }

        private SampleTableData GetEmptySampleTableData() =>
            new SampleTableData
            {
                Id = GetReportItemId(ZContainerNum),
                Title = SampleTable.Title.ApplyMacros(ZContainerNum),
                SheetName = SampleTable.SheetName.ApplyMacros(ZContainerNum),
                RepOrientation = (RepOrientation)SampleTable.RepOrientation,
                ZContainerIndex = ZContainerNum,
                IncludeHeader = SampleTable.IncludeHeader,
                // The sample and position columns stand among the table's own columns.
                SampleColumnName = null,
                PositionsColumnName = null
            };

        private SampleTableContent GetSampleTableContent(SampleTableColumnBase[] columns, string sampleTableDataId)
        {
            var sampleTableLogger = LogSummary("Data generation started");

            // Columns without content are not passed to the builder, so they get no header and no
            // cells.
            var includedColumns = columns.Where(x => x.HasContent).ToArray();
            var rowEnumerator = CreateSampleTableRowEnumerator();

            var content = new SampleTableContentBuilder(
                    CreateColumnFactory(sampleTableDataId, sampleTableLogger),
                    includedColumns, ZContainerNum)
                .Build(rowEnumerator.Enumerate());

            sampleTableLogger.Write(
                $"Data generation completed. Generated " +
                $"{content.Headers.Count} columns with " +
                $"{content.Rows.Count} rows");


            return content;
        }

        private SampleTableRowEnumerator CreateSampleTableRowEnumerator() => new SampleTableRowEnumerator(
            GeneratorContext.GetLayout(), ZContainerNum, SampleTable.Types);

        private ColumnBuilderFactory CreateColumnFactory(string reportItemId, ICalculationLoggerBase logger) => new ColumnBuilderFactory(
            GeneratorContext,
            AnalysisSessionData.ReportContent,
            logger,
            reportItemId);

        private void LogIncludedColumns(SampleTableData table)
        {
            // Hidden headers are left out of the log, and line breaks in header names are
            // flattened so each name stays within one CSV field.
            var headers = table.ColumnHeaders.Where(x => !x.IsHidden).Select(x => SanitizeForCsvColumn(x.HeaderName));
            var csvHeaders = CsvFormatter.ConvertToCsv(headers);
            LogSummary("Included columns: " + csvHeaders);
        }

        /// <summary>
        /// A matrix is used when its include flag was never specified or is set to true, and
        /// CsvContains also finds this table's Id in its SampleTableIds.
        /// </summary>
        protected override bool IsMatrixIncluded(IMatrixFacade matrix)
        {
            var reportContents = matrix.GetSettings().ReportContents;

            return
                (reportContents.IncludeInSampleTablesSpecified == false || reportContents.IncludeInSampleTables) &&
                CsvContains(reportContents.SampleTableIds, Id);
        }

        private ITableData GetFilterErrorElement(string reportId, string errorMessage)
        {
            // The note's Id is the table id with "_Note" appended, so an id "T1" gives "T1_Note".
            return new TextData
            {
                Id = reportId + "_Note",
                Text = errorMessage,
                SheetName = SampleTable.SheetName.ApplyMacros(ZContainerNum)
            };
        }

        private SampleTableContent GetLimitedContent(SampleTableContent content)
        {
            // The content comes back unchanged when limiting is off or there are fewer rows than
            // LimitRows. At exactly LimitRows rows the limit step still runs, keeps every row and
            // logs the message.
            if (!SampleTable.IsLimitEnabled || content.Rows.Count < SampleTable.LimitRows)
            {
                return content;
            }

            var sampleTableLogger = LogSummary("Data limit process started");

            var rows = content.Rows.Take(SampleTable.LimitRows).ToArray();

            sampleTableLogger.Write(
                $"Data limit process completed. Only the first {rows.Length} samples are shown");

            return new SampleTableContent(content.Headers, rows);
        }

        private SampleTableFilterEngine GetFilter(IReadOnlyList<SampleTableColumnBase> columns) =>
            new SampleTableFilterEngine(GeneratorContext, AnalysisSessionData, SampleTable, Logger, GetEvaluator().ForContainer(ZContainerNum), columns);

        private SampleTableOrderEngine GetOrderer(IReadOnlyList<SampleTableColumnBase> columns) =>
            new SampleTableOrderEngine(GeneratorContext, AnalysisSessionData, SampleTable, Logger, columns);

        private void LogTableSettings()
        {
            var logger = LogSummary("Sample Table Settings");
            LogFilterSettings(logger);
            LogOrderSettings(logger);
            LogLimitSettings(logger);
        }

        /// <summary>
        /// The header line becomes a child logger, so each setting is written nested beneath it.
        /// </summary>
        private void LogSettings(ICalculationLoggerBase logger, string header, IEnumerable<string> settings)
        {
            var headerLogger = logger.Write(header);
            LogSettings(headerLogger, settings);
        }

        private void LogSettings(ICalculationLoggerBase logger, IEnumerable<string> settings)
        {
            foreach (var setting in settings)
            {
                logger.Write(setting);
            }
        }

        private void LogFilterSettings(ICalculationLoggerBase logger)
        {
            LogSettings(logger, "Filter Settings", EnumerateFilterSettings());
        }

        /// <summary>
        /// When filtering is off, only the enabled line is logged. The text settings are passed
        /// through FormatSettingStringValue before they are written.
        /// </summary>
        private IEnumerable<string> EnumerateFilterSettings()
        {
            yield return $"Filter Enabled: {SampleTable.IsFilterEnabled}";

            if (!SampleTable.IsFilterEnabled)
            {
                yield break;
            }

            yield return $"Filter Rows By Column: {SampleTable.FilterRowsByColumn}";
            yield return $"Filter By Text: {FormatSettingStringValue(SampleTable.FilterRows)}";
            yield return $"Filter By Regular Expression: {FormatSettingStringValue(SampleTable.FilterRowsRegularExpression)}";
            yield return $"Filter By Numeric Expression: {FormatSettingStringValue(SampleTable.FilterRowsNumericExpression)}";
            yield return $"Filter Negate: {SampleTable.FilterNegate}";
            yield return $"Filter Column Hide: {SampleTable.FilterColumnHide}";
        }

        private void LogOrderSettings(ICalculationLoggerBase logger)
        {
            LogSettings(logger, "Order Settings", EnumerateOrderSettings());
        }

        private IEnumerable<string> EnumerateOrderSettings()
        {
            yield return $"Order Enabled: {SampleTable.IsOrderEnabled}";

            if (!SampleTable.IsOrderEnabled)
            {
                yield break;
            }

            yield return $"Order Column: {SampleTable.OrderByColumn}";
            yield return $"Order Descending: {SampleTable.OrderBySequence == TableOrderBy.Descending}";
        }

        private void LogLimitSettings(ICalculationLoggerBase logger)
        {
            LogSettings(logger, "Limit Settings", EnumerateLimitSettings());
        }

        private IEnumerable<string> EnumerateLimitSettings()
        {
            yield return $"Limit Enabled: {SampleTable.Limit}";

            if (!SampleTable.Limit)
            {
                yield break;
            }
            yield return $"Limit Rows to Maximum Count: {SampleTable.LimitRows}";
        }

        /// <summary>
        /// Supplies the table's columns in display order. The position of the reference position
        /// column in this sequence sets the automatic rack order column.
        /// </summary>
        protected abstract IEnumerable<SampleTableColumnBase> EnumerateColumns();

        /// <summary>
        /// Containers 0, 5, 10 and so on satisfy the modulo test, so a forced collection follows
        /// every fifth container, starting with the first.
        /// </summary>
        private void DoMemoryCleanup()
        {
            //clean up garbage every 5 containers processed
            if (ZContainerNum % 5 == 0)
            {
                GC.Collect();
            }
        }

        internal static string SanitizeForCsvColumn(string value)
        {
            // CRLF is replaced before LF so that "A\r\nB" becomes "A B" rather than keeping a
            // stray carriage return. A lone "\r" is left as it is.
            return value.Replace("\r\n", " ").Replace("\n", " ");
        }

        private AnalysisSessionData AnalysisSessionData { get; }
        private SampleTableBase SampleTable { get; }
    }
}
