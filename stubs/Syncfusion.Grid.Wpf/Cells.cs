// Stand-in for Syncfusion.Grid.Wpf (not served): the cell addresses, covered ranges and margins our code uses.
using System.Windows;

namespace Syncfusion.Windows.Controls.Cells
{
    public partial struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; }

        public int ColumnIndex { get; }

        public override string ToString() => $"R{RowIndex}C{ColumnIndex}";
    }

    public partial class CoveredCellInfo
    {
    }

    public partial class CellMarginsInfo
    {
        public CellMarginsInfo(double left, double top, double right, double bottom)
        {
            Thickness = new Thickness(left, top, right, bottom);
        }

        public Thickness Thickness { get; }
    }
}

namespace Syncfusion.Windows.ComponentModel
{
    public class SyncfusionRoutedEventArgs : RoutedEventArgs
    {
    }
}
