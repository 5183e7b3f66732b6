/*
 * Lets the user drag pairs of error-bar border lines on a chart to mark a subset range, and keeps
 * flagged line series' RangeMin/RangeMax in step with each pair. Pairs are registered as
 * BorderConstraintTracker objects, either from existing series or from new ones built in
 * AddSelectorPair. Mouse down records the series under the cursor; mouse move turns pixel movement
 * into data offsets and passes them through ShiftSeries, which accepts only moves that
 * CanShiftSeries allows. Mouse up raises a position-changed routed event when the drag moved the
 * selector, then resets the drag state. Every change to a border position is followed by a call
 * that rewrites the flagged series ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility.Mouse;
using Color = System.Windows.Media.Color;

namespace Charting
{
    internal class SubsetSelectorModifier : SciChart.Charting.ChartModifiers.ChartModifierBase
    {
        /// <summary>
        /// The border series being dragged or snapped; the mouse-move handler does nothing after
        /// the cursor update while this is null.
        /// </summary>
        private ErrorBarSeries currentSelector;
        /// <summary>
        /// Pixel position of the previous mouse event, so each move shifts by the data distance
        /// since that event rather than since the press.
        /// </summary>
        private System.Windows.Point lastMousePoint;
        /// <summary>
        /// Sum of offsets requested since the last mouse-up; a non-zero sum decides whether
        /// mouse-up raises the position-changed event, and mouse-up sets it back to zero.
        /// </summary>
        private double accumulatedOffset;
        private SciChart.Charting.Visuals.RenderableSeries.BaseRenderableSeries selectedSeries;
        /// <summary>
        /// Set when this modifier changed the surface cursor, so the cursor is set back to Arrow
        /// once and not on every move over empty space.
        /// </summary>
        private bool isCursorChanged;
        private const string LowSelectorName = "LowSelector";
        private const string HighSelectorName = "HighSelector";
        /// <summary>
        /// Every registered border pair; a series can belong to more than one pair, which is why
        /// lookups filter with Contains.
        /// </summary>
        private readonly System.Collections.Generic.List<BorderConstraintTracker> subsetSelectors =
            new System.Collections.Generic.List<BorderConstraintTracker>();

        public SubsetSelectorModifier()
        {
        }

        /// <summary>
        /// Registers two existing series as a border pair for a tag; both must have Type Inactive,
        /// or an InvalidOperationException is thrown.
        /// </summary>
        public void AddSubsetSelector(ErrorBarSeries firstSelector,
            ErrorBarSeries secondSelector,
            NormeRex.Desktop.AnalysisControls.Tags.TagValue tag)
        {
            if (firstSelector.Type != ToggleState.Inactive ||
                secondSelector.Type != ToggleState.Inactive)
                throw new System.InvalidOperationException("Only MoveableX series are allowed to be used as subset selectors.");

            // The pair is ordered by first X value: with X 5 and 3, the second series becomes the
            // lower border. When the values are equal, the second series is the lower one.
            ErrorBarSeries lowerSelector = DoubleUnbox.Unbox(firstSelector.DataSeries.XValues[0]) < DoubleUnbox.Unbox(secondSelector.DataSeries.XValues[0]) ? firstSelector : secondSelector;
            ErrorBarSeries upperSelector = lowerSelector == firstSelector ? secondSelector : firstSelector;
            BorderConstraintTracker subsetSelector =
                new BorderConstraintTracker(lowerSelector, upperSelector, tag,
                    SciChartSurfaceAsCaster.AsSciChartSurface(this.ParentSurface) != null ? SciChartSurfaceAsCaster.AsSciChartSurface(this.ParentSurface).Dispatcher : DispatcherHolder.Dispatcher);
            this.subsetSelectors.Add(subsetSelector);
            // Ranges are set once before the handler is attached, so the flagged series match the
            // starting border positions.
            this.UpdateFlaggedSeriesRange(subsetSelector);
            subsetSelector.ConstraintsChanged += this.SubsetSelectorOnConstraintsChanged;
        }

        /// <summary>
        /// Builds and raises the routed position-changed event for currentSelector, which must be
        /// set and must belong to at least one pair.
        /// </summary>
        private void RaiseSelectorPositionChanged()
        {
            // Joins the names of all tags whose pairs contain the selector, for example tags A and
            // B give "A, B".
            string tagNames =
                this.subsetSelectors.Where(
                        selector => selector.Contains(this.currentSelector))
                    .Select(selector => selector.Tag?.Name)
                    .Aggregate((left, right) => left + ", " + right);

            // Only the first pair containing the selector decides whether it is reported as the
            // low or the high border.
            NormeRex.Desktop.AnalysisControls.KineticSubsetSelectorType selectorType =
                this.subsetSelectors.FirstOrDefault(selector => selector.Contains(this.currentSelector)).LowerBorder == this.currentSelector
                    ? NormeRex.Desktop.AnalysisControls.KineticSubsetSelectorType.LowBorder
                    : NormeRex.Desktop.AnalysisControls.KineticSubsetSelectorType.HighBorder;

            NormeRex.Desktop.AnalysisControls.CustomEventArgs.SelectorPositionChangedEventArgs args = new NormeRex.Desktop.AnalysisControls.CustomEventArgs.SelectorPositionChangedEventArgs(
                NormeRex.Desktop.AnalysisControls.AnalysisControl.SelectorPositionChangedEvent, DoubleUnbox.Unbox(this.currentSelector.DataSeries.XValues[0]), selectorType, tagNames);
            base.RaiseEvent(args);
        }

        public bool HasSelectors()
        {
            return this.subsetSelectors.Any();
        }

        /// <summary>
        /// Creates a new untagged border pair from two values and limits, queued on the dispatcher
        /// at Loaded priority, so the series exist only after the call has returned.
        /// </summary>
        public void AddSelectorPair(double lowValue, double highValue, double minLimit,
            double maxLimit, Color strokeColor, int strokeThickness, double[] strokeDashArray)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                // Each border series holds one point: X is the border position, Y is NaN and the
                // error is 0.
                ErrorDataSeries lowDataSeries = new ErrorDataSeries { SeriesName = LowSelectorName };
                lowDataSeries.Append(lowValue, double.NaN);
                lowDataSeries.Errors.Add(0);

                ErrorBarSeries lowSeries = new ErrorBarSeries
                {
                    DataSeries = lowDataSeries,
                    Stroke = strokeColor,
                    StrokeThickness = strokeThickness,
                    StrokeDashArray = strokeDashArray,
                    Type = ToggleState.Inactive,
                    IsCursor = true,
                    IsVisible = true
                };
                this.ParentSurface.RenderableSeries.Add(lowSeries);

                ErrorDataSeries highDataSeries = new ErrorDataSeries { SeriesName = HighSelectorName };
                highDataSeries.Append(highValue, double.NaN);
                highDataSeries.Errors.Add(0);

                ErrorBarSeries highSeries = new ErrorBarSeries
                {
                    DataSeries = highDataSeries,
                    Stroke = strokeColor,
                    StrokeThickness = strokeThickness,
                    StrokeDashArray = strokeDashArray,
                    Type = ToggleState.Inactive,
                    IsCursor = true,
                    IsVisible = true
                };
                this.ParentSurface.RenderableSeries.Add(highSeries);

                ErrorBarSeries lowSelector = lowSeries;
                ErrorBarSeries highSelector = highSeries;
                // The pair has no tag, so range updates for it go to every flagged series on the
                // surface.
                BorderConstraintTracker subsetSelector = new BorderConstraintTracker(lowSelector, highSelector, null, SciChartSurfaceAsCaster.AsSciChartSurface(this.ParentSurface) != null ? SciChartSurfaceAsCaster.AsSciChartSurface(this.ParentSurface).Dispatcher : DispatcherHolder.Dispatcher)
                {
                    MinConstraint = minLimit,
                    MaxConstraint = maxLimit
                };
                this.subsetSelectors.Add(subsetSelector);
                this.UpdateAllFlaggedSeriesRange(subsetSelector);
            }));
        }

        /// <summary>
        /// Pushes borders back inside the pair's limits when the tracker reports changed
        /// constraints. For example, with MinConstraint 10 and the lower border at 7, the offset is
        /// 3 and the border moves to 10.
        /// </summary>
        private void SubsetSelectorOnConstraintsChanged(object sender, System.EventArgs eventArgs)
        {
            BorderConstraintTracker subsetSelector = OpaqueElementCaster.AsOpaqueElement(sender);
            if (subsetSelector == null)
                return;

            if (DoubleUnbox.Unbox(subsetSelector.LowerBorder.DataSeries.XValues[0]) <
                subsetSelector.MinConstraint)
            {
                double offset = subsetSelector.MinConstraint - DoubleUnbox.Unbox(subsetSelector.LowerBorder.DataSeries.XValues[0]);
                this.ShiftSeries(subsetSelector.LowerBorder, offset);
                // These shifts add to accumulatedOffset, so the next mouse-up can report them as a
                // move.
                this.accumulatedOffset += offset;
            }

            if (DoubleUnbox.Unbox(subsetSelector.UpperBorder.DataSeries.XValues[0]) >
                subsetSelector.MaxConstraint)
            {
                double offset = subsetSelector.MaxConstraint - DoubleUnbox.Unbox(subsetSelector.UpperBorder.DataSeries.XValues[0]);
                this.ShiftSeries(subsetSelector.UpperBorder, offset);
                this.accumulatedOffset += offset;
            }

            // Ranges are refreshed for the pairs that contain currentSelector, not for the sender.
            foreach (var selector in this.subsetSelectors.Where(
                         candidate => candidate.Contains(this.currentSelector)))
            {
                this.UpdateFlaggedSeriesRange(selector);
            }
        }

        /// <summary>
        /// Finds the first visible error-bar series hit within its stroke thickness. A hit on a
        /// series with Type Inactive means a vertical line moved along X; any other Type means a
        /// horizontal line.
        /// </summary>
        private SelectorHitTarget GetSelectorHitTarget()
        {
            Point mousePosition = Mouse.GetPosition(UIElementCaster.AsUIElement(this.ParentSurface.GridLinesPanel));

            foreach (var series in
               this.ParentSurface.RenderableSeries.OfType<ErrorBarSeries>())
            {
                if (series.IsVisible)
                {
                    if (series.HitTest(mousePosition,
                            series.StrokeThickness, true).IsHit)
                    {
                        return series.Type ==
                               ToggleState.Inactive
                            ? SelectorHitTarget.VerticalLine
                            : SelectorHitTarget.HorizontalLine;
                    }
                }
            }

            return SelectorHitTarget.None;
        }

        /// <summary>
        /// The collection is searched in reverse, so when series overlap, the one added last wins.
        /// </summary>
        private BaseRenderableSeries GetSeriesUnderMouse()
        {
            Point mousePosition = Mouse.GetPosition(UIElementCaster.AsUIElement(this.ParentSurface.GridLinesPanel));

            return
                this.ParentSurface.RenderableSeries.OfType<BaseRenderableSeries>()
                    .Reverse()
                    .ToList()
                    .FirstOrDefault(
                        series =>
                            series.HitTest(mousePosition,
                                series.StrokeThickness, true).IsHit &&
                            series.IsVisible);
        }

        /// <summary>
        /// A double-click on a border snaps it to its pair's limit: the lower border goes to
        /// MinConstraint and the upper one to MaxConstraint. For example, with MinConstraint 0 and
        /// the lower border at 4, the offset is -4.
        /// </summary>
        public override void OnModifierDoubleClick(ModifierMouseArgs e)
        {
            base.OnModifierDoubleClick(e);

            if (GetSelectorHitTarget() == SelectorHitTarget.None)
            {
                return;
            }

            // The hit-target check above looks only at error-bar series, while this lookup can
            // return any renderable series, so the result is filtered again on the next line.
            this.selectedSeries = this.GetSeriesUnderMouse();

            this.currentSelector = OpaqueViewCaster.AsOpaqueView(this.selectedSeries);
            if (this.currentSelector == null)
                return;

            BorderConstraintTracker subsetSelector = this.subsetSelectors.FirstOrDefault(
                selector => selector.Contains(this.currentSelector));

            if (subsetSelector == null)
            {
                return;
            }

            double offset;

            // Only the first pair containing the selector chooses which limit is used, even though
            // ranges are refreshed for every pair below.
            if (this.currentSelector.Equals(subsetSelector.LowerBorder))
                offset = subsetSelector.MinConstraint - DoubleUnbox.Unbox(this.currentSelector.DataSeries.XValues[0]);
            else
                offset = subsetSelector.MaxConstraint - DoubleUnbox.Unbox(this.currentSelector.DataSeries.XValues[0]);

            this.ShiftSeries(this.currentSelector, offset);
            // No event is raised here; the offset stays in accumulatedOffset until a mouse-up.
            this.accumulatedOffset += offset;

            foreach (var selector in this.subsetSelectors.Where(
                         candidate => candidate.Contains(this.currentSelector)))
            {
                this.UpdateFlaggedSeriesRange(selector);
            }

            if (this.currentSelector != null)
                e.Handled = true;
        }

        /// <summary>
        /// Starts a drag by storing the series under the cursor and the press position.
        /// Non-selector series are marked selected but leave the event unhandled, so other
        /// modifiers can still act on it.
        /// </summary>
        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            this.selectedSeries = this.GetSeriesUnderMouse();

            if (this.selectedSeries == null)
                return;

            this.selectedSeries.IsSelected = true;

            if (OpaqueViewCaster.AsOpaqueView(this.selectedSeries) == null)
            {
                e.Handled = false;
                return;
            }

            this.currentSelector = OpaqueViewCaster.AsOpaqueView(this.selectedSeries);
            this.lastMousePoint = e.MousePoint;

            if (this.currentSelector != null)
                e.Handled = true;
        }

        /// <summary>
        /// The cursor is updated on every move, whether or not a drag is in progress.
        /// </summary>
        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            base.OnModifierMouseMove(e);

            SciChartSurface surface = SciChartSurfaceAsCaster.AsSciChartSurface(this.ParentSurface);
            SelectorHitTarget hitTarget = this.GetSelectorHitTarget();

            if (surface != null)
            {
                switch (hitTarget)
                {
                    case SelectorHitTarget.VerticalLine:
                        surface.Cursor = Cursors.SizeWE;
                        this.isCursorChanged = true;
                        break;
                    case SelectorHitTarget.HorizontalLine:
                        surface.Cursor = Cursors.SizeNS;
                        this.isCursorChanged = true;
                        break;
                    default:
                        if (this.isCursorChanged)
                        {
                            surface.Cursor = Cursors.Arrow;
                            this.isCursorChanged = false;
                        }

                        break;
                }
            }

            if (this.currentSelector == null)
                return;

            if (TagValueSequenceCaster.AsItemSequence(this.currentSelector.DataSeries) == null)
            {
                throw new System.InvalidOperationException("Move Series modifier is only configured to work with XyDataSeries<double, double>");
            }

            Point mousePoint = e.MousePoint;

            double offset;

            // Series with Type Active move along Y and all others move along X. The offset is the
            // difference between the data values of the two pixel positions: if the axis maps
            // pixel 100 to 2.0 and pixel 110 to 2.5, the offset is 0.5.
            if (this.currentSelector.Type == ToggleState.Active)
            {
                var currentValue = this.currentSelector.YAxis.GetCurrentCoordinateCalculator().GetDataValue(mousePoint.Y);
                var previousValue = this.currentSelector.YAxis.GetCurrentCoordinateCalculator().GetDataValue(this.lastMousePoint.Y);
                offset = currentValue - previousValue;
            }
            else
            {
                var currentValue = this.currentSelector.XAxis.GetCurrentCoordinateCalculator().GetDataValue(mousePoint.X);
                var previousValue = this.currentSelector.XAxis.GetCurrentCoordinateCalculator().GetDataValue(this.lastMousePoint.X);
                offset = currentValue - previousValue;
            }

            this.ShiftSeries(this.currentSelector, offset);
            // The offset is added even when ShiftSeries refuses the move.
            this.accumulatedOffset += offset;

            // The last point advances even when the move was refused, so refused movement is
            // dropped rather than applied later.
            this.lastMousePoint = mousePoint;

            foreach (var selector in this.subsetSelectors.Where(
                         candidate => candidate.Contains(this.currentSelector)))
            {
                this.UpdateFlaggedSeriesRange(selector);
            }

            if (this.currentSelector != null)
                e.Handled = true;
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            if (this.selectedSeries != null)
            {
                this.selectedSeries.IsSelected = false;
                this.selectedSeries = BaseSeriesHolder.RenderableSeries;
            }

            // Ranges are refreshed for the final positions before the drag state is cleared below.
            foreach (var selector in this.subsetSelectors.Where(
                         candidate => candidate.Contains(this.currentSelector)))
            {
                this.UpdateFlaggedSeriesRange(selector);
            }

            if (this.currentSelector == null)
            {
                e.Handled = false;
                return;
            }

            // The event is raised only when the summed offset is not zero and the series still
            // belongs to a pair; a plain click with no movement raises nothing.
            if ((Math.Abs(this.accumulatedOffset) - 0.0) > System.Double.Epsilon)
            {
                if (this.IsBoundToAnySelector(this.currentSelector))
                {
                    this.RaiseSelectorPositionChanged();
                }
            }

            this.currentSelector = ChartNavigatorHolder.Navigator;
            this.accumulatedOffset = 0;

            e.Handled = true;
        }

        private bool IsBoundToAnySelector(ErrorBarSeries series)
        {
            return
                this.subsetSelectors.Any(
                    selector => selector.Contains(series));
        }

        /// <summary>
        /// Rebuilds the data series with every X value (Type Inactive) or every Y value (other
        /// types) moved by the offset. The values are copied before Clear so they can be appended
        /// again.
        /// </summary>
        private void ShiftSeries(ErrorBarSeries series, double offset)
        {
            ErrorDataSeries dataSeries = TagValueSequenceCaster.AsItemSequence(series.DataSeries);
            if (dataSeries == null)
                return;

            double[] xValues = dataSeries.XValues.ToArray();
            double[] yValues = dataSeries.YValues.ToArray();

            // Updates are suspended on both the surface and the data series, so the clear and the
            // append redraw once and never show an empty series.
            using (this.ParentSurface.SuspendUpdates())
            {
                using (dataSeries.SuspendUpdates())
                {
                    // A refused move returns before Clear, leaving the data unchanged.
                    if (!this.CanShiftSeries(series, offset))
                        return;

                    dataSeries.Clear();

                    switch (series.Type)
                    {
                        case ToggleState.Inactive:
                            dataSeries.Append(xValues.Select<double, double>(x => x + offset), yValues);
                            break;
                        default:
                            dataSeries.Append(xValues,
                                yValues.Select<double, double>(y => y + offset));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a shift is allowed. First comes an axis check, which runs only when the
        /// first axis passes SeriesFlagMarkerCast.TryCast. Then every pair containing the series
        /// must keep its order and limits.
        /// </summary>
        private bool CanShiftSeries(ErrorBarSeries series, double offset)
        {
            if (series.Type == ToggleState.Inactive)
            {
                var xAxis = this.ParentSurface.XAxes[0];
                if (SeriesFlagMarkerCast.TryCast(xAxis) != null)
                {
                    var xDataSeries = TagValueSequenceCaster.AsItemSequence(series.DataSeries);
                    if (xDataSeries != null)
                    {
                        // Refuses the move if any shifted value would be negative, or if the
                        // current first value is outside the axis visible range. The range test
                        // uses the value before the shift.
                        if (xDataSeries.XValues.Any<double>(x => x + offset < 0) ||
                            xDataSeries.XValues[0] <
                                    DoubleUnbox.Unbox(xAxis.VisibleRange.Min) ||
                            xDataSeries.XValues[0] >
                                    DoubleUnbox.Unbox(xAxis.VisibleRange.Max))
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                var yAxis = this.ParentSurface.YAxes[0];
                if (SeriesFlagMarkerCast.TryCast(yAxis) != null)
                {
                    ErrorDataSeries yDataSeries = TagValueSequenceCaster.AsItemSequence(series.DataSeries);
                    if (yDataSeries != null)
                    {
                        if (yDataSeries.YValues.Any<double>(y => y + offset < 0) ||
                            yDataSeries.YValues[0] <
                                    DoubleUnbox.Unbox(yAxis.VisibleRange.Min) ||
                            yDataSeries.YValues[0] >
                                    DoubleUnbox.Unbox(yAxis.VisibleRange.Max))
                        {
                            return false;
                        }
                    }
                }
            }

            // This pair check always compares X values, whatever the series Type.
            foreach (var selector in
                this.subsetSelectors.Where(candidate => candidate.Contains(series)))
            {
                double lowerX = DoubleUnbox.Unbox(selector.LowerBorder.DataSeries.XValues[0]);
                double upperX = DoubleUnbox.Unbox(selector.UpperBorder.DataSeries.XValues[0]);

                bool isWithinConstraints, isOrderKept;

                // The borders may touch but not cross, and the moved border must stay inside
                // [MinConstraint, MaxConstraint]. For example, with lower 2, upper 8 and limits 0
                // to 10, moving the lower border by +7 gives 9, which is above 8, so the move is
                // refused.
                if (series.Equals(selector.LowerBorder))
                {
                    isOrderKept = lowerX + offset <= upperX;
                    isWithinConstraints = lowerX + offset >= selector.MinConstraint &&
                                        lowerX + offset <= selector.MaxConstraint;
                }
                else
                {
                    isOrderKept = upperX + offset >= lowerX;
                    isWithinConstraints = upperX + offset >= selector.MinConstraint &&
                                        upperX + offset <= selector.MaxConstraint;
                }

                // A single failing pair refuses the move for every pair.
                if (!(isOrderKept && isWithinConstraints))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the pair's border X values into RangeMin and RangeMax of the tag's flagged
        /// series; an untagged pair updates every flagged series on the surface instead.
        /// </summary>
        private void UpdateFlaggedSeriesRange(BorderConstraintTracker subsetSelector)
        {
            if (subsetSelector.Tag == null)
            {
                this.UpdateAllFlaggedSeriesRange(subsetSelector);
                return;
            }

            foreach (var series in subsetSelector.Tag.Series.OfType<FlaggedLineRenderableSeries>())
            {
                series.RangeMin = DoubleUnbox.Unbox(subsetSelector.LowerBorder.DataSeries.XValues[0]);
                series.RangeMax = DoubleUnbox.Unbox(subsetSelector.UpperBorder.DataSeries.XValues[0]);
            }
        }

        /// <summary>
        /// Every flagged line series on the surface takes this pair's range, so the last untagged
        /// pair updated decides the range shown.
        /// </summary>
        private void UpdateAllFlaggedSeriesRange(BorderConstraintTracker subsetSelector)
        {
            foreach (var series in this.ParentSurface.RenderableSeries.OfType<FlaggedLineRenderableSeries>())
            {
                series.RangeMin = DoubleUnbox.Unbox(subsetSelector.LowerBorder.DataSeries.XValues[0]);
                series.RangeMax = DoubleUnbox.Unbox(subsetSelector.UpperBorder.DataSeries.XValues[0]);
            }
        }

        /// <summary>
        /// Result of the cursor hit test; it chooses the resize cursor and lets double-click act
        /// only when a selector line is hit.
        /// </summary>
        private enum SelectorHitTarget
        {
            None = 0,
            VerticalLine = 1,
            HorizontalLine = 2
        }
    }
}
