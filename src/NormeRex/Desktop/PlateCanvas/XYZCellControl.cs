using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NormeRex.Desktop.PlateCanvas
{
    /// <summary>
    /// Draws the <see cref="XYZHeatmapCellViewModel"/> it is given as data context: a grid of small cells, one a point,
    /// sized as the plate canvas sizes an XYZ well (24 units a column, 23.5 a row), shaded from transparent (the scale's
    /// minimum) to black (its maximum); flagged points and points without a value stay white.
    /// </summary>
    public class XYZCellControl : Canvas
    {
        private const double CellWidth = 24;
        private const double CellHeight = 23.5;

        public XYZCellControl()
        {
            IsHitTestVisible = false;
            DataContextChanged += (sender, e) => Redraw();
        }

        private void Redraw()
        {
            Children.Clear();

            if (!(DataContext is XYZHeatmapCellViewModel viewModel))
            {
                return;
            }

            Width = viewModel.Columns * CellWidth;
            Height = viewModel.Rows * CellHeight;

            foreach (var cell in viewModel.Cells)
            {
                var rectangle = new Rectangle
                {
                    Width = CellWidth,
                    Height = CellHeight,
                    Fill = cell.Shade.HasValue
                        ? new SolidColorBrush(Color.FromArgb((byte)(cell.Shade.Value * 255), 0, 0, 0))
                        : Brushes.White
                };
                SetLeft(rectangle, cell.Column * CellWidth);
                SetTop(rectangle, cell.Row * CellHeight);
                Children.Add(rectangle);
            }
        }
    }
}
