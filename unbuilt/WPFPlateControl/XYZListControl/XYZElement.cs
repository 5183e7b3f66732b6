/*
 * Draws a set of 3D points as a coloured grid on a canvas. Each point's X and Y pick a cell, and
 * its Z picks one of nine colours scaled against a maximum. The constructor fixes the cell size
 * once from the larger plate dimension. Each call to Add appends to the shapes already drawn
 * rather than replacing them, and the maximum found by earlier calls carries over into later ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using WPFPlateControl.Points;
using Rectangle = System.Windows.Shapes.Rectangle;
using WPFPlateControl.Control2D;
namespace WPFPlateControl.XYZListControl
{
    internal class XYZElement:UserControl
    {
        private List<Point3D> points3DList = new List<Point3D>();
        private double xyzMaxX;
        private double xyzMaxY;
        private Canvas canv=new Canvas();
        private double shapesSize;
        private List<Shape> graphicsList = new List<Shape>();
        private Grid layoutGrid = new Grid();
        private double maxVal;
        private IFormatProvider cultureProvider;

        internal XYZElement(double cellsSize, double maxX, double maxY)
        {
            Content = layoutGrid;
            xyzMaxX = maxX;
            xyzMaxY = maxY;
            layoutGrid.Children.Add(canv);

            // Scaling by the larger dimension keeps the whole plate inside cellsSize on both axes.
            // For example, cellsSize 300, maxX 12 and maxY 8 give a cell size of 300 / 12 = 25.
            if (xyzMaxX >= xyzMaxY)
            {
                shapesSize = cellsSize / xyzMaxX;
            }
            else
            {
                shapesSize = cellsSize / xyzMaxY;
            }
        }

        /// <summary>
        /// Zmax of zero means the maximum is taken from the data. Because maxVal is only ever
        /// raised here, a later call cannot lower a maximum found by an earlier one.
        /// </summary>
        internal void Add(List<Point3D> points3D , double Zmax, IFormatProvider cultureFormat)
        {
            // Kept for getByte, which parses the hex colour components during this same call.
            cultureProvider = cultureFormat;
            points3DList.AddRange(points3D);
            if (Zmax == 0)
            {
                for (int i = 0; i < points3D.Count; i++)
                {
                    if (points3D[i].Z > maxVal) maxVal = points3D[i].Z;
                }
            }
            else maxVal = Zmax;
            // Splits the range into nine equal bins. For example, maxVal 90 gives binSize 10, so Z
            // 45 falls in bin 4.
            var binSize = maxVal / 9;

            for (int i = 0; i < points3D.Count; i++)
            {
                Brush brush;
            
                if (points3D[i].IsFlagged)
                {
                    brush = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    // The cast truncates toward zero. Z at or above maxVal lands in bin 9 or
                    // higher and takes the default colour, which matches bin 8. Z of -5 with
                    // binSize 10 becomes 0, while Z of -15 becomes -1 and also takes the default.
                    switch ((int) (points3D[i].Z/binSize)) 
                    {
                            
                        case 0: brush = getBrushFromRgb("00", "57", "ff"); break;
                        case 1: brush = getBrushFromRgb("00", "ae", "ff"); break;
                        case 2: brush = getBrushFromRgb("00", "ff", "ff"); break;
                        case 3: brush = getBrushFromRgb("00", "ff", "1f"); break;
                        case 4: brush = getBrushFromRgb("4d", "ff", "09"); break;
                        case 5: brush = getBrushFromRgb("9a", "ff", "09"); break;
                        case 6: brush = getBrushFromRgb("ef", "ff", "09"); break;
                        case 7: brush = getBrushFromRgb("ff", "ba", "09"); break;
                        case 8: brush = getBrushFromRgb("ff", "62", "09"); break;
                        default: brush = getBrushFromRgb("ff", "62", "09"); break;
                  
                    }
                }
              
                graphicsList.Add(new Rectangle() { Stroke = brush, StrokeThickness = shapesSize });
                graphicsList.Last().Stroke = brush;
                graphicsList.Last().StrokeThickness = shapesSize;
                // X and Y are 1-based. With a cell size of 25, X = 3 gives a left edge of (3 - 1)
                // * 25 = 50.
                Canvas.SetLeft(graphicsList.Last(), (points3D[i].X - 1) * shapesSize);
                Canvas.SetTop(graphicsList.Last(), (points3D[i].Y - 1) * shapesSize);
                canv.Children.Add(graphicsList.Last());
                // The overlays are added after the cell's rectangle, so later children draw on top
                // of it.
                if (points3D[i].IsSelected) addSelection(points3D, i);
                if (points3D[i].IsHighlighted) addHighLight(points3D, i);
            }
      
        }
        /// <summary>
        /// Centres a filled square of SelectedPointSize inside the point's cell, shifted up and
        /// left by one unit. With a cell size of 25 and a point size of 9, the square sits (25 - 9)
        /// / 2 - 1 = 7 units in from the cell's corner.
        /// </summary>
        void addSelection(List<Point3D> points3D, int i)
        {
            graphicsList.Add(new Rectangle() { Height = Basic2DPlate.SelectedPointSize, Width = Basic2DPlate.SelectedPointSize, Fill = new SolidColorBrush(Basic2DPlate.SelectedColour) });
            Canvas.SetLeft(graphicsList.Last(), (points3D[i].X - 1.0) * shapesSize - 1.0 + (shapesSize - Basic2DPlate.SelectedPointSize) / 2.0);
            Canvas.SetTop(graphicsList.Last(), (points3D[i].Y - 1.0) * shapesSize - 1.0 + (shapesSize - Basic2DPlate.SelectedPointSize) / 2.0);
            canv.Children.Add(graphicsList.Last());
        }
        /// <summary>
        /// Uses the same centring as addSelection but draws an ellipse in the highlight colour.
        /// </summary>
        void addHighLight(List<Point3D> points3D, int i)
        {
            graphicsList.Add(new Ellipse() { Height = Basic2DPlate.SelectedPointSize, Width = Basic2DPlate.SelectedPointSize, Fill = new SolidColorBrush(Basic2DPlate.HighlightedColour) });
           
            Canvas.SetLeft(graphicsList.Last(), (points3D[i].X - 1.0) * shapesSize - 1.0 + (shapesSize - Basic2DPlate.SelectedPointSize) / 2.0);
            Canvas.SetTop(graphicsList.Last(), (points3D[i].Y - 1.0) * shapesSize - 1.0 + (shapesSize - Basic2DPlate.SelectedPointSize) / 2.0);
            canv.Children.Add(graphicsList.Last());
        }
        /// <summary>
        /// Reads a hex string such as "ae" as one byte.
        /// </summary>
        private byte getByte(string stringValue)
        {
            return byte.Parse(stringValue, NumberStyles.HexNumber, cultureProvider);

        }
        private Brush getBrushFromRgb(string r, string g, string b)
        {
            return new SolidColorBrush(Color.FromRgb(getByte(r), getByte(g), getByte(b)));
        }


     
    }
}
