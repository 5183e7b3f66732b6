using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System;

namespace NormeRex.Security.Common.UI.Helpers
{
    public static class PrintHelper
    {
        // Print Documents as FlowDocument.

        private const double PageWidth = 780;
        /// <summary>
        /// Gap between table cells in device-independent units; the width calculation below adds 8
        /// per column, which is twice this spacing.
        /// </summary>
        private const double CellSpacing = 4;
		public static void Print(Func<FlowDocument> documentProvider, string description)
		{
			// Page ranges are disabled because the whole document is always printed.
			var dialog = new PrintDialog() { UserPageRangeEnabled = false };
			
			//launch print dialog
			if (dialog.ShowDialog() == true)
			{
                // The document is built only after the user confirms, so cancelling creates
                // nothing.
                var paginator = ((IDocumentPaginatorSource)documentProvider()).DocumentPaginator;
				dialog.PrintDocument(paginator, description);
			}
		}

        // <summary> 
        // Print Documents as DataGrid. 
        // </summary> 
        // <param name="dataGrid">DataGrid to print</param> 
        public static void Print(DataGrid dataGrid, string description)
        {
            Print(() => CreateFlowDocument(dataGrid), description);
		}

        private static FlowDocument CreateFlowDocument(DataGrid dataGrid)
        {
            var table = new Table();

            table.CellSpacing = CellSpacing;

            // create the columns of the table 
            var sum = dataGrid.Columns.Sum(c => c.ActualWidth + 8);
            // Scale factor between grid width and page width: columns of 100 and 200 give sum 316,
            // factor (316-8)/780 ≈ 0.395, so widths print at about 253 and 506.
            var totalWidth = (sum -8)/ PageWidth;
            foreach (DataGridColumn col in dataGrid.Columns)
            {
                // A zero-width or column-less grid makes the factor zero or negative, so these
                // widths become invalid.
                table.Columns.Add(new TableColumn() { Width = new GridLength(col.ActualWidth / totalWidth) });
            }
            // I found that the FlowDocument had to have the same total width of the DataGrid.
            // Thus the very oddly dynamic column width above.
                       
            //get header group
            var header = GetHeaderGroup(dataGrid);

            //get content group
            var content = GetContentGroup(dataGrid);

            // add the header and content to the table
            table.RowGroups.Add(header);
            table.RowGroups.Add(content);

            // add the table to the flow document 
            return new FlowDocument(table) { ColumnWidth = PageWidth, IsColumnWidthFlexible = false }; 
        }

        private static TableRowGroup GetContentGroup(DataGrid dataGrid)
        {
            var group = new TableRowGroup();
            // A grid with no ItemsSource throws here; items come from ItemsSource, so sorting or
            // filtering in the view is not applied.
            foreach (object item in dataGrid.ItemsSource)
            {
                var row = new TableRow();
                for(var columnIndex = 0; columnIndex < dataGrid.Columns.Count; ++columnIndex)
                {
                    // Columns that are not DataGridBoundColumn, and bound columns without a plain
                    // Binding, get no cell, which moves later cells left.
                    var boundColumn = dataGrid.Columns[columnIndex] as DataGridBoundColumn;
                    var binding = boundColumn != null ? boundColumn.Binding as Binding : null;
                    if (binding != null)
                    {
                        var property = binding.Path;
                        var value = "";
                        try
                        {
                            // Only a simple property name on the item resolves; nested paths,
                            // missing properties and null values leave the cell empty.
                            value = item.GetType().GetProperty(property.Path).GetValue(item, null).ToString();
                        }
                        catch
                        {
                        }
                        var cell = new TableCell(new Paragraph(new Run(value)));
                        row.Cells.Add(cell);
                    }
                }
                //Adds the row to the collection of rows
                group.Rows.Add(row);
            }
            return group;
        }

        private static TableRowGroup GetHeaderGroup(DataGrid dataGrid)
        {
            var group = new TableRowGroup();

            //retrive the header
            var header = new TableRow();
            // 700 is the OpenType bold weight.
            group.FontWeight = FontWeight.FromOpenTypeWeight(700);
            group.FontSize = 16;

            //for each column in the data grid
            foreach (var column in dataGrid.Columns)
            {
                //add a new cell with the header value in it
                var headerText = new Run(column.Header.ToString());
                // A column with a null Header throws here.
                header.Cells.Add(new TableCell(new Paragraph(headerText)));
            }

            //add the header to the table and return it
            group.Rows.Add(header);
            return group;
        }
    }
}
