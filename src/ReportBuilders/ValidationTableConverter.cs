/*
 * Turns validation table data into report elements: an optional title, then a vertical group table
 * with one row per validation row. BuildElements decides once whether a "Failed Samples" column
 * appears and hands that flag to both GenerateHeader and GenerateDataRow. Passing the same flag to
 * both keeps header columns and row cells in step. BuildEmptyElements yields placeholder elements
 * keyed by the title id and the table id.
 */
namespace ReportBuilders
{
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Analysis.Reports;
    using NormeRex.Data.Report;
    using NormeRex.Data.ReportConverter;
    using NormeRex.Data.Xml;

    internal class ValidationTableConverter : HeaderTableConverterBase<ValidationTableData>
    {
        protected override IEnumerable<BaseReportElement> BuildElements(ValidationTableData tableData)
        {
            var convertedElements = new List<BaseReportElement>();

            // With null or empty rows the list comes back empty, so neither the title nor the
            // table is produced.
            if (tableData.Rows == null || !tableData.Rows.Any())
                return convertedElements;

            var title = CreateTitleElement(tableData);
            if (title != null)
            {
                convertedElements.Add(title);
            }

            // The samples column appears only when it is requested and at least one row has a
            // non-empty sample list. For example, IncludeFailureDetails true with every
            // FailedSamples null or empty gives false, so no row gets the extra cell.
            var includeFailureDetails = tableData.IncludeFailureDetails && tableData.Rows.Any(x => x.FailedSamples != null && x.FailedSamples.Any());

            // Rows keep their input order, each built by GenerateDataRow with the same column flag
            // as the header.
            var table = new GroupTable
            {
                Id = tableData.Id,
                RepOrientation = RepOrientation.Vertical,
                RepOrientationSpecified = true,
                Header = GenerateHeader(tableData, includeFailureDetails),
                // Set auto fit columns always to true
                AutoFitColumns = true,
                SheetName = tableData.SheetName,
                Row = tableData.Rows.Select(r => GenerateDataRow(r, tableData, includeFailureDetails)).ToArray()
            };
            convertedElements.Add(table);
            return convertedElements;
        }

        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(ValidationTableData tableData)
        {
            // Two placeholders are produced, the first for the title id and the second for the
            // table id.
            yield return new EmptyReportElement(BuildTitleId(tableData));
            yield return new EmptyReportElement(tableData.Id);
        }

        private TableHeader GenerateHeader(ValidationTableData tableData, bool includeFailureDetails)
        {
            // A null header only drops the header line; the row cells are still built from the
            // same column settings.
            if (!tableData.IncludeHeader)
                return null;

            return new TableHeader
            {
                Col = GetHeaders(tableData, includeFailureDetails).ToArray()
            };
        }

        /// <summary>
        /// Header cells follow the order GetCells uses: results if Left, expression, description,
        /// results if Right, then failed samples. A null or empty custom text falls back to
        /// "Results" or "Description".
        /// </summary>
        private IEnumerable<TableHeaderCell> GetHeaders(ValidationTableData tableData, bool includeFailureDetails)
        {
            if (tableData.ResultColumnPosition == TableResultsColumn.Left)
                yield return CreateHeaderCell(string.IsNullOrEmpty(tableData.ResultsColumnText) ? "Results" : tableData.ResultsColumnText);

            if (tableData.IncludeExpression)
                yield return CreateHeaderCell("Expression");

            if (tableData.IncludeDescription)
                yield return CreateHeaderCell(string.IsNullOrEmpty(tableData.DescriptionColumnText) ? "Description" : tableData.DescriptionColumnText);

            if (tableData.ResultColumnPosition == TableResultsColumn.Right)
                yield return CreateHeaderCell(string.IsNullOrEmpty(tableData.ResultsColumnText) ? "Results" : tableData.ResultsColumnText);

            if (includeFailureDetails)
                yield return CreateHeaderCell("Failed Samples");
        }

        private TableRow GenerateDataRow(ValidationTableData.Row row, ValidationTableData tableData, bool includeFailureDetails)
        {
            // The row's back colour is derived from its result image through ConvertersHelper.
            var tableRow = new TableRow
            {
                Col = GetCells(row, tableData, includeFailureDetails).ToArray(),
                BackColour = ConvertersHelper.GetValidationTableRowBackColor(row.Image)
            };
            return tableRow;
        }

        private IEnumerable<TableCell> GetCells(ValidationTableData.Row row, ValidationTableData tableData, bool includeFailureDetails)
        {
            // Any position other than Left places the results cell after the expression and
            // description cells.
            var resultsAtStart = tableData.ResultColumnPosition == TableResultsColumn.Left;
            if (resultsAtStart)
                yield return GetResultCell(row);

            if (tableData.IncludeExpression)
                yield return new TableCell() { Text = new string[] {row.Expression } };

            if (tableData.IncludeDescription)
                yield return new TableCell() { Text = new string[] { row.Description } };

            if (!resultsAtStart)
                yield return GetResultCell(row);

            if (includeFailureDetails)
            {
                // A row with null samples still gets an empty samples cell, so its cell count
                // matches rows that have samples.
                var failedSamples = row.FailedSamples ?? new Rep[0];
                yield return new TableCell
                {
                    Rep = failedSamples.Select(r => new TableCellRep { Text = new string[] { r.Value } }).ToArray()
                };   
            }
        }

        /// <summary>
        /// The result cell carries both the result text and the row's stock icon.
        /// StockImageIconSpecified is set to true so the icon value counts as present.
        /// </summary>
        private TableCell GetResultCell(ValidationTableData.Row row)
        {
            return new TableCell
            {
                Text = new string[] { row.Result },
                StockImageIcon = row.Image,
                StockImageIconSpecified = true
            };
        }
    }
}
