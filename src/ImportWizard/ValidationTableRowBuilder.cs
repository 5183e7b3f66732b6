/*
 * Replaces the placeholder row of a validation group table with the outcome of one validation
 * condition. ApplyCondition first stores the table and the placeholder, which every later helper
 * reads. It then takes the condition at the placeholder's ZExpressionIndex and the first row whose
 * result cell holds the placeholder text. The validator's result sets that cell's text and icon
 * and the row's background colour. When the report asks for failure details, it also adds a Failed
 * Samples column to both the header and the row.
 */
using System;
using System.Linq;
using NormeRex.Analysis.Core;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.ReportConverter;
using NormeRex.Data.Xml;

namespace ImportWizard
{
    internal class ValidationTableRowBuilder
    {
        public ValidationTableRowBuilder(ConditionValidator validator, ValidationTable validationTable, ValidationsTableReport reportItem)
        {
            Validator = validator;
            ValidationTable = validationTable;
            ReportItem = reportItem ?? throw new ArgumentNullException("reportItem");

            // The result cell is on the right only when ResultsColumn is specified and is not
            // Left; otherwise it is the left one.
            IsResultLeftColumn = !ReportItem.ResultsColumnSpecified ||
                                  ReportItem.ResultsColumn == TableResultsColumn.Left;
        }

        private ConditionValidator Validator { get; }

        private ValidationTable ValidationTable { get; }

        private ValidationsTableReport ReportItem { get; }

        private GroupTable Table { get; set; }
        
        private EvaluationResultsExpression Placeholder { get; set; }
        
        private ValidationTableCondition OriginalCondition { get; set; }

        private bool IsResultLeftColumn { get; }

        public void ApplyCondition(GroupTable tableData, EvaluationResultsExpression exp)
        {
            Table = tableData;
            Placeholder = exp;

            OriginalCondition = GetOriginalConditionAtIndex();
            // A missing validation table, an index past the end of the condition list, or no
            // matching row all leave the table unchanged.
            if (OriginalCondition == null)
                return;
            
            var tableRow = GetTemplateTableRow();
            if (tableRow == null)
                return;
            
            ConvertRow(tableRow);
        }
        
        private ValidationTableCondition GetOriginalConditionAtIndex()
        {
            return ValidationTable?.Condition.ElementAtOrDefault(Placeholder.ZExpressionIndex);
        }
        
        private TableRow GetTemplateTableRow()
        {
            // Rows are scanned top to bottom and the first match wins, so later rows with the same
            // placeholder text stay as they are.
            for (var row = 0; row < Table.Row.Length; row++)
            {
                var tableRow = Table.Row[row];
                var tableCell = GetResultColumn(tableRow);
                if (IsRowTemplate(tableCell))
                    return tableRow;
            }

            return null;
        }
        
        private Boolean IsRowTemplate(TableCell tableCell)
        {
            // Only the cell's first text line is compared, ignoring case. A null on either side
            // counts as an empty string, so a null placeholder matches a cell whose first line is
            // null or empty.
            return tableCell.Text != null &&
                   string.Equals(tableCell.Text[0] ?? "", Placeholder.Placeholder ?? "", StringComparison.OrdinalIgnoreCase);
        }

        private void ConvertRow(TableRow tableRow)
        {
            var tableCell = GetResultColumn(tableRow);
            // The validator runs once, and its single result row drives all three updates below.
            var reportRow = Validator.CheckCondition(OriginalCondition, Placeholder);
            
            UpdateCell(tableCell, reportRow);
            ChangeRowColor(tableRow, reportRow);
            CreateFailureDetailsIfRequested(tableRow, reportRow);
        }
        
        private static void UpdateCell(TableCell tableCell, ValidationTableData.Row reportRow)
        {
            // All existing text lines are replaced by the single result string.
            tableCell.Text = new[]{reportRow.Result};
            // Setting the Specified flag marks StockImageIcon as set, following the XmlSerializer
            // convention, so the icon is written out.
            tableCell.StockImageIconSpecified = true;
            tableCell.StockImageIcon = reportRow.Image;
        }
        
        private void ChangeRowColor(TableRow tableRow, ValidationTableData.Row reportRow)
        {
            // The colour is derived from the result icon, so the row colour matches the icon.
            tableRow.BackColour = ConvertersHelper.GetValidationTableRowBackColor(reportRow.Image);
        }
        
        private void CreateFailureDetailsIfRequested(TableRow tableRow, ValidationTableData.Row reportRow)
        {
            // A null FailedSamples list counts as no failures.
            var failedSamples = reportRow.FailedSamples?.Any() ?? false;
            if (!ReportItem.IncludeFailureDetails || !failedSamples)
                return;

            CreateFailedSamplesColumnHeader();
            // The header is widened before the row. The returned cell then receives one repeat
            // entry per failed sample.
            CreateFailedSamplesColumn(tableRow).Rep = CreateFailedSamplesRep(reportRow);
        }

        private static TableCellRep[] CreateFailedSamplesRep(ValidationTableData.Row reportRow)
        {
            return reportRow.FailedSamples.Select(rep => new TableCellRep {Text = new[] {rep.Value}}).ToArray();
        }
        
        private void CreateFailedSamplesColumnHeader()
        {
            var headerCells = Table.Header.Col;
            // The header is grown by one column at most once, so several failing rows share
            // one "Failed Samples" header.
            if (headerCells.Length <= FailedSamplesColumnIndex)
            {
                // Arrays have a fixed length, so a new array with the header cell appended is
                // built and assigned back.
                Table.Header.Col = Enumerable.Concat(headerCells, new[]
                {
                    new TableHeaderCell
                    {
                        Value = "Failed Samples",
                        AutoFit = true,
                        AutoFitSpecified = true
                    }
                }).ToArray();
            }
        }
        
        private TableCell CreateFailedSamplesColumn(TableRow tableRow)
        {
            // A row that already has the failed-samples column is reused rather than grown, so
            // that cell gets overwritten.
            if (tableRow.Col.Length <= FailedSamplesColumnIndex)
            {
                tableRow.Col = Enumerable.Concat(tableRow.Col, new[]
                {
                    new TableCell(),
                }).ToArray();
            }
            
            // With expression and description both shown (or unspecified), the index is 1 + 1 + 1
            // = 3, the fourth cell. Hiding only the expression gives 2.
            return tableRow.Col[FailedSamplesColumnIndex];   // Added to Template for Extra Column
        }

        /// <summary>
        /// The failed samples stand after the result, expression and description columns the
        /// table shows (the last two unless turned off), as the table's generator lays them out.
        /// </summary>
        private int FailedSamplesColumnIndex =>
            1 + (!ReportItem.IncludeExpressionSpecified || ReportItem.IncludeExpression ? 1 : 0)
              + (!ReportItem.IncludeDescriptionSpecified || ReportItem.IncludeDescription ? 1 : 0);
        
        private TableCell GetResultColumn(TableRow tableRow)
        {
            // Only the outermost cell on the chosen side is taken, so the result must sit in the
            // row's first or last cell.
            return IsResultLeftColumn
                ? tableRow.Col.First()
                : tableRow.Col.Last();
        }
    }
}
