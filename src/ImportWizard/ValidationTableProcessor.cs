/*
 * Resolves the validation table and the report item that an evaluation placeholder refers to, by
 * matching exp.TableId against the current analysis. It then hands both to a
 * ValidationTableRowBuilder, which rewrites the table row.
 */
using System;
using System.Linq;
using NormeRex.Analysis.Core;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace ImportWizard
{
    internal class ValidationTableProcessor
    {
        public ValidationTableProcessor(IProcessorData processorData, ConditionValidator validator)
        {
            ProcessorData = processorData ?? throw new ArgumentNullException("processorData");
            Validator = validator ?? throw new ArgumentNullException("validator");
        }

        private IProcessorData ProcessorData { get; }

        private MatrixTransformAnalysis Analysis => ProcessorData.MatrixTransformAnalysis;

        private ConditionValidator Validator { get; }

        public void ProcessValidation(GroupTable tableData, EvaluationResultsExpression exp)
        {
            var calc = Analysis;
            // An unmatched id yields null. A null validation table just leaves the row untouched,
            // while a null report makes the builder's constructor throw ArgumentNullException.
            var validationTable = calc.ValidationTables.FirstOrDefault(t => t.Id == exp.TableId);
            var report = calc.Report.Items.OfType<ValidationsTableReport>().FirstOrDefault(r => r.Id == exp.TableId);
            
            var set = new ValidationTableRowBuilder(Validator, validationTable, report);
            set.ApplyCondition(tableData, exp);
        }
    }
}
