/*
 * Draws a line series by hand, leaving out data points marked as flagged in PointsInfo and, when
 * enabled, setting apart points outside an X range. InternalDraw converts every unflagged data
 * point to pixels, draws error bars through ErrorBarRenderer when the data series is an
 * ErrorDataSeries, then draws the line and one marker sprite per point. When constructed with
 * isOutOfRangeEnabled, the line is limited to points between RangeMin and RangeMax (widened by the
 * stroke thickness), markers outside that span are drawn gray, and CustomMarker annotations bound
 * to this series get IsOutOfRange updated. PointsInfo has to be assigned before drawing or calling
 * AddPoint, since both query it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NormeRex.Desktop.AnalysisControls.UserControls;
using NormeRex.PlugIns.AnalysisControl;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Drawing.Common;

// ReSharper disable once CheckNamespace
namespace Charting
{
   internal class FlaggedLineRenderableSeries : FastLineRenderableSeries, IFlaggableChartSeries, IFlaggable
   {
      #region fields

      private int _containerIndex;
      private int _matrixIndex;
      private bool _isInputField;
      /// <summary>
      /// Fixed at construction and exposed as InvertSelection; it switches on all range-based
      /// behaviour in InternalDraw.
      /// </summary>
      private readonly bool _isOutOfRangeEnabled;
      private double _rangeMin;
      private double _rangeMax;
      private bool _flaggingAllowed;
      /// <summary>
      /// Matched against data points by exact X and Y equality, not by index.
      /// </summary>
      private IEnumerable<DataPoint> _flaggedPoints;
      #endregion fields

      /// <summary>
      /// Initializes a new instance of the <see cref="FlaggedLineRenderableSeries"/> class.
      /// </summary>
      public FlaggedLineRenderableSeries(bool isOutOfRangeEnabled)
      {
         _isOutOfRangeEnabled = isOutOfRangeEnabled;
         AntiAliasing = true;
      }

      #region properties

      public int ContainerIndex {
         get { return _containerIndex; }
         set { _containerIndex = value; }
      }

      public int MatrixIndex {
         get { return _matrixIndex; }
         set { _matrixIndex = value; }
      }

      public bool IsInputField {
         get { return _isInputField; }
         set { _isInputField = value; }
      }

      public bool InvertSelection => _isOutOfRangeEnabled;

      public double RangeMin {
         get { return _rangeMin; }
         set {
            _rangeMin = value;
            // Invalidating the parent surface makes it redraw so the line, marker colours and
            // annotation flags follow the new bound.
            OnInvalidateParentSurface();
         }
      }

      public double RangeMax {
         get { return _rangeMax; }
         set {
            _rangeMax = value;
            OnInvalidateParentSurface();
         }
      }

      public bool FlaggingAllowed {
         get { return _flaggingAllowed; }
         set { _flaggingAllowed = value; }
      }

      public IEnumerable<DataPoint> PointsInfo {
         get { return _flaggedPoints; }
         set { _flaggedPoints = value; }
      }
      #endregion properties
      public void AddPoint(double value1, double value2, bool isFlagged)
      {
         // First throws InvalidOperationException when no entry has exactly these coordinates;
         // otherwise only the first match has its flag set.
         var point = PointsInfo.First(x => (Math.Abs(x.X - value1) < double.Epsilon && Math.Abs(x.Y - value2) < double.Epsilon));
         point.IsFlagged = isFlagged;
      }
      protected override void InternalDraw(IRenderContext2D renderContext, IRenderPassData renderPassData)
      {
         if (IsVisible == false)
         {
            renderContext.Clear();
            return;
         }

         var pointMarker = PointMarker as FlagPointMarker;

         var xCalc = XAxis.GetCurrentCoordinateCalculator();
         var yCalc = YAxis.GetCurrentCoordinateCalculator();

         var notFlaggedPoints = new List<Point>();

         for (var i = 0; i < DataSeries.Count; ++i)
         {
            // These casts unbox, so the series has to hold double X and Y values.
            var value1 = (double)DataSeries.XValues[i];
            var value2 = (double)DataSeries.YValues[i];
            var pt = new Point(value1, value2);

            // Flagged points are left out of both the line and the markers, so the line joins
            // their unflagged neighbours directly.
            if (PointsInfo.Any(dot => (Math.Abs(dot.X - pt.X) < double.Epsilon && Math.Abs(dot.Y - pt.Y) < double.Epsilon) && dot.IsFlagged) == false)
               notFlaggedPoints.Add(new Point(xCalc.GetCoordinate(pt.X), yCalc.GetCoordinate(pt.Y)));
         }

         // Error bars are drawn before the line and markers, which are then painted over them.
         var errorBars = DataSeries as ErrorDataSeries;
         if (errorBars != null) 
            renderContext.Draw(errorBars, XAxis, YAxis, PointsInfo);

         // Pixel bounds are widened by the stroke thickness; if RangeMin maps to pixel 100 with
         // thickness 2, low is 98.
         var low = xCalc.GetCoordinate(RangeMin) - StrokeThickness;
         var hi = xCalc.GetCoordinate(RangeMax) + StrokeThickness;

         var graphPen = renderContext.CreatePen(Stroke, true, StrokeThickness, 1,
            StrokeDashArray, PenLineCap.Round);
         // In range mode only points between low and hi feed the line; points outside still get
         // gray markers below.
         renderContext.DrawLines(graphPen,
            InvertSelection
               ? notFlaggedPoints.Where(pt => pt.X >= low && pt.X <= hi) 
               : notFlaggedPoints);

         // Two marker sprites share shape and size: one in the marker's fill colour for in-range
         // points, one gray for out-of-range ones.
         var flag = MarkerShapeFactory.CreateMarkerShape(pointMarker.Type, pointMarker.Width,
             new SolidColorBrush(pointMarker.Fill));
         var sprite = renderContext.CreateSprite(flag);

         var blueFlag = MarkerShapeFactory.CreateMarkerShape(pointMarker.Type, pointMarker.Width,
            new SolidColorBrush(Colors.Gray));
         var blueSprite = renderContext.CreateSprite(blueFlag);

         foreach (var pt in notFlaggedPoints)
         {
            // This condition mirrors the line filter above, so a point drawn gray is one the line
            // leaves out.
            if (InvertSelection && (pt.X < low || pt.X > hi))
            {
               renderContext.DrawSprite(blueSprite,
                  new Rect(new Point(0, 0), new Point(pointMarker.Width, pointMarker.Height)),
                  new Point(pt.X - pointMarker.Width / 2, pt.Y - pointMarker.Height / 2));
            }
            else
            {
               renderContext.DrawSprite(sprite,
                  new Rect(new Point(0, 0), new Point(pointMarker.Width, pointMarker.Height)),
                  new Point(pt.X - pointMarker.Width / 2, pt.Y - pointMarker.Height / 2));
            }
         }

         if (InvertSelection == false)
            return;

         var parentSurface = GetParentSurface();
         if (parentSurface == null)
            return;

         // The widened pixel bounds are mapped back to data units so they can be compared with
         // each annotation's X1.
         var dataLow = xCalc.GetDataValue(low);
         var dataHi = xCalc.GetDataValue(hi);

         // Only CustomMarker annotations tied to this series are updated; ToList is needed because
         // ForEach is a List method.
         parentSurface.Annotations.OfType<CustomMarker>()
            .Where(m => m.RenderableSeries == this)
            .ToList()
            .ForEach(m => {
               // A marker is out of range when its X1 falls outside dataLow..dataHi.
               m.IsOutOfRange = !((double)m.X1 >= dataLow && (double)m.X1 <= dataHi);
            });
      }
   }
}
