namespace Reporting
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using NormeRex;
    using NormeRex.Common;

    /// <summary>
    /// A builder that creates a paginated flow document table from a collection of items.
    /// </summary>
    /// <typeparam name="TItem">Type of item for which content should be provided.</typeparam>
    internal abstract class ReportTableBuilder<TItem>
    {
        /// <summary>
        /// The maximum width of the page to include.
        /// </summary>
        private const double MaxPageWidthPoints = 780;

        /// <summary>
        /// The font family of text in the table.
        /// </summary>
        private const string TableFontFamily = "Segoe UI";

        /// <summary>
        /// Creates a document paginator for the collection of items.
        /// </summary>
        /// <param name="items">The collection of items for which content should be provided.</param>
        /// <returns>A <see cref="DocumentPaginator" /> for the table of items.</returns>
        public DocumentPaginator CreatePaginator(IEnumerable<TItem> items)
        {
            // Materialized because the headers are enumerated twice, for the header cells and for
            // the columns.
            var headers = this.GetRows().ToArray();
            var headerGroup = CreateHeaderGroup(CreateHeaderCells(headers));
            var bodyGroup = CreateBodyGroup(items);

            // One column per header, so each body row should supply its values in the same count
            // and order as GetRows.
            var columns = CreateColumns(headers).ToArray();

            // The header group comes first so it renders above the body rows.
            var rowGroups = new[]
            {
                headerGroup,
                bodyGroup
            };

            var table = CreateTable(columns, rowGroups);

            var paginator = CreatePaginator(table);

            return paginator;
        }

        /// <summary>
        /// Gets the header column definitions.
        /// </summary>
        /// <returns>An enumerable collection of <see cref="ColumnDefinition" />.</returns>
        protected abstract IEnumerable<ColumnDefinition> GetRows();

        /// <summary>
        /// Gets the values to display in the cells of the row for an item.
        /// </summary>
        /// <param name="item">The item from which to derive the values.</param>
        /// <returns>An enumerable collection of values in string format.</returns>
        protected abstract IEnumerable<string> GetCellValues(TItem item);

        /// <summary>
        /// Gets a structured collection of columns.
        /// </summary>
        /// <param name="headers">An enumerable collection of header column definitions.</param>
        /// <returns>An enumerable collection of <see cref="TableColumn" />.</returns>
        private IEnumerable<TableColumn> CreateColumns(IEnumerable<ColumnDefinition> headers)
        {
            // Star widths share the page in proportion to the ratios; ratios 2 and 1 give two
            // thirds and one third of the width.
            return headers.Select(item => new TableColumn
            {
                Width = new GridLength(item.SizeRatio, GridUnitType.Star),
            });
        }

        /// <summary>
        /// Gets a collection of cells for the document table.
        /// </summary>
        /// <param name="headers">An enumerable collection of header column definitions.</param>
        /// <returns>An enumerable collection of <see cref="TableCell" />.</returns>
        private IEnumerable<TableCell> CreateHeaderCells(IEnumerable<ColumnDefinition> headers)
        {
            return headers.Select(item => this.CreateHeaderCell(item.Name));
        }

        /// <summary>
        /// Create the header group.
        /// </summary>
        /// <param name="cells">An enumerable collection of cells to add to the group.</param>
        /// <returns>A <see cref="TableRowGroup" /> for the header group.</returns>
        private TableRowGroup CreateHeaderGroup(IEnumerable<TableCell> cells)
        {
            // Weight 700 is bold. Header text is 14 against 12 in the body.
            var headerGroup = new TableRowGroup
            {
                FontWeight = FontWeight.FromOpenTypeWeight(700),
                FontSize = 14
            };

            var headerRow = new TableRow();
            headerRow.Cells.AddRange(cells);

            headerGroup.Rows.Add(headerRow);

            return headerGroup;
        }

        /// <summary>
        /// Creates the body group of rows.
        /// </summary>
        /// <param name="items">An enumerable collection of items.</param>
        /// <returns>A <see cref="TableRowGroup" /> for the body.</returns>
        private TableRowGroup CreateBodyGroup(IEnumerable<TItem> items)
        {
            var bodyGroup = new TableRowGroup
            {
                FontSize = 12
            };

            // The items are enumerated once. An empty collection yields a table with only the
            // header row.
            foreach (var item in items)
            {
                var row = new TableRow();

                // Values map to columns by position, in the order the headers were defined.
                var cstrings = this.GetCellValues(item);
                var ccells = cstrings.Select(this.CreateBodyCell);

                row.Cells.AddRange(ccells);

                bodyGroup.Rows.Add(row);
            }

            return bodyGroup;
        }

        /// <summary>
        /// Creates a header cell.
        /// </summary>
        /// <param name="content">The content of the header cell.</param>
        /// <returns>A <see cref="TableCell" /> for the header.</returns>
        private TableCell CreateHeaderCell(string content)
        {
            return new TableCell
            {
                Blocks =
                {
                    new Paragraph(new Run(content))
                },
                BorderBrush = new SolidColorBrush(Colors.DimGray),
                BorderThickness = new Thickness(0.5),
                TextAlignment = TextAlignment.Center,
                Padding = new Thickness(4)
            };
        }

        /// <summary>
        /// Creates a body cell.
        /// </summary>
        /// <param name="content">The content of the body cell.</param>
        /// <returns>A <see cref="TableCell" /> for the body.</returns>
        private TableCell CreateBodyCell(string content)
        {
            return new TableCell
            {
                Blocks =
                {
                    new Paragraph(new Run(content))
                },
                BorderBrush = new SolidColorBrush(Colors.DimGray),
                BorderThickness = new Thickness(0.5),
                TextAlignment = TextAlignment.Left,
                Padding = new Thickness(4)
            };
        }

        /// <summary>
        /// Creates a document table.
        /// </summary>
        /// <param name="columns">A read-only collection of <see cref="TableColumn" />.</param>
        /// <param name="rowGroups">A read-only collection of <see cref="TableRowGroup" />.</param>
        /// <returns>A <see cref="Table" /> for the collection.</returns>
        private Table CreateTable(IReadOnlyList<TableColumn> columns, IReadOnlyList<TableRowGroup> rowGroups)
        {
            var table = new Table();
            table.Columns.AddRange(columns);
            table.RowGroups.AddRange(rowGroups);
            // Zero spacing makes the 0.5 borders of neighbouring cells meet with no gap between
            // them.
            table.CellSpacing = 0;
            // Left margin 12, right margin 4, no top or bottom margin.
            table.Margin = new Thickness(12, 0, 4, 0);

            return table;
        }

        /// <summary>
        /// Creates a document paginator.
        /// </summary>
        /// <param name="table">The document table to use.</param>
        /// <returns>A <see cref="DocumentPaginator" />.</returns>
        private DocumentPaginator CreatePaginator(Table table)
        {
            // With IsColumnWidthFlexible false the text column stays exactly 780 wide. WPF
            // measures this in device-independent units of 1/96 inch, about 8.1 inches.
            var document = new FlowDocument(table)
            {
                ColumnWidth = MaxPageWidthPoints,
                IsColumnWidthFlexible = false,
                FontFamily = new FontFamily(TableFontFamily)
            };

            // FlowDocument exposes its paginator only through the interface, so the cast is
            // needed.
            var paginator = (document as IDocumentPaginatorSource).DocumentPaginator;

            return paginator;
        }
    }
}
