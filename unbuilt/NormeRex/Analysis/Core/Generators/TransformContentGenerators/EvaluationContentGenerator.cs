/*
 * Copies a prepared evaluation table into a fresh EvaluationTableData for the report, yielding
 * exactly one item per generation. The header flags, title, float setting and each row's
 * description, expression, result and error flag are copied field by field. Rows become new Row
 * objects, so the yielded data shares no row instances with the source.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

using EvaluationTable = NormeRex.Analysis.Core.ReportContents.EvaluationTable;

namespace NormeRex.Analysis.Core.Generators.TransformContentGenerators
{
    internal class EvaluationContentGenerator : TransformContentGeneratorBase
    {
        private readonly EvaluationTable _evaluationTable;

        public EvaluationContentGenerator(IGeneratorContext generatorContext, ICalculationLoggerBase logger, TransformContentReportContent contentItem, EvaluationTable evaluationTable, int zContainerNum)
            : base(generatorContext, logger, contentItem, zContainerNum)
        {
            _evaluationTable = evaluationTable;
        }

        protected override IEnumerable<ITableData> DoGenerate(string transformContentId)
        {
            // The composite id is also written back into the source table's data, so source and
            // copy carry the same id after each call. Because the id is rebuilt from ID each time,
            // repeated calls don't keep extending it.
            _evaluationTable.TableData.Id = transformContentId + _evaluationTable.ID;
            var tableData = new EvaluationTableData
            {
                Id = _evaluationTable.TableData.Id,
                IncludeDescription = _evaluationTable.TableData.IncludeDescription,
                IncludeExpression = _evaluationTable.TableData.IncludeExpression,
                IncludeHeader = _evaluationTable.TableData.IncludeHeader,
                HeaderDescription = _evaluationTable.TableData.HeaderDescription,
                HeaderResults = _evaluationTable.TableData.HeaderResults,
                Float = _evaluationTable.TableData.Float,
                Title = _evaluationTable.TableData.Title,
                DescriptionColumnIsBold = _evaluationTable.TableData.DescriptionColumnIsBold,
                Rows = _evaluationTable.TableData.Rows.Select(x => new EvaluationTableData.Row
                {
                    Description = x.Description,
                    Expression = x.Expression,
                    Result = x.Result,
                    IsError = x.IsError
                }).ToList()
            };

            // Alignment is copied only when one was set; otherwise the EvaluationTableData default
            // stays.
            if (_evaluationTable.ElementAlignment != null)
            {
                tableData.ElementAlignment = _evaluationTable.ElementAlignment.Value;
            }
            yield return tableData;
        }
    }
}
