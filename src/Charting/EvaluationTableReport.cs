/*
 * Builds the report table for one evaluation-table content entry. The constructor stores the
 * entry. The GenerateTableData override stamps a prefixed ID onto the entry's table data. It then
 * copies the header settings, title and rows into a new EvaluationTableData and yields it as a
 * single item.
 */
using System.Collections.Generic;
using System.Linq;

using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits;
using NormeRex.Data.Analysis;
using NormeRex.Data.Persistence;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;

using EvaluationTableData = NormeRex.Data.Report.EvaluationTableData;
using EvaluationTable = NormeRex.Analysis.Core.ReportContents.EvaluationTable;

namespace Charting
{
    class EvaluationTableReport : TransformContentGeneratorBase

    {
        /// <summary>
        /// The source content; its TableData is read on each generation and its Id is overwritten
        /// there.
        /// </summary>
        private readonly EvaluationTable entry;

        public EvaluationTableReport(
            IGeneratorContext context, ICalculationLoggerBase logger, TransformContentReportContent parentContent, EvaluationTable contententry, int contentIndex)
            : base(context, logger, parentContent, contentIndex)
        {
            this.entry = contententry;
        }

        protected override IEnumerable<ITableData> GenerateTableData(string resourceIdPrefix)
        {
            // The ID is written back onto the entry itself before copying, so the entry and the
            // output carry the same prefixed ID. A later call with another prefix replaces it.
            entry.TableData.Id = StringConcatenator2.JoinNoteText(resourceIdPrefix, entry.ID);
            EvaluationTableData evaluationTableData = new EvaluationTableData
            {
                Id = entry.TableData.Id,
                IncludeDescription = entry.TableData.IncludeDescription,
                IncludeExpression = entry.TableData.IncludeExpression,
                IncludeHeader = entry.TableData.IncludeHeader,
                HeaderDescription = entry.TableData.HeaderDescription,
                HeaderResults = entry.TableData.HeaderResults,
                Float = entry.TableData.Float,
                Title = entry.TableData.Title,
                DescriptionColumnIsBold = entry.TableData.DescriptionColumnIsBold,
                Rows = entry.TableData.Rows.Select(c => new EvaluationTableData.Row
                {
                    Description = c.Description,
                    Expression = c.Expression,
                    Result = c.Result,
                    IsError = c.IsError
                }).ToList(),
            };

            // When no alignment is set, the output keeps its type's default rather than copying a
            // null.
            if (entry.ElementAlignment != null)
                evaluationTableData.ElementAlignment = entry.ElementAlignment.Value;

            // Being an iterator, this method runs nothing, including the Id write above, until the
            // sequence is enumerated.
            yield return evaluationTableData;
        }
    }
}
