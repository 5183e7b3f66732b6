/*
 * Loads a chart description, given as XML or as a ready ChartType, into the SciChart surface of
 * the analysis control. LoadChart runs under chartLock and pushes most UI steps to the dispatcher
 * synchronously: clear the surface, apply settings, legend and tag keys, axes, chart content,
 * series, fit lines, annotations and axis unit selectors. Axes and series are built while surface
 * updates are suspended. Several steps go through small state objects that carry the owning
 * control and the chart config. After the next render the annotation overlay is initialized, and
 * axis range and size changes restart the delay engines.
 */
namespace NormeRex.Desktop.AnalysisControls
{
    using Charting;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.AnalysisControls.Tags;
    using SciChart.Charting.ChartModifiers;
    using SciChart.Charting.Visuals.Annotations;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;

    public partial class AnalysisControl : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Resets zoom by passing an empty mouse-args object to chartModifier's double-click
        /// handling, so it acts like a double-click on the chart.
        /// </summary>
        private void OnResetZoom(object sender, RoutedEventArgs e)
        {
            this.chartModifier.OnModifierDoubleClick(new SciChart.Core.Utility.Mouse.ModifierMouseArgs());
        }

        /// <summary>
        /// The overlay is resized at once, while restarting resizeDelay defers further resize
        /// handling.
        /// </summary>
        private void OnSciChartSurfaceSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateAnnotationOverlaySize();
            resizeDelay.Restart(ObjectHolder.Item);
        }

        /// <summary>
        /// Does nothing while AnnotationOverlay is null; otherwise it copies the surface's actual
        /// size and restarts fastDelayEngine.
        /// </summary>
        private void UpdateAnnotationOverlaySize()
        {
            if (this.AnnotationOverlay != null)
            {
                this.AnnotationOverlay.Width = this.ChartSurface.ActualWidth;
                this.AnnotationOverlay.Height = this.ChartSurface.ActualHeight;
                fastDelayEngine.Restart(ObjectHolder.Item);
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree: each child is tested before its own subtree is
        /// searched, so the first match in child order wins; returns null when nothing matches.
        /// </summary>
        private AnnotationSurface FindAnnotationSurface(DependencyObject parent)
        {
            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(parent); index++)
            {
                var child = VisualTreeHelper.GetChild(parent, index);
                var surface = child as AnnotationSurface;
                // Children that are not AnnotationSurface give a null name here and fall through
                // to the recursive search.
                if (surface?.Name == "PART_AnnotationsOverlaySurface")
                    return surface;

                var surface2 = FindAnnotationSurface(child);
                if (surface2 != null)
                    return surface2;
            }

            return null;
        }

        /// <summary>
        /// Init from Xml chart data.
        /// </summary>
        public void InitializeFromXml(string data)
        {
            // Deserialization and loading errors are logged and swallowed, so the caller gets no
            // exception; this includes the NotImplementedException LoadChart throws for calculated
            // fit lines.
            try
            {
                var chart = ModelSerializer.DeserializeString<ChartType>(data);
                InitializeFromChart(chart);
            }
            catch (Exception excp)
            {
                LogError("Unexpected error occurred while parsing chart xml.", excp);
            }
        }

        /// <summary>
        /// Initialize SciChart with chart data.
        /// </summary>
        public void InitializeFromChart(ChartType chart)
        {
            // chartLock serializes loads; when called off the UI thread, the lock stays held while
            // each Dispatcher.Invoke inside LoadChart waits for the UI thread.
            lock (chartLock)
                LoadChart(chart);
        }

        /// <summary>
        /// Try to initialize chart with chart data.
        /// </summary>
        private void LoadChart(ChartType chart)
        {
            // A null chart leaves the current chart and surface untouched.
            if (chart == null)
                return;

            // Chart is set first because the dispatched steps read it instead of taking a
            // parameter.
            Chart = chart;
            ChartId = Chart.Id;

            // Clear the render surface.
            Dispatcher.Invoke(DispatcherPriority.Send, new Action(ClearRenderSurface));

            // Apply the chart settings.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(ApplyChartSettings));
            // Throwing here comes after the surface was already cleared and settings applied, so
            // the control is left partly reset.
            if (Chart.FitLine != null)
            {
                if (Chart.FitLine.Type == ChartTypeFitLineType.Calculated)
                    throw new NotImplementedException("Calculated FitLine series is not currently supported.");
            }

            // Load the legend.
            ApplyLegend(Chart);
            // Updates resume when this block ends, before annotations and axis unit selectors are
            // applied.
            using (ChartSurface.SuspendUpdates())
            {
                // Build the axes.
                ApplyAxes(Chart);

                // Clear the previous chart content.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(ClearChartContent));
                if (Chart.Data.Series != null)
                {
                    isSeriesLoading = false;
                    kineticSubsetSelection = Chart.KineticSubsetSelection;

                    // Computed once for all series: if any series is special, every series is
                    // loaded with false, e.g. three series with one special give three calls with
                    // false.
                    bool anySpecialSeries = Chart.Data.Series.Any(DelegateCache.Shared.IsSpecialSeriesType);

                    foreach (ChartTypeDataSeries item in Chart.Data.Series)
                    {
                        IEnumerable<DataPoint> points = GetSeriesPoints(item, !anySpecialSeries);

                        // Add series.
                        BuildDataSeries(item, points, Chart.FitLine);
                    }

                    // Apply the fit lines.
                    ApplyFitLines(Chart);
                }

                if (Chart.Data.Annotation != null)
                {
                    // Create and add annotations.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(ApplyChartAnnotations));
                }

                // Values of every tag key are sorted before the first key is selected and its
                // values refreshed.
                foreach (TagKey tagKey in TagKeys)
                    tagKey.SortValues();

                // Add tag keys to use in the app.
                if (TagKeys.Any())
                {
                    // After Any, the null check only matters if the collection holds null entries.
                    var current = TagKeys.FirstOrDefault();
                    CurrentTagKey = current;
                    if (current != null)
                        current.IsSelected = true;

                    TagPanelVisibility = Visibility.Visible;

                    // Refresh the tag values for the selected tag key.
                    RefreshTagValues();
                }

                // Show the tag list only when there is more than one tag key.
                CurveListBox.Visibility = TagKeys.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

                // Get the chart annotation surface once rendered.
                ChartSurface.Rendered += SciChartSurfaceOnRendered;
            }

            // Apply the chart annotations.
            ApplyAnnotations(Chart);

            // Update the unit selectors for the axes.
            ApplyAxisUnits(Chart);
        }

        /// <summary>
        /// X axes configure SeriesComboBox and Y axes AxisComboBox; other IDs are ignored, and if
        /// two axes share an ID the later one wins.
        /// </summary>
        private void ApplyAxisUnits(ChartType chart)
        {
            var xAxes = chart.Axis;
            for (int i = 0; i < xAxes.Length; i++)
            {
                var axis = xAxes[i];
                switch (axis.Id)
                {
                    case ChartTypeAxisID.X:
                        ConfigureUnitsSelector(SeriesComboBox, axis);
                        break;
                    case ChartTypeAxisID.Y:
                        ConfigureUnitsSelector(AxisComboBox, axis);
                        break;
                }
            }
        }

        private void ConfigureUnitsSelector(ComboBox comboBox, ChartTypeAxis axis)
        {
            // Only time axes show a unit selector; for other axes the selector is hidden and its
            // selection left as it was.
            comboBox.Visibility = axis.NumberType == ChartTypeAxisNumberType.Time
                ? Visibility.Visible
                : Visibility.Collapsed;
            if (comboBox.Visibility == Visibility.Visible)
            {
                // Remove the event handler here.
                comboBox.SelectionChanged -= TimeUnitsSelectorOnSelectionChanged;

                // Preselect selector given KineticScale units.
                comboBox.SelectedIndex = axis.TimeKineticScaleTypeSpecified
                    ? (int) axis.TimeKineticScaleType
                    : 1;

                // Set units for selector.
                ApplyTimeViewType(comboBox, false);

                // Add event handler back.
                comboBox.SelectionChanged += TimeUnitsSelectorOnSelectionChanged;
            }
        }

        /// <summary>
        /// Called inside the SuspendUpdates block, so fit-line changes are drawn together with the
        /// series.
        /// </summary>
        private void ApplyFitLines(ChartType chart)
        {
            var state = new FitLineState { Owner = this, ChartConfig = chart };
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(state.ApplyKineticSubsetSelector));
        }

        /// <summary>
        /// When any entry has no data, the first two entries are returned as min and max, so at
        /// least two are needed; each empty one gets a vertical two-point line spanning the first Y
        /// axis range limit, placed at xStep for the first and at yErr for the second.
        /// </summary>
        private void SelectFitLineSeries(IReadOnlyList<ErrorBarSeries> lineSeries, TagValue tagValue, out ErrorBarSeries minError, out ErrorBarSeries maxError)
        {
            if (lineSeries.Any(DelegateCache.Shared.HasNoData))
            {
                GetErrorRange(out double xStep, out double yErr, tagValue);
                if (lineSeries[0].DataSeries?.Count == 0)
                {
                    var dataSeries0 = lineSeries[0].DataSeries as ErrorDataSeries;
                    if (dataSeries0 != null)
                    {
                        dataSeries0.Append(xStep, (double)ChartSurface.YAxes[0].VisibleRangeLimit.Min);
                        dataSeries0.Append(xStep, (double)ChartSurface.YAxes[0].VisibleRangeLimit.Max);

                        // Errors are added only when empty, giving one zero error for each of the
                        // two appended points.
                        if (dataSeries0.Errors.Count == 0)
                        {
                            dataSeries0.Errors.Add(0);
                            dataSeries0.Errors.Add(0);
                        }
                    }
                }

                if (lineSeries[1].DataSeries?.Count == 0)
                {
                    var dataSeries1 = lineSeries[1].DataSeries as ErrorDataSeries;
                    if (dataSeries1 != null)
                    {
                        dataSeries1.Append(yErr, (double)ChartSurface.YAxes[0].VisibleRangeLimit.Min);
                        dataSeries1.Append(yErr, (double)ChartSurface.YAxes[0].VisibleRangeLimit.Max);

                        if (dataSeries1.Errors.Count == 0)
                        {
                            dataSeries1.Errors.Add(0);
                            dataSeries1.Errors.Add(0);
                        }
                    }
                }

                minError = lineSeries[0];
                maxError = lineSeries[1];
                return;
            }

            // Otherwise min and max are picked by first X value over the whole list; an empty list
            // reaches here because Any is false, and Aggregate then throws
            // InvalidOperationException.
            minError = lineSeries.Aggregate(DelegateCache.Shared.MinByFirstX);
            maxError = lineSeries.Aggregate(DelegateCache.Shared.MaxByFirstX);
        }

        private void ApplyAnnotations(ChartType chart)
        {
            var state = new AnnotationState { Owner = this, ChartConfig = chart };
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(state.ApplyDescription));
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself at the end, so it runs once for each
        /// subscription LoadChart adds.
        /// </summary>
        private void SciChartSurfaceOnRendered(object sender, EventArgs eventArgs)
        {
            InitializeAnnotationOverlay();
            resizeDelay.Restart(ObjectHolder.Item);
            ChartSurface.XAxes[0].VisibleRangeChanged += (o, e) => fastDelayEngine.Restart(ObjectHolder.Item);
            ChartSurface.YAxes[0].VisibleRangeChanged += (o, e) => fastDelayEngine.Restart(ObjectHolder.Item);
            ChartSurface.Rendered -= SciChartSurfaceOnRendered;
        }

        /// <summary>
        /// XML enum values are cast by integer value, so each XML enum must share numbers with its
        /// SciChart counterpart; IsHidden is set only after the annotation is added and its tag
        /// values recorded.
        /// </summary>
        private void AddTextAnnotation(ChartTypeDataAnnotation annotation)
        {
            var textAnnotation = new TextAnnotation
            {
                X1 = annotation.X,
                Y1 = annotation.Y,
                Text = annotation.Text,
                CoordinateMode = ToEnum<SciChart.Charting.Visuals.Annotations.AnnotationCoordinateMode>((int)annotation.CoordinateMode),
                AnnotationCanvas = ToEnum<SciChart.Charting.Visuals.Annotations.AnnotationCanvas>((int)annotation.AnnotationCanvas),
                FontSize = annotation.FontSize,
                FontWeight = ToFontWeight(annotation.FontWeight),
                Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(annotation.Foreground) ?? defaultForeground)),
                VerticalAnchorPoint = ToEnum<SciChart.Charting.Visuals.Annotations.VerticalAnchorPoint>((int)annotation.VerticalAnchorPoint),
                HorizontalAnchorPoint = ToEnum<SciChart.Charting.Visuals.Annotations.HorizontalAnchorPoint>((int)annotation.HorizontalAnchorPoint)
            };
            ChartSurface.Annotations.Add(textAnnotation);
            AddAnnotationTagValues(annotation, textAnnotation);
            textAnnotation.IsHidden = annotation.Hidden;
        }

        /// <summary>
        /// Light and Bold map to the extremes of the OpenType range, 1 and 999; every other value
        /// maps to 400.
        /// </summary>
        private System.Windows.FontWeight ToFontWeight(SciChartFontWeight fontWeight)
        {
            switch (fontWeight)
            {
                case SciChartFontWeight.Light:
                    return System.Windows.FontWeight.FromOpenTypeWeight(1);
                case SciChartFontWeight.Bold:
                    return System.Windows.FontWeight.FromOpenTypeWeight(999);
                default:
                    return System.Windows.FontWeight.FromOpenTypeWeight(400);
            }   
        }

        /// <summary>
        /// Enum.ToObject does not validate, so an integer with no matching member gives an
        /// undefined enum value rather than an exception.
        /// </summary>
        private TEnum ToEnum<TEnum>(int value) where TEnum : struct => (TEnum)Enum.ToObject(typeof(TEnum), value);

        private void ApplyLegend(ChartType chart)
        {
            var state = new LegendState { Owner = this, ChartConfig = chart };
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(state.LoadTagKeys));
        }

        /// <summary>
        /// Right, Top and Bottom map directly; Left and any other value give LegendPlacement.Left.
        /// </summary>
        private LegendPlacement ToLegendPlacement(NormeRex.Data.Xml.Position position)
        {
            switch (position)
            {
                case NormeRex.Data.Xml.Position.Right:
                    return LegendPlacement.Right;
                case NormeRex.Data.Xml.Position.Top:
                    return LegendPlacement.Top;
                case NormeRex.Data.Xml.Position.Bottom:
                    return LegendPlacement.Bottom;
                default:
                    return LegendPlacement.Left;
            }
        }

        private void ApplyAxes(ChartType chart)
        {
            var state = new AxesState { ChartConfig = chart, Owner = this };
            // Send priority, as for ClearRenderSurface, so axes are built ahead of pending
            // normal-priority dispatcher work.
            Dispatcher.Invoke(DispatcherPriority.Send, new Action(state.BuildAxes));
        }
    }
}
