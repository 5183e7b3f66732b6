/*
 * Flags and unflags chart points, handles the control's button and selector events, and keeps the
 * time-scale selectors in step with the axes. SetFlag sends a request either to a by-position
 * path, which matches points by Y value in the spline series of one matrix, or to a by-value path,
 * which finds one point by element id in named scatter series. Flagging adds CustomMarker
 * annotations; unflagging removes them and rebuilds the series' ErrorDataSeries from its unflagged
 * points. The isUpdatingScales field is shared by the scale methods so that setting a combo box
 * index in code does not run the user-change path again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Charting;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.AnalysisControls.Tags;
using NormeRex.Desktop.AnalysisControls.UserControls;
using NormeRex.PlugIns;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;

namespace NormeRex.Desktop.AnalysisControls
{
    /// <summary>
    ///     Interaction logic for AnalysisControl.xaml
    /// </summary>
    public partial class AnalysisControl : INotifyPropertyChanged, IDisposable
    {
        #region Private Methods

        /// <summary>
        /// Narrows the range by moving both ends inward: linear values are shifted directly, and
        /// other values are shifted in log10 space. Example (log): min 1, max 1000, factor 0.1
        /// gives logs 0 and 3 and a delta of 0.3, so max becomes about 501 and min about 2. The log
        /// branch needs both bounds to be positive.
        /// </summary>
        private static void ShiftLogRange(bool isLinear, ref double minValue, ref double maxValue, double factor)
        {
            if (isLinear)
            {
                double delta = GetClampedDifference(minValue, maxValue, factor);
                minValue += delta;
                maxValue -= delta;
            }
            else
            {
                double lowerValue = Math.Log10(maxValue);
                double upperValue = Math.Log10(minValue);

                double delta = GetClampedDifference(lowerValue, upperValue, factor);
                lowerValue -= delta;
                upperValue += delta;

                maxValue = Math.Pow(10d, lowerValue);
                minValue = Math.Pow(10d, upperValue);
            }
        }

        /// <summary>
        /// Calculates nudge (correction) to be applied to values that are collapsed when projecting to logarithmic scale.
        /// </summary>
        /// <param name="minValue">Actual minimum</param>
        /// <param name="maxValue">Actual maximum</param>
        /// <param name="factor">Padding factor</param>
        /// <returns>Value to add to minimum and substract from maximum</returns>
        private static double GetClampedDifference(double minValue, double maxValue, double factor)
        {
            // The absolute difference makes the argument order irrelevant, so callers may pass the
            // log values in either order.
            double range = Math.Abs(minValue - maxValue);
            // Collapsed or tiny ranges get MinBacking, and the next line makes MinBacking the
            // minimum in every case. Example: range 10 and factor 0.1 give 1, unless MinBacking is
            // larger.
            double delta = (range < MinBacking) ? MinBacking : range * factor;
            delta = Math.Max(delta, MinBacking);
            return delta;
        }

        #region Analysis Request - Flagging Data

        /// <summary>
        /// Set flag icon on point or remove existing one at the given flat reference
        /// </summary>
        /// <param name="flagReference">Reference to flag</param>
        public void SetFlag(FlagReference flagReference)
        {
            // Position references match points by Y value within a matrix. All other references
            // match one point by its element id.
            if (flagReference.IsPosition)
            {
                FlagSeriesPoints(flagReference);
                return;
            }

            FlagPointsByValue(flagReference);
        }

        private void FlagSeriesPoints(FlagReference flag)
        {
            foreach (FlaggableSplineSeries splineSeries in
                     ChartSurface.RenderableSeries.OfType<FlaggableSplineSeries>())
            {
                // MatrixIndex counts from 1 and flag.Matrix counts from 0, so flag.Matrix 0
                // matches MatrixIndex 1. A series with MatrixIndex -1 takes flags for every
                // matrix.
                if (splineSeries.MatrixIndex != flag.Matrix + 1 &&
                    splineSeries.MatrixIndex != -1)
                {
                    continue;
                }


                // Materialised so that ApplyFlagToSeries can test for emptiness and iterate
                // without running the filter twice.
                var selection = FilterPointsForFlag(splineSeries.PointsInfo, flag).ToArray();
                ApplyFlagToSeries(flag, splineSeries, selection);
            }
        }

        private void FlagPointsByValue(FlagReference flag)
        {
            // Position is raised by one to build the input series name, and only series whose name
            // matches exactly take part.
            string dataSeriesName =
                ChartHelpers.GenerateSeriesName(PointType.Input, flag.Position + 1, 1, StringHolder.Text);

            // This query is lazy, so it is evaluated again when the owning series is looked up
            // below.
            IEnumerable<FlaggedLineRenderableSeries> series =
                ChartSurface.RenderableSeries.OfType<FlaggedLineRenderableSeries>()
                      .Where(scatter => scatter.DataSeries.SeriesName == dataSeriesName);


            // Aggregate starts from an empty seed. If no series carries this name, the selection
            // is empty and the emptiness check below returns.
            List<DataPoint> selection = series
                                              .Select(scatter => scatter.PointsInfo.AsEnumerable())
                                              .Aggregate(Enumerable.Empty<DataPoint>(), (left, right) => left.Union(right))
                                              .OrderBy(point => point.X)
                                              .ToList();

            if (!selection.Any())
            {
                return;
            }

            // The union is ordered by X, so if several points share the id, the one with the
            // lowest X is chosen.
            DataPoint pointInfo = selection.FirstOrDefault(point => point.Id == flag.PmcElementId);
            if (pointInfo == null)
            {
                return;
            }

            // Looks up the owning series as the one whose PointsInfo holds the point.
            FlaggedLineRenderableSeries scatterSeries = series.FirstOrDefault(scatter => scatter.PointsInfo.Contains(pointInfo));
            // The single found point is wrapped as a one-element selection so that it goes through
            // the same path as position flags.
            ApplyFlagToSeries(flag, scatterSeries, pointInfo.AsArray());
        }

        private void ApplyFlagToSeries(FlagReference flag, IRenderableSeries renderableSeries, 
                                   IReadOnlyList<DataPoint> selection)
        {
            // An empty selection is a no-op for both flagging and unflagging.
            if (!selection.Any())
            {
                return;
            }


            // flag the selected points
            if (flag.FlagState)
            {
                // Flagging only adds markers; the data series is left as it is.
                AddFlagAnnotations(selection, renderableSeries);
                return;
            }


            // unflag the selected points and remove their flag annotations
            bool madeChanges = TransferFlaggedPoints(selection, renderableSeries, renderableSeries.DataSeries as ErrorDataSeries);
        }

        private IEnumerable<DataPoint> FilterPointsForFlag(IEnumerable<DataPoint> input, FlagReference flag)
        {
            // Uses an absolute tolerance of 1E-8 instead of exact equality, so Y 2.5 matches a
            // Vertical value of 2.500000001.
            return input.Where(point => Math.Abs(point.Y - flag.Vertical) < 1E-8);
        }

        /// <summary>
        /// Clears flags on every marker-carrying series backed by an ErrorDataSeries. Returns true
        /// if at least one flag marker was removed.
        /// </summary>
        public bool UnflagAllPoints()
        {

            bool madeChanges = false;

            foreach (IRenderableSeries renderableSeries in from IRenderableSeries renderableSeries in ChartSurface.RenderableSeries
                                                           where renderableSeries.ContainsMarkers
                                                           select renderableSeries)
            {
                {
                    var dataSeries = renderableSeries.DataSeries as ErrorDataSeries;
                    if (dataSeries == null)
                    {
                        continue;
                    }

                    // The series' own points serve as the selection, so every flagged marker whose
                    // id occurs in this series is removed.
                    if (TransferFlaggedPoints(dataSeries.PointsInfo, renderableSeries, dataSeries))
                    {
                        madeChanges = true;
                    }
                }
            }

            return madeChanges;
        }

        private bool TransferFlaggedPoints(IEnumerable<DataPoint> selection, IRenderableSeries renderableSeries, ErrorDataSeries dataSeries)
        {
            bool madeChanges = false;
            // The flagged markers are copied to a list first, because markers are removed from
            // Annotations inside the loop.
            foreach (CustomMarker customMarker in (from CustomMarker customMarker in ChartSurface.Annotations.OfType<CustomMarker>()
                                                  where customMarker.IsFlagged
                                                  select customMarker).ToList())
            {
                // Markers are tied to points only through Id, which AddFlagAnnotations copies from
                // the DataPoint.
                if (selection.FirstOrDefault(p => p.Id == customMarker.Id) != null)
                {
                    // the marker highlights one of the selected points, so the point is unflagged
                    (renderableSeries as IFlaggableChartSeries)?.AddPoint((double)customMarker.X1, (double)customMarker.Y1, false);

                    // save points and reset the data series in renderableSeries
                    List<DataPoint> pointsInfo = dataSeries.PointsInfo.ToList();
                    // A fresh series replaces the old one. PointsInfo keeps every point, but only
                    // unflagged points are appended for drawing.
                    var newSeries = new ErrorDataSeries
                    {
                        SeriesName = renderableSeries.DataSeries.SeriesName,
                        PointsInfo = pointsInfo,
                        AcceptsUnsortedData = true
                    };

                    foreach (DataPoint customPointInfo in pointsInfo.Where(p => !p.IsFlagged))
                    {
                        newSeries.Append(customPointInfo.X, customPointInfo.Y);
                        // Errors are added in step with Append, so each error stays at the same
                        // index as its plotted point.
                        newSeries.Errors.Add(customPointInfo.Error);
                    }

                    renderableSeries.DataSeries = newSeries;
                    FlaggedLineRenderableSeries scatterSeries = renderableSeries as FlaggedLineRenderableSeries;
                    if (scatterSeries != null)
                    {
                        // Scatter series keep PointsInfo in step because FlagPointsByValue
                        // searches this list to find a point's owner.
                        scatterSeries.PointsInfo = pointsInfo;
                    }

                    // The marker is removed after the series is rebuilt. The rebuild runs once for
                    // each matching marker.
                    bool removed = ChartSurface.Annotations.Remove(customMarker);
                    madeChanges = true;
                }
            }

            return madeChanges;
        }

        private void AddFlagAnnotations(IEnumerable<DataPoint> selection, IRenderableSeries renderableSeries)
        {
            // retrieve point marker object from series
            BaseRenderableSeries scatter = renderableSeries as BaseRenderableSeries;
            // Only series drawn with a FlagPointMarker can show flags; other series are skipped
            // without changes.
            FlagPointMarker marker = scatter?.PointMarker as FlagPointMarker;
            if (marker == null)
            {
                return;
            }

            // Each point is marked on the series and gets a CustomMarker that copies the series
            // marker's fill, size, type and flag type, so the flag matches the series style.
            foreach (DataPoint points in selection)
            {
                // mark the point as flagged in the series
                (renderableSeries as IFlaggableChartSeries)?.AddPoint(points.X, points.Y, true);

                // draw a flag marker on top of this point
                CustomMarker customMarker = new CustomMarker(Container)
                {
                    X1 = points.X,
                    Y1 = points.Y,
                    Id = points.Id,
                    FillColor = marker.Fill,
                    MarkerSize = marker.Height,
                    Type = marker.Type,
                    RenderableSeries = scatter,
                    FlagType = marker.FlagType,
                    IsFlagged = true,
                    LabelText = points.LabelText
                };

                ChartSurface.Annotations.Add(customMarker);
            }
        }

        #endregion

        #region Event Handling

        private void TagsOptions_OnClick(object sender, RoutedEventArgs e)
        {
            // Selection state is refreshed before the panel is shown, so it opens with the current
            // tag choices.
            UpdateTagsSelectionState();
            TagPanelVisibility = Visibility.Visible;
        }

        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            var currentButton = sender as ToggleButton;
            var key = currentButton?.DataContext as TagKey;
            if (key != null)
            {
                // Unchecking puts the button back to the key's IsSelected value, so the button's
                // state follows the key instead of the click.
                currentButton.IsChecked = key.IsSelected;
            }
        }

        private void ShowPropertiesButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Null-conditional: with no subscriber, the click does nothing.
            showPropertiesClickHandler?.Invoke(this, EventArgs.Empty);
        }

        private void SaveToLibraryButtonOnClick(object sender, RoutedEventArgs e)
        {
            SaveToLibraryClick?.Invoke();
        }

        private void LibraryCurveDetailsButtonOnClick(object sender, RoutedEventArgs e)
        {
            LibraryCurveDetailsClick?.Invoke();
        }

        protected virtual void RaiseScaleChanged(MatrixXAxisTimeViewType e)
        {
            // Called only from user-driven scale changes; syncing the scales in code passes
            // raiseEvent false and never reaches this.
            scaleChangedHandler?.Invoke(this, e);
        }

        #endregion

        #region Event Definitions

        /// <summary>
        /// Raised when a property changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // The accessors store handlers in the propertyChangedHandler field, which
            // OnPropertyChanged invokes.
            add { propertyChangedHandler += value; }
            remove { propertyChangedHandler -= value; }
        }

        /// <summary>
        /// Raise this event for a property that changes (as defined by PropertyCallerMemberNameAttribute)
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills propertyName with the calling member, so property setters can
            // call this with no argument.
            propertyChangedHandler?.Invoke(this,
                                    new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public void Dispose()
        {
            ChartSurface.Dispose();
            DescriptionPanel.Dispose();
        }

        #endregion

        #region Public Methods

        public void UpdateScaleSelectorsState(MatrixXAxisTimeViewType? transformTimeType, MatrixXAxisTimeViewType? measurementsTimeType)
        {
            // Returns if a sync is already running, or if neither selector is visible and there is
            // nothing to update.
            if (isUpdatingScales ||
                SeriesComboBox.Visibility != Visibility.Visible && AxisComboBox.Visibility != Visibility.Visible)
            {
                return;
            }

            // Set before SelectedIndex changes, so the SelectionChanged handler fired by those
            // changes returns at once.
            isUpdatingScales = true;

            //who is editing - measurements of transform?
            MatrixXAxisTimeViewType? metricsTimeType = string.Equals(ChartId, MeasurementsChartName)
                ? measurementsTimeType
                : transformTimeType ?? measurementsTimeType;

            // With no time type, index 1 is used. Otherwise the enum's integer value is the combo
            // index, so the enum order must match the combo items.
            int selectedIndex = metricsTimeType == null ? 1 : (int)metricsTimeType;
            if (SeriesComboBox.Visibility == Visibility.Visible)
            {
                SeriesComboBox.SelectedIndex = selectedIndex;
                // raiseEvent is false because this is a sync pushed from outside, and raising the
                // event would echo it back.
                ApplyTimeViewType(SeriesComboBox, false);
            }

            if (AxisComboBox.Visibility == Visibility.Visible)
            {
                AxisComboBox.SelectedIndex = selectedIndex;
                ApplyTimeViewType(AxisComboBox, false);
            }

            isUpdatingScales = false;
        }

        /// <summary>
        /// User selection path. Unlike UpdateScaleSelectorsState, it raises ScaleChanged.
        /// </summary>
        private void TimeUnitsSelectorOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isUpdatingScales)
            {
                return;
            }

            isUpdatingScales = true;
            // The guard also blocks nested selection changes caused by the label updates.
            ApplyTimeViewType(sender, true);

            isUpdatingScales = false;
        }

        /// <summary>
        /// Actual Scale Change handler: Format labels and raise ScaleTimeChanged event
        /// </summary>
        /// <param name="sender">Input. Event sender</param>
        /// <param name="raiseEvent">Input. If TRUE raise ScaleTimeChanged event</param>
        private void ApplyTimeViewType(object sender, bool raiseEvent)
        {
            // Any sender other than SeriesComboBox is treated as AxisComboBox. SeriesComboBox
            // drives the X axes and AxisComboBox drives the Y axes.
            bool isXAxisControl = sender.Equals(SeriesComboBox);
            ComboBox metricsScaleComboBox = isXAxisControl ? SeriesComboBox : AxisComboBox;
            // SelectedIndex must be a valid index into labelProviders; the same index is cast to
            // the view type below.
            NumericLabelProvider labelProvider = labelProviders[metricsScaleComboBox.SelectedIndex];

            (isXAxisControl ? ChartSurface.XAxes : ChartSurface.YAxes).ForEach(axis => axis.LabelProvider = labelProvider);

            MatrixXAxisTimeViewType viewType = (MatrixXAxisTimeViewType)metricsScaleComboBox.SelectedIndex;
            // Annotation labels are rescaled with the same view type as the axis labels, so the
            // two stay consistent.
            ScaleAnnotationLabels(isXAxisControl, viewType);

            if (raiseEvent)
            {
                RaiseScaleChanged(viewType);
            }
        }

        #endregion
    }
}
