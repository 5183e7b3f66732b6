using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using NormeRex.Desktop.PlateControl.Enumerations;

namespace NormeRex.Desktop.PlateCanvas
{
    public partial class PlateCanvas
    {
        /// <summary>
        /// Draws a well's layout shape (named LAYOUT_ after the well, which the flashing, the fill pass of
        /// layRedrawCellStroke and the opacity reset look up): a circle or a square after <see cref="PosShape"/>, the
        /// size of the cell's inner canvas and centred in the cell, outlined in the colour of the well's sample type.
        /// </summary>
        private void layRedrawCellBrush(int yPosition, int xPosition, string wellColor)
        {
            Shape cell = this.PosShape == PlateControlPosShape.Circle ? new Ellipse() : new Rectangle();
            cell.Name = this.GetShapeName(ShapeTypeCellLayout, yPosition, xPosition);
            cell.Width = this.canvasWidth;
            cell.Height = this.canvasHeight;
            cell.StrokeThickness = 4;
            cell.Stroke = ResolveWellBrush(wellColor) ?? this.GridBrush;
            cell.Fill = UnusedBrush;
            cell.IsHitTestVisible = false;
            this.RootCanvas.Children.Add(cell);

            Canvas.SetLeft(cell, (xPosition * this.indicatorWidth) + ((this.indicatorWidth - cell.Width) * 0.5));
            Canvas.SetTop(cell, (yPosition * this.indicatorHeight) + ((this.indicatorHeight - cell.Height) * 0.5));
        }

        /// <summary>
        /// The brush of a sample type's colour (a colour name or #RRGGBB), null when the colour is not given or not read.
        /// </summary>
        private static Brush ResolveWellBrush(string color)
        {
            if (string.IsNullOrEmpty(color))
            {
                return null;
            }

            try
            {
                return ColorConverter.ConvertFromString(color) is Color parsed ? new SolidColorBrush(parsed) : null;
            }
            catch (System.FormatException)
            {
                return null;
            }
        }
    }
}
