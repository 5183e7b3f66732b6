// Stand-in for Syncfusion.Grid.Wpf (not served): the cell addresses, covered ranges and margins our code uses.
using System.Windows;

namespace Syncfusion.Windows.Controls.Cells
{
    public struct RowColumnIndex
    {
        public static readonly RowColumnIndex Empty = new RowColumnIndex(-1, -1);

        public RowColumnIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; }

        public int ColumnIndex { get; }

        public bool IsEmpty => RowIndex < 0 || ColumnIndex < 0;

        public static bool operator ==(RowColumnIndex a, RowColumnIndex b) => a.RowIndex == b.RowIndex && a.ColumnIndex == b.ColumnIndex;

        public static bool operator !=(RowColumnIndex a, RowColumnIndex b) => !(a == b);

        public override bool Equals(object obj) => obj is RowColumnIndex other && this == other;

        public override int GetHashCode() => RowIndex * 397 ^ ColumnIndex;
    }

    public class CoveredCellInfo
    {
        public CoveredCellInfo(int top, int left, int bottom, int right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public int Top { get; }

        public int Left { get; }

        public int Bottom { get; }

        public int Right { get; }
    }

    public class CellMarginsInfo
    {
        public CellMarginsInfo(Thickness thickness)
        {
            Thickness = thickness;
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
