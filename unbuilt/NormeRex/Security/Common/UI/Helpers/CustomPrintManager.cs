/*
 * Customizes Syncfusion grid printing so that cell text wraps, each column keeps its on-screen
 * width, and header cells are bold, transparent and left-aligned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.UI.Xaml.Grid;

namespace NormeRex.Security.Common.UI.Helpers
{
    public class CustomPrintManager : GridPrintManager
    {
        public CustomPrintManager(SfDataGrid grid) : base(grid)
        {
        }

        protected override TextWrapping GetColumnTextWrapping(string mappingName)
        {
            return TextWrapping.Wrap;
        }

        protected override double GetColumnWidth(string mappingName)
        {
            // Uses the column's rendered ActualWidth so the printout matches the grid as laid out
            // on screen.
            return dataGrid.Columns[mappingName].ActualWidth;
        }

        public override ContentControl GetPrintHeaderCell(string mappingName)
        {
            // Starts from the base header cell and changes only font weight, background and
            // alignment.
            var contentControl = base.GetPrintHeaderCell(mappingName);
            contentControl.FontWeight = FontWeights.Bold;
            contentControl.Background = new SolidColorBrush(Colors.Transparent);
            contentControl.HorizontalContentAlignment = HorizontalAlignment.Left;
            return contentControl;
        }
    }
}
