/*
 * Turns validation table data into report elements: an optional title followed by one vertically
 * oriented group table with auto-fitted columns. Convert decides once whether a failed-samples
 * column is needed, then builds the header through CreateHeadersForTable and each row through
 * GenerateRowColumns. The two helpers must add their columns in the same order (left result,
 * expression, description, right result, failed samples) so that each header cell lines up with
 * its row cells. Each row's back colour comes from its result image.
 */
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    /// <summary>
    /// Data processing validation table xml report element converter.
    /// </summary>
    public class ValidationTableConverter : DataProcessingTableConverterBase<ValidationTableData>
    {
        /// <summary>
        /// Fallback header texts. Results and Description are used only when the data's own column
        /// text is null or empty, while Expression and Failed Samples are always these fixed
        /// strings.
        /// </summary>
        private const string ResultsColumnHeader = "Results";
        private const string ExpressionColumnHeader = "Expression";
        private const string DescriptionColumnHeader = "Description";
        private const string FailedSamplesColumnHeader = "Failed Samples";

        public ValidationTableConverter(IUnityContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// Convert a ValidationTable to a XML ReportElement.
        /// </summary>
        /// <param name="data">Data SourceInfo.</param>
        /// <returns>ReportElement[].</returns>
        public override IEnumerable<BaseReportElement> Convert(ValidationTableData data)
        {
            var elements = new List<BaseReportElement>();

            // With no rows, the result is an empty list: neither a title nor a table is produced.
            if (!data.Rows.Any())
                return elements;

            // Title for the table
            var title = SpecifyTitle(data.Title, GenerateLinkIDFromTableID(data.Id, "Title"), data.SheetName);
            // SpecifyTitle can return null, and then the table is emitted without a title element.
            if (title != null)
                elements.Add(title);

            // Does the table include failed sample to be shown for each ROW/result?
            bool includeFailedSamples = data.IncludeFailureDetails && data.Rows.Any(row => (row.FailedSamples?.Any() ?? false));

            // The failed-samples flag is computed once for the whole table, so the header and
            // every row agree on the column count. A row without failures still gets an empty cell
            // when any other row has failures.
            elements.Add(new GroupTable
            {
                Id = data.Id,
                RepOrientation = RepOrientation.Vertical,
                RepOrientationSpecified = true,
                AutoFitColumns = true,
                SheetName = data.SheetName,
                Header = CreateHeadersForTable(data, includeFailedSamples),
                Row = data.Rows
                .Select(row => new TableRow
                {
                    Col = GenerateRowColumns(
                    row,
                    data.IncludeExpression,
                    data.IncludeDescription,
                    includeFailedSamples,
                    data.ResultColumnPosition == TableResultsColumn.Left),
                    BackColour = ConvertersHelper.GetValidationTableRowBackColor(row.Image),
                })
                .ToArray()
            });

            return elements;
        }

        /// <summary>
        /// This is used to generate each row of a validation table representing each result column.
        /// </summary>
        private TableCell[] GenerateRowColumns(
            ValidationTableData.Row row,
            bool includeExpressionColumn,
            bool includeDescriptionColumn,
            bool includeFailedSamples,
            bool resultColumnToLeft)
        {
            // Column order here must match CreateHeadersForTable. For example, with the result on
            // the left, expressions shown, descriptions hidden and failures present, each row gets
            // three cells: result, expression, failed samples.
            var columns = new List<TableCell>();

            // Left side results column
            if (resultColumnToLeft)
            {
                // The result cell carries both the result text and its stock icon. The icon is
                // marked as specified so that it is written out.
                columns.Add(new TableCell
                {
                    Text = new[] { row.Result },
                    StockImageIcon = row.Image,
                    StockImageIconSpecified = true,
                });
            }

            // The expression columns
            if (includeExpressionColumn)
            {
                columns.Add(new TableCell
                {
                    Text = new[] { row.Expression }
                });
            }

            // The description column
            if (includeDescriptionColumn)
            {
                columns.Add(new TableCell
                {
                    Text = new[] { row.Description }
                });
            }

            // Right side results icon column
            if (!resultColumnToLeft)
            {
                // Exactly one result cell is added per row, either here or in the left-side
                // branch, depending on resultColumnToLeft.
                columns.Add(new TableCell
                {
                    Text = new[] { row.Result },
                    StockImageIcon = row.Image,
                    StockImageIconSpecified = true,
                });
            }

            // The failed samples column
            if (includeFailedSamples)
            {
                // A null failure list becomes an empty cell, so the row keeps the same number of
                // columns as the header.
                var failedSamples = row.FailedSamples ?? Array.Empty<NormeRex.Data.Report.Rep>();
                // Each failed sample becomes its own repeated entry within a single cell rather
                // than a separate column.
                columns.Add(new TableCell
                {
                    Rep = failedSamples
                        .Select(s => new TableCellRep { Text = new[] { s.Value } })
                        .ToArray()
                });
            }

            return columns.ToArray();
        }

        /// <summary>
        /// Creates the validation table header with all of its column headers based on the user settings.
        /// </summary>
        private TableHeader CreateHeadersForTable(ValidationTableData data, bool includeFailedSamples)
        {
            // Returning null leaves the group table without a header. The rows are still generated
            // with their full columns.
            if (!data.IncludeHeader)
                return null;

            var columns = new List<TableHeaderCell>();

            // Left side result column
            if (data.ResultColumnPosition == TableResultsColumn.Left)
            {
                // The results header text falls back to "Results" when ResultsColumnText is null
                // or empty.
                columns.Add(CreateTableHeaderCol(string.IsNullOrEmpty(data.ResultsColumnText) ? ResultsColumnHeader : data.ResultsColumnText));
            }

            // Expression(s) column
            if (data.IncludeExpression)
            {
                columns.Add(CreateTableHeaderCol(ExpressionColumnHeader));
            }

            // Description column
            if (data.IncludeDescription)
            {
                columns.Add(CreateTableHeaderCol(string.IsNullOrEmpty(data.DescriptionColumnText) ? DescriptionColumnHeader : data.DescriptionColumnText));
            }

            // Right side result column
            if (data.ResultColumnPosition == TableResultsColumn.Right)
            {
                columns.Add(CreateTableHeaderCol(string.IsNullOrEmpty(data.ResultsColumnText) ? ResultsColumnHeader : data.ResultsColumnText));
            }

            // Failures
            if (includeFailedSamples)
            {
                columns.Add(CreateTableHeaderCol(FailedSamplesColumnHeader));
            }

            return new TableHeader { Col = columns.ToArray() };
        }
    }
}
