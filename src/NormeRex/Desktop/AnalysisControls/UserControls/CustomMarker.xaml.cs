/*
 * A chart annotation that marks one data point (X1, Y1) of a series and lets the user flag or
 * unflag it by clicking. A left click, or a call to DeselectHighlightedFlag, runs ToggleFlag,
 * which asks the resolved ISeriesFlagging service whether the series may be flagged. It then flips
 * IsFlagged, records the point on the series and, for a flagged line series, rebuilds its plotted
 * data so flagged points are left out. Unflagging removes the marker from its surface. Setting
 * IsOutOfRange grays the marker and makes it ignore clicks.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NormeRex.PlugIns;
using NormeRex.PlugIns.AnalysisControl;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using SciChart.Charting.ChartModifiers;
using System.Linq;
using Charting;

namespace NormeRex.Desktop.AnalysisControls.UserControls
{
    /// <summary>
    /// Interaction logic for CustomMarker.xaml
    /// </summary>
    public partial class CustomMarker : CustomAnnotation
    {
        private readonly IDependencyContainer _container;

        public CustomMarker(IDependencyContainer container)
        {
            // The null check runs before InitializeComponent, so a missing container fails
            // construction before any XAML is loaded. The z-index of 100 draws the marker above
            // siblings in the same panel that have a lower z-index.
            _container = container ?? throw new ArgumentNullException(nameof(container));
            InitializeComponent();
            Panel.SetZIndex(this, 100);
        }

        /// <summary>
        /// The default is Marker.Circle. IsFlagged, LabelText, FillColor, RenderableSeries and
        /// MarkerSize register no default, so they start at false, null, the default Color and 0.0.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
            "Type", typeof (Marker), typeof (CustomMarker), new FrameworkPropertyMetadata(Marker.Circle));

        public static readonly DependencyProperty IsFlaggedProperty = DependencyProperty.Register(
            "IsFlagged", typeof(bool), typeof(CustomMarker));

        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register(
            "LabelText", typeof(string), typeof(CustomMarker));

        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register(
            "FillColor", typeof(Color), typeof(CustomMarker));

        public static readonly DependencyProperty RenderableSeriesProperty = DependencyProperty.Register(
            "RenderableSeries", typeof(BaseRenderableSeries), typeof(CustomMarker));

        public static readonly DependencyProperty MarkerSizeProperty = DependencyProperty.Register(
            "MarkerSize", typeof(double), typeof(CustomMarker));

        public static readonly DependencyProperty FlagTypeProperty = DependencyProperty.Register(
            "FlagType", typeof(FlagSizeEnum), typeof(CustomMarker), new PropertyMetadata(FlagSizeEnum.Medium));

        public static readonly DependencyProperty IsOutOfRangeProperty = DependencyProperty.Register(
            "IsOutOfRange", typeof(bool), typeof(CustomMarker),
            new FrameworkPropertyMetadata(false, OnIsOutOfRangeChanged));

        private IDependencyContainer Container => _container;

        /// <summary>
        /// This is resolved from the container on every access, not cached.
        /// </summary>
        private ISeriesFlagging SeriesFlagging => Container.Resolve<ISeriesFlagging>();

        public Marker Type
        {
            get => (Marker) GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public bool IsFlagged
        {
            get => (bool) GetValue(IsFlaggedProperty);
            set => SetValue(IsFlaggedProperty, value);
        }

        public string LabelText
        {
            get => (string) GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public Color FillColor
        {
            get => (Color) GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        public BaseRenderableSeries RenderableSeries
        {
            get => (BaseRenderableSeries) GetValue(RenderableSeriesProperty);
            set
            {
                // When the new series is flaggable but flagging is refused, only the cursor
                // changes. The series is still stored.
                if(value is IFlaggable flaggableSeries)
                {
                    if(!SeriesFlagging.CanFlag(flaggableSeries, true))
                    {
                        Cursor = CursorHolder.Cursor;
                    }
                }

                SetValue(RenderableSeriesProperty, value);
            }
        }

        public double MarkerSize
        {
            get => (double) GetValue(MarkerSizeProperty);
            set => SetValue(MarkerSizeProperty, value);
        }

        public FlagSizeEnum FlagType
        {
            get => (FlagSizeEnum) GetValue(FlagTypeProperty);
            set => SetValue(FlagTypeProperty, value);
        }

        private static void OnIsOutOfRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var marker = (CustomMarker) d;
            // The fill is set only here, from FillColor as it is at the moment IsOutOfRange
            // changes. A gray fill is replaced with FillColor when the value returns to false.
            if ((bool) e.NewValue)
            {
                marker.markerPath.Fill = new SolidColorBrush(Colors.Gray);
            }
            else
            {
                marker.markerPath.Fill = new SolidColorBrush(marker.FillColor);
            }
        }

        public bool IsOutOfRange
        {
            get => (bool) GetValue(IsOutOfRangeProperty);
            set => SetValue(IsOutOfRangeProperty, value);
        }

        public string Id { get; set; }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An out-of-range marker swallows the click, so it can't be toggled and the event does
            // not reach other handlers.
            if(IsOutOfRange)
            {
                e.Handled = true;
                return;
            }

            var modifier = (ParentSurface as SciChartSurface)?.ChartModifier as ModifierGroup;
            var selectionModifier = modifier?.ChildModifiers.OfType<PointSelectionModifier>().FirstOrDefault();
            // The click toggles only when the surface's modifier group holds a
            // PointSelectionModifier that isn't highlighted. If there is no such modifier, the
            // event is left unhandled.
            if(selectionModifier != null && !selectionModifier.IsHighlighted)
            {
                e.Handled = ToggleFlag();
            }
        }

        public bool DeselectHighlightedFlag()
        {
            var modifier = (ParentSurface as SciChartSurface)?.ChartModifier as ModifierGroup;
            var selectionModifier = modifier?.ChildModifiers.OfType<PointSelectionModifier>().FirstOrDefault();
            // The result is false only when a selection modifier exists and does not report this
            // point as highlighted. With no modifier, the flag is toggled unconditionally. The
            // (double) casts throw InvalidCastException if X1 or Y1 does not hold a double.
            if(selectionModifier != null && !selectionModifier.IsPointHighlighted((double) X1, (double) Y1, RenderableSeries))
            {
                return false;
            }

            return ToggleFlag();
        }

        private bool ToggleFlag()
        {
            if(RenderableSeries is IFlaggable flaggableSeries)
            {
                // When flagging is refused, true is returned so the caller marks the event
                // handled, even though nothing changed.
                if(!SeriesFlagging.CanFlag(flaggableSeries, true))
                {
                    return true;
                }
            }

            // IsFlagged is flipped before AddPoint, so the series receives the new state.
            IsFlagged = !IsFlagged;
            (RenderableSeries as IFlaggableChartSeries)?.AddPoint((double) X1, (double) Y1, IsFlagged);

            if(RenderableSeries is FlaggedLineRenderableSeries)
            {
                // This runs after AddPoint so the rebuilt data reflects the point's new flag
                // state.
                RequestDataUpdate();
            }
            ReadjustYAxisToAccommodateAnnotation();
            if(!IsFlagged)
            {
                // An unflagged marker removes itself, so a marker stays on the surface only while
                // its point is flagged.
                ParentSurface?.Annotations?.Remove(this);
            }

            return true;
        }

        private void RequestDataUpdate()
        {
            var flaggedSeries = RenderableSeries as FlaggedLineRenderableSeries;
            if(flaggedSeries == null)
            {
                return;
            }

            // The series' points are copied into a list. That same list becomes PointsInfo on both
            // the new data series and the renderable series, so it keeps every point, flagged or
            // not.
            var pointsInfo = flaggedSeries.PointsInfo.ToList();
            var dataSeries = new ErrorDataSeries
            {
                SeriesName = flaggedSeries.DataSeries.SeriesName,
                PointsInfo = pointsInfo
            };
            // Only unflagged points are plotted. Each point adds one value and one error, so
            // Errors stays index-aligned with the data. For example, with points A (unflagged), B
            // (flagged) and C (unflagged), the series plots A and C with two errors, while
            // PointsInfo still holds all three points.
            pointsInfo.Where(point => !point.IsFlagged).ToList().ForEach(point =>
            {
                dataSeries.Append(point.X, point.Y);
                dataSeries.Errors.Add(point.Error);
            });
            // The new data series replaces the old one instead of being edited in place.
            flaggedSeries.DataSeries = dataSeries;
            flaggedSeries.PointsInfo = pointsInfo;
        }

        private List<DataPoint> GetPointToAdd()
        {
            var flaggedSeries = RenderableSeries as FlaggedLineRenderableSeries;
            if(flaggedSeries == null)
            {
                return ((ErrorDataSeries) RenderableSeries.DataSeries).PointsInfo.ToList();
            }

            return ParentSurface.RenderableSeries.OfType<FlaggedLineRenderableSeries>()
                .Where(s => s.DataSeries.SeriesName.Equals(RenderableSeries.DataSeries.SeriesName, StringComparison.OrdinalIgnoreCase) &&
                            s.MatrixIndex.Equals(flaggedSeries.MatrixIndex))
                .Select<FlaggedLineRenderableSeries, IEnumerable<DataPoint>>(s => s.PointsInfo).Aggregate((c, a) => c.Concat(a))
                .OrderBy(p => p.X).ToList();
        }

        private bool ValidateMatch(DataPoint point) => Math.Abs(point.X - (double) X1) < Double.Epsilon && Math.Abs(point.Y - (double) Y1) < Double.Epsilon;
    }
}
