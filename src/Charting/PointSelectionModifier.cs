/*
 * Lets the user flag data points on a SciChart surface by left-clicking markers of flaggable
 * series, and shows an enlarged highlight shape with a tooltip while the mouse hovers over one.
 * Both mouse handlers start from GetHitTestInfos, which hit-tests every visible series that allows
 * flagging around the cursor, and each acts only on the first usable hit. A mouse move builds at
 * most one HighlightedPoint, reuses its highlight element when the same point is still hovered,
 * and ManageHighlights removes elements that are no longer hovered. A mouse down either passes an
 * existing CustomMarker annotation at the hit to DeselectHighlightedFlag, or adds the point to the
 * series and creates a new annotation. Container must be set before any mouse event, because
 * flagging rules are resolved through it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility.Mouse;
using SciChart.Core.Extensions;
using NormeRex.Desktop.AnalysisControls.UserControls;
using NormeRex.PlugIns;
using NormeRex.PlugIns.AnalysisControl;

namespace Charting
{
    internal partial class PointSelectionModifier : ChartModifierBase
    {
        #region Fields

        /// <summary>
        /// Supplies ISeriesFlagging on every access of SeriesFlagging; it is null until Container
        /// is assigned.
        /// </summary>
        private IDependencyContainer _container;
        /// <summary>
        /// Points currently hovered, together with the highlight shapes drawn for them; it is
        /// replaced on each mouse move.
        /// </summary>
        private List<HighlightedPoint> _highlightedPoints;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PointSelectionModifier"/> class.
        /// </summary>
        public PointSelectionModifier()
        {
            _highlightedPoints = new List<HighlightedPoint>();
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Fill of the enlarged hover shape; lime green unless it is set.
        /// </summary>
        public static readonly DependencyProperty SelectedPointBrushProperty =
            DependencyProperty.Register("SelectedPointBrush", typeof(Brush), typeof(PointSelectionModifier),
                new PropertyMetadata(new SolidColorBrush(Colors.LimeGreen)));

        #endregion

        #region public Properties

        public IDependencyContainer Container
        {
            get => _container;
            set => _container = value;
        }

        /// <summary>
        /// Resolved anew on each access rather than cached, so it reflects whatever the container
        /// returns at that moment.
        /// </summary>
        private ISeriesFlagging SeriesFlagging => Container.Resolve<ISeriesFlagging>();

        public Brush SelectedPointBrush
        {
            get => (Brush) GetValue(SelectedPointBrushProperty);
            set => SetValue(SelectedPointBrushProperty, value);
        }

        /// <summary>
        /// True while the last mouse move left at least one hovered point.
        /// </summary>
        public bool IsHighlighted => _highlightedPoints.Any();

        #endregion

        #region Public Methods

        public bool IsPointHighlighted(double x, double y, BaseRenderableSeries series)
        {
            // The inputs are rounded to 10 decimals, the same rounding GetCoordinates applies
            // before storing points, so a value from the same axis conversion matches. Comparing
            // against double.Epsilon amounts to exact equality.
            return _highlightedPoints.FirstOrDefault(_ => Math.Abs(_.X - Math.Round(x, 10)) < double.Epsilon && Math.Abs(_.Y - Math.Round(y, 10)) < double.Epsilon && _.Series.Equals(series)) != null;
        }

        /// <summary>
        /// Called when the mouse is pressed over the associated <see cref="SciChartSurface"/>
        /// </summary>
        /// <param name="e">Event args containing mouse event information</param>
        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            // Only left clicks on a real SciChartSurface are handled; other buttons leave the
            // event unhandled for other modifiers.
            if (e.MouseButtons != MouseButtons.Left || ParentSurface.As<SciChartSurface>() == null)
            {
                return;
            }

            base.OnModifierMouseDown(e);

            var hitTest = GetHitTestInfos();
            
            // Hits come in series order and the loop acts on at most one of them: every branch
            // ends in break except the out-of-range continue.
            foreach (var item in hitTest)
            {
                var render = item.Series.As<IFlaggable>();
                if (render != null)
                {
                    // When the flagging service refuses this series, the whole click is ignored,
                    // but e.Handled is still set below because a hit exists.
                    if (!SeriesFlagging.CanFlag(render, false))
                    {
                        break;
                    }
                }
                
                var newtrend = item.Series.As<FlaggedLineRenderableSeries>();
                if (newtrend != null && newtrend.InvertSelection)
                {
                    // With InvertSelection, only X values inside [RangeMin, RangeMax] can be
                    // flagged. A hit outside that range moves on to the next series' hit.
                    if (item.X < newtrend.RangeMin || item.X > newtrend.RangeMax)
                    {
                        continue;
                    }
                }

                var marker = GetMarker(item);
                // An annotation already at this exact point means the click toggles that flag, so
                // no second marker is created.
                if (marker != null)
                {
                    var state = marker.DeselectHighlightedFlag();
                    break;
                }
                
                // The point is added to the series before its annotation, and the annotation Id
                // then ties the selection to it.
                item.Series.As<IFlaggableChartSeries>()?.AddPoint(item.X, item.Y, true);
                var point = CreateMarker(item);
                ParentSurface.Annotations.Add(point);
                AddSelection(item, point.Id);
                break;
            }
            
            // A click that hit any flaggable point is marked handled, even when nothing was
            // flagged or toggled.
            if (!hitTest.Any())
            {
                return;
            }

            e.Handled = true;

        }

        private CustomMarker CreateMarker(SeriesHitInfo item)
        {
            // Matches the raw data X/Y exactly. When no stored point matches, the default label
            // StringHolder.Text and an empty Id are used.
            var customPoint = item.CustomPointMarker.Points.FirstOrDefault(_ => _.X.Equals(item.X) && _.Y.Equals(item.Y));
            var label = customPoint == null ? StringHolder.Text : customPoint.LabelText;
            var id = customPoint?.Id ?? string.Empty;

            var customMarker = new CustomMarker(Container)
                               {
                                   X1 = item.X,
                                   Y1 = item.Y,
                                   Id = id,
                                   FillColor = item.CustomPointMarker.Fill,
                                   MarkerSize = item.CustomPointMarker.Height,
                                   Type = item.CustomPointMarker.Type,
                                   RenderableSeries = item.Series,
                                   FlagType = item.CustomPointMarker.FlagType,
                                   IsFlagged = true,
                                   LabelText = label
                               };
            return customMarker;
        }

        private CustomMarker GetMarker(SeriesHitInfo item)
        {
            // Finds the annotation by series reference and raw data coordinates. The epsilon
            // comparison means the values must be equal, as produced by SeriesHitInfo.
            return ParentSurface.Annotations.OfType<CustomMarker>()
                .FirstOrDefault(_ => _.RenderableSeries == item.Series && Math.Abs((double)_.X1 - item.X) < double.Epsilon &&
                                     Math.Abs((double)_.Y1 - item.Y) < double.Epsilon);
        }

        private HitTestInfo GetHitTestInfo(BaseRenderableSeries series, Point mousePos)
        {
            // The hit radius is half the marker height, so a marker 10 pixels tall is hit within 5
            // pixels of its centre.
            double markerHeight = series.PointMarker.Height;
            return series.HitTest(mousePos, markerHeight * 0.5, false);
        }

        /// <summary>Called when the mouse moves over the associated <see cref="T:SciChart.Charting.Visuals.SciChartSurface" /></summary>
        /// <param name="e">Event args containing mouse event information</param>
        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            base.OnModifierMouseMove(e);
            
            var hitTest = GetHitTestInfos();
            
            // Holds at most one point, because the loop below breaks after the first hit.
            var newList = new List<HighlightedPoint>();
            
            foreach (var item in hitTest)
            {
                var render = item.Series.As<IFlaggable>();
                if (render != null)
                {
                    // If highlighting is refused, newList stays empty and ManageHighlights clears
                    // any previous highlight.
                    if (!SeriesFlagging.CanHighlight(render))
                        break;
                }

                var highlightedPoint = FilterMarkers(item);
                newList.Add(highlightedPoint);
                break;
            }

            SetPointerMouseCursor(newList);
            ManageHighlights(newList);
        }

        /// <summary>
        /// Reuses the shape already drawn for the same point, so hovering one point across many
        /// mouse moves does not stack new shapes on ModifierSurface.
        /// </summary>
        private HighlightedPoint FilterMarkers(SeriesHitInfo hit)
        {
            var roundPoint = GetCoordinates(hit);
            var highlightedPoint = new HighlightedPoint
            {
                Series = hit.Series, X = roundPoint.X, Y = roundPoint.Y
            };

            var existPoint = _highlightedPoints.FirstOrDefault(_ => _.IsSamePoint(highlightedPoint));
            highlightedPoint.HighlightedElement = existPoint != null
                ? existPoint.HighlightedElement
                : HitTestHighlightElement(hit, roundPoint);
            
            return highlightedPoint;
        }

        private Point GetCoordinates(SeriesHitInfo item)
        {
            // Converts the hit pixel back to data values on the first X and Y axes only. Rounding
            // to 10 decimals lets repeated conversions of the same pixel compare equal in
            // IsSamePoint and Equals.
            var x = Math.Round((double)((IAxisCore)ParentSurface.XAxes[0]).GetDataValue(item.HitTestInfo.HitTestPoint.X), 10);
            var y = Math.Round((double)((IAxisCore)ParentSurface.YAxes[0]).GetDataValue(item.HitTestInfo.HitTestPoint.Y), 10);
            return new Point(x, y);
        }

        private FrameworkElement HitTestHighlightElement(SeriesHitInfo item, Point roundPoint)
        {
            var series = item.Series.As<FlaggedLineRenderableSeries>();
            if (series != null)
            {
                if (series.InvertSelection)
                {
                    // Outside the allowed range no shape is drawn. The HighlightedPoint is still
                    // kept with a null element, so the hand cursor still shows.
                    if (roundPoint.X < series.RangeMin || roundPoint.X > series.RangeMax)
                    {
                        return null;
                    }
                }

                return HitTestHighlightElement(item.HitTestInfo, series.PointMarker);
            }
            return HitTestHighlightElement(item.HitTestInfo, item.Series.PointMarker);
        }

        private void ManageHighlights(List<HighlightedPoint> newList)
        {
            var oldList = _highlightedPoints;
            // Points still present in newList (by Equals: same series and coordinates) keep their
            // shape. Others get their tooltip closed and their shape removed from the surface.
            oldList.ForEach(_ =>
            {
                if (!newList.Contains(_) && _.HighlightedElement != null)
                {
                    ToolTipService.GetToolTip(_.HighlightedElement).As<ToolTip>().IsOpen = false;
                    var removed = ModifierSurface.Children.Remove(_.HighlightedElement);
                }
            });
            _highlightedPoints.Clear();
            // A copy, so later changes to newList do not reach the stored highlights.
            _highlightedPoints = new List<HighlightedPoint>(newList);
        }

        private void SetPointerMouseCursor(List<HighlightedPoint> newList)
        {
            var parentSurface = ParentSurface.As<SciChartSurface>();
            // Shows a hand while something is hovered. When nothing is, the cursor goes back to
            // Arrow only if this modifier had set the hand, so a cursor set elsewhere is left
            // alone.
            parentSurface.Cursor = newList.Any()
                ? Cursors.Hand
                : parentSurface.Cursor == Cursors.Hand
                    ? Cursors.Arrow
                    : parentSurface.Cursor;
        }

        private IReadOnlyList<SeriesHitInfo> GetHitTestInfos()
        {
            // With no flaggable series, the mouse position is never read and an empty result is
            // returned.
            var seriesList = GetRenderedSeriesInfo();

            if (!seriesList.Any()) 
                return new SeriesHitInfo[0];
            var mousePos = Mouse.GetPosition(ParentSurface.GridLinesPanel.As<UIElement>());
            // A SeriesHitInfo is built for every visible series before the IsHit filter, so any
            // flaggable series without an ErrorDataSeries or a FlagPointMarker throws here even
            // when the cursor is not over it.
            var hitTest = seriesList
                .Where(_ => _.IsVisible)
                .Select(_ => new SeriesHitInfo(GetHitTestInfo(_, mousePos), _))
                .Where(_ => _.HitTestInfo.IsHit).ToList();
            
            return hitTest;
        }
        
        #endregion

        #region Private Methods

        private IReadOnlyList<BaseRenderableSeries> GetRenderedSeriesInfo()
        {
            // Keeps series that implement IFlaggable, have FlaggingAllowed and are visible, in the
            // surface's series order.
            return ParentSurface.RenderableSeries.OfType<IFlaggable>()
                .Where(_ => _.FlaggingAllowed)
                .OfType<BaseRenderableSeries>()
                .Where(_ => _.IsVisible).ToList();
        }

        private FrameworkElement HitTestHighlightElement(HitTestInfo hitTestInfo, IPointMarker pointMarker)
        {
            // Only FlagPointMarker markers get a hover shape; other markers yield null and nothing
            // is drawn.
            var customMarker = pointMarker.As<FlagPointMarker>();
            if (customMarker == null)
            {
                return null;
            }

            // The shape is 1.5 times the marker height, e.g. 15 pixels for a 10-pixel marker. It
            // is centred by offsetting 7.5 pixels left and up from the hit point.
            double parentedMarkerSize = customMarker.Height * 1.5;

            var parentedMarker = MarkerShapeFactory.CreateMarkerShape(customMarker.Type, parentedMarkerSize, SelectedPointBrush);
            if (parentedMarker != null)
            {
                Canvas.SetLeft(parentedMarker, hitTestInfo.HitTestPoint.X - parentedMarkerSize / 2);
                Canvas.SetTop(parentedMarker, hitTestInfo.HitTestPoint.Y - parentedMarkerSize / 2);

                var xAxis = ParentSurface.XAxes[0];
                var yAxis = ParentSurface.YAxes[0];
                // Picks the first stored point whose pixel position lies strictly within
                // ±parentedMarkerSize of the hit on both axes (a 30×30 pixel box for a 10-pixel
                // marker), to find the label text.
                var data = customMarker.Points.FirstOrDefault(_ =>
                {
                    double x = xAxis.GetCoordinate(_.X);
                    double y = yAxis.GetCoordinate(_.Y);
                    return x < hitTestInfo.HitTestPoint.X + parentedMarkerSize &&
                           x > hitTestInfo.HitTestPoint.X - parentedMarkerSize &&
                           y < hitTestInfo.HitTestPoint.Y + parentedMarkerSize &&
                           y > hitTestInfo.HitTestPoint.Y - parentedMarkerSize;
                });
                var info = data == null ? StringHolder.Text : data.LabelText;
                if (!string.IsNullOrEmpty(info))
                {
                    // The tooltip is shown only if the created shape already has a ToolTip
                    // instance attached; none is created here.
                    var tooltip = ToolTipService.GetToolTip(parentedMarker).As<ToolTip>();
                    if (tooltip != null)
                    {
                        tooltip.Content = info;
                        tooltip.IsOpen = true;
                    }
                }
                ModifierSurface.Children.Add(parentedMarker);
            }

            // The shape is returned so ManageHighlights can later remove it and close its tooltip.
            return parentedMarker;
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Pairs a hit with its series and reads the raw data values at the hit index. Those raw
        /// values are used for annotations, while HighlightedPoint stores the rounded axis values.
        /// </summary>
        private class SeriesHitInfo
        {
            public SeriesHitInfo(HitTestInfo hitTestInfo, BaseRenderableSeries series)
            {
                HitTestInfo = hitTestInfo;
                Series = series;
                var errorDataSeries = series.DataSeries.As<ErrorDataSeries>();
                if (errorDataSeries == null)
                {
                    // Every hit series must use an ErrorDataSeries and a FlagPointMarker;
                    // otherwise construction throws.
                    throw new ArgumentNullException(nameof(DataSeries));
                }
                DataSeries = errorDataSeries;
                CustomPointMarker = series.PointMarker.As<FlagPointMarker>()
                    ?? throw new ArgumentNullException(nameof(DataSeries));
                X = DataSeries.XValues[HitTestInfo.DataSeriesIndex];
                Y = DataSeries.YValues[HitTestInfo.DataSeriesIndex];
            }
            
            public HitTestInfo HitTestInfo { get; }
            public BaseRenderableSeries Series { get; }
            public ErrorDataSeries DataSeries { get; }
            public FlagPointMarker CustomPointMarker { get; }
            public double X { get; }
            public double Y { get; }
        }

        /// <summary>
        /// Identifies a hovered point by series instance and rounded data coordinates, and carries
        /// the shape drawn for it, which may be null.
        /// </summary>
        private class HighlightedPoint
        {
            private BaseRenderableSeries _series;
            private double _x;
            private double _y;
            private FrameworkElement _highlightedElement;

            public BaseRenderableSeries Series
            {
                get => _series;
                set => _series = value;
            }

            public double X
            {
                get => _x;
                set => _x = value;
            }

            public double Y
            {
                get => _y;
                set => _y = value;
            }

            public FrameworkElement HighlightedElement
            {
                get => _highlightedElement;
                set => _highlightedElement = value;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is HighlightedPoint point))
                {
                    return false;
                }
                // Uses series reference equality and effectively exact coordinates. List.Contains
                // in ManageHighlights depends on this override.
                return point.Series == Series && Math.Abs(point.X - X) < double.Epsilon &&
                       Math.Abs(point.Y - Y) < double.Epsilon;
            }
            
            /// <summary>
            /// Applies the same rule as Equals, but typed and returning false for null.
            /// </summary>
            public bool IsSamePoint(HighlightedPoint point)
            {
                if (point == null)
                {
                    return false;
                }

                return point.Series == Series && Math.Abs(point.X - X) < double.Epsilon &&
                       Math.Abs(point.Y - Y) < double.Epsilon;
            }

            public override int GetHashCode()
            {
                // Equal points share the same series instance and identical X and Y, so they
                // format to the same string and hash alike.
                return $"{Series}_{X}_{Y}".GetHashCode();
            }
        }
            #endregion

    }
}
