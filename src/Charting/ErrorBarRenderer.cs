/*
 * Draws vertical error bars with short horizontal caps on a SciChart render context. Both public
 * Draw overloads build one ErrorBarContext holding the current axis coordinate calculators, a cap
 * sprite and a pen, then hand each point's top (Y + error) and bottom (Y - error) data positions
 * to DrawBar. DrawBar converts both ends to pixels, draws the vertical line between them and
 * stamps the cap sprite centred at each end. Points whose error is zero get no bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using NormeRex.Data.Xml;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals.Axes;
using SciChart.Drawing.Common;

namespace Charting
{
   internal static class ErrorBarRenderer
   {
      /// <summary>
      /// Cap length in pixels; DrawBar shifts the sprite left by 10, half of this, to centre the
      /// cap on the bar.
      /// </summary>
      private const double Width = 20.0;

      public static void Draw(this IRenderContext2D renderContext, ChartTypeDataSeriesErrorBars[] series,
                              IAxis xAxis, IAxis yAxis,
                              Color color)
      {
         var draw = CreateDrawHelper(renderContext, xAxis, yAxis, color);

         foreach (var item in series)
         {
            // This test holds only for an error of exactly zero. For X=3, Y=5, Error=0.5 the bar
            // runs from (3, 5.5) down to (3, 4.5).
            if (Math.Abs(item.Error) < double.Epsilon)
               continue;

            var topPoint = new Point(item.X, item.Y + item.Error);
            var bottomPoint = new Point(item.X, item.Y - item.Error);

            renderContext.DrawBar(draw, topPoint, bottomPoint);
         }
      }

      public static void Draw(this IRenderContext2D renderContext, ErrorDataSeries series,
                              IAxis xAxis, IAxis yAxis, IEnumerable<DataPoint> flaggedPoints = null)
      {
         // The errors are read by position, using the same index i as XValues and YValues.
         var errors = series.Errors.ToList();
         var draw = CreateDrawHelper(renderContext, xAxis, yAxis, Colors.Gray);

         for (int i = 0; i < series.Count; ++i) {
            var pt = new Point(series.XValues[i], series.YValues[i]);

            // A point is skipped when a flagged entry has exactly the same X and Y; with
            // flaggedPoints null, every point with a non-zero error gets a bar.
            if (flaggedPoints != null && flaggedPoints.Any(x => (Math.Abs(x.X - pt.X) < double.Epsilon && Math.Abs(x.Y - pt.Y) < double.Epsilon) && x.IsFlagged))
               continue;

            if (Math.Abs(errors[i]) < double.Epsilon)
               continue;

            var topPoint = new Point(pt.X, pt.Y + errors[i]);
            var bottomPoint = new Point(pt.X, pt.Y - errors[i]);

            renderContext.DrawBar(draw, topPoint, bottomPoint);
         }
      }

      #region helper

      /// <summary>
      /// The calculators are taken from the axes' current state, so the pixel positions match this
      /// render pass; the context is built once per Draw call and shared by every bar.
      /// </summary>
      private static ErrorBarContext CreateDrawHelper(IRenderContext2D renderContext,
                                                      IAxis xAxis, IAxis yAxis,
                                                      Color color)
      {
         // The cap is a horizontal line Width pixels long at Y=1, turned into a sprite that
         // DrawBar reuses for every end.
         var line = new Line
         {
            Stroke = new SolidColorBrush(color),
            X1 = 1,
            Y1 = 1,
            X2 = Width,
            Y2 = 1
         };

         return new ErrorBarContext {
            XCalc = xAxis.GetCurrentCoordinateCalculator(),
            YCalc = yAxis.GetCurrentCoordinateCalculator(),
            Sprite = renderContext.CreateSprite(line),
            Pen = renderContext.CreatePen(color, true, 1, 1, null, PenLineCap.Round)
         };
      }

      private static void DrawBar(this IRenderContext2D renderContext,
                                  ErrorBarContext h,
                                  Point top, Point bottom)
      {
         renderContext.DrawLine(h.Pen,
                                Convert(top, h.XCalc, h.YCalc),
                                Convert(bottom, h.XCalc, h.YCalc));

         var p1 = Convert(top, h.XCalc, h.YCalc);
         // The source rectangle is 20x1; for a bar at pixel X 200 the destination starts at 190,
         // so the cap spans 190 to 210.
         renderContext.DrawSprite(h.Sprite,
                                  new Rect(new Point(0, 0), new Point(Width, 1)),
                                  new Point(p1.X - 10, p1.Y));

         var p2 = Convert(bottom, h.XCalc, h.YCalc);
         renderContext.DrawSprite(h.Sprite,
                                  new Rect(new Point(0, 0), new Point(Width, 1)),
                                  new Point(p2.X - 10, p2.Y));
      }

      /// <summary>
      /// Maps a data-space point to pixel space through the X and Y axis calculators.
      /// </summary>
      private static Point Convert(Point pt, ICoordinateCalculator<double> xCalc, ICoordinateCalculator<double> yCalc)
      { return new Point(xCalc.GetCoordinate(pt.X), yCalc.GetCoordinate(pt.Y)); }

      private class ErrorBarContext
      {
         public ICoordinateCalculator<double> XCalc { get; set; }
         public ICoordinateCalculator<double> YCalc { get; set; }

         public ISprite2D Sprite { get; set; }
         public IPen2D Pen { get; set; }
      }
      #endregion helper
   }
}
