/*
 * Handles series styling, tag-based filtering and data-bound calculation for the analysis chart.
 * Appearance data read from the chart definition is turned into wrapper values, with defaults
 * filling any unset field. Each series or annotation is registered under one value per tag key.
 * Checkbox, toggle and show/hide-all handlers then change value visibility, which
 * ApplyTagValueVisibility pushes to matching series, annotations and custom series entries. The
 * tag panel's current key, its values and the Single or Multi selection mode are shared by all the
 * tag methods.
 */
using Charting;
using NormeRex.Data.Xml;
using NormeRex.Desktop.AnalysisControls.Tags;
using NormeRex.Desktop.AnalysisControls.UserControls;
using SciChart.Charting;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility.Mouse;
using SciChart.Drawing.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace NormeRex.Desktop.AnalysisControls
{
    public partial class AnalysisControl
    {
        #region Methods

        /// <summary>
        /// Only sets the dash array when the data explicitly specifies a dash type, so a previously
        /// assigned array is kept otherwise.
        /// </summary>
        private void ApplyLineDash(ChartTypeDataSeries data, AppearanceWrapper appearanceWrapper)
        {
            if (!data.Appearance.LineDashTypeSpecified)
            {
                return;
            }

            appearanceWrapper.LineDashArray = this.GetLineDashArray(data.Appearance.LineDashType);
        }

        /// <summary>
        /// Without any appearance block the series is drawn as default circle markers with no line;
        /// otherwise each property falls back to its own default when unspecified.
        /// </summary>
        private void ApplySeriesAppearance(ChartTypeDataSeries data, AppearanceWrapper appearanceWrapper)
        {
            if (data.Appearance == null)
            {
                appearanceWrapper.MarkerSize = DefaultPointMarkerSize;
                appearanceWrapper.MarkerColor = this.DefaultMarkerColor;
                appearanceWrapper.MarkerType = Marker.Circle;
                appearanceWrapper.LineShow = false;
                appearanceWrapper.LineColor = Colors.Transparent;
                appearanceWrapper.LineWidth = 0;
                appearanceWrapper.LineDashArray = null;
            }
            else
            {
                // A line is shown only if LineShow is both specified and true.
                appearanceWrapper.LineShow = data.Appearance.LineShowSpecified && data.Appearance.LineShow;

                // An empty colour string uses DefaultLineColor; a non-empty string is parsed by
                // the WPF ColorConverter, with DefaultLineColor used if conversion yields null.
                appearanceWrapper.LineColor = !String.IsNullOrEmpty(data.Appearance.LineColour) ? (Color)(ColorConverter.ConvertFromString(data.Appearance.LineColour) ?? this.DefaultLineColor) : this.DefaultLineColor;

                // The width is truncated to an integer, defaulting to 1 pixel when unspecified.
                appearanceWrapper.LineWidth = data.Appearance.LineWidthSpecified ? (Int32)(data.Appearance.LineWidth) : 1;

                ApplyLineDash(data, appearanceWrapper);
                ApplyMarkerAppearance(data.Appearance, appearanceWrapper, data.Type);
            }
        }

        /// <summary>
        /// Fills marker size, colour and shape, each from the appearance when specified and from a
        /// default otherwise.
        /// </summary>
        private void ApplyMarkerAppearance(ChartTypeDataSeriesAppearance appearance, AppearanceWrapper appearanceWrapper, ChartTypeDataSeriesType type)
        {
            // An unspecified size gives 5 for colorPlotPoint series and DefaultPointMarkerSize for
            // every other type.
            appearanceWrapper.MarkerSize = appearance.MarkerSizeSpecified ? appearance.MarkerSize : (type == ChartTypeDataSeriesType.colorPlotPoint ? 5 : DefaultPointMarkerSize);

            appearanceWrapper.MarkerColor = !String.IsNullOrEmpty(appearance.MarkerColour) ? (Color)(ColorConverter.ConvertFromString(appearance.MarkerColour) ?? this.DefaultMarkerColor) : this.DefaultMarkerColor;

            appearanceWrapper.MarkerType = appearance.MarkerSpecified ? appearance.Marker : Marker.Circle;
        }

        private void OnTagKeyClick(object sender, RoutedEventArgs e)
        {
            SelectTagKey(((sender as ToggleButton)?.DataContext) as TagKey);
        }

        /// <summary>
        /// Clicking the key that is already selected only reopens the panel. Any other key becomes
        /// the sole selected one, and its values become the panel's current values.
        /// </summary>
        private void SelectTagKey(TagKey selectedTagKey)
        {
            if (selectedTagKey == null)
            {
                return;
            }

            if (selectedTagKey.IsSelected)
            {
                this.TagPanelVisibility = Visibility.Visible;
                selectedTagKey.IsSelected = true;
                return;
            }

            foreach (TagKey tagKey in this.TagKeys)
            {
                tagKey.IsSelected = false;
            }

            selectedTagKey.IsSelected = true;

            this.CurrentTagKey = selectedTagKey;
            this.CurrentTagValues = selectedTagKey.Values;

            // Reapplies the new key's visibility to the chart before the panel is shown and its
            // option buttons are updated.
            this.RefreshTagValues();

            this.TagPanelVisibility = Visibility.Visible;

            this.OnUpdateTagPanelOptionButtons();
        }

        /// <summary>
        /// Pushes each current value's visibility to the chart, then brings the selection into line
        /// with the mode.
        /// </summary>
        private void RefreshTagValues()
        {
            foreach (TagValue tagValue in this.CurrentTagKey.Values)
            {
                if (tagValue != null)
                {
                    this.ApplyTagValueVisibility(tagValue);
                }
            }

            if (this.TagSelection == TagSelection.Multi)
            {
                this.UpdateTagsSelectionState();
            }
            else
            {
                // In Single mode the first visible value with a name is kept and every other named
                // value is hidden. For example, with visible values A, B and C, only A stays
                // shown. Unnamed values, which hold untagged items, are left as they are.
                var tagValues = this.CurrentTagKey?.Values.ToList();
                var firstTag = tagValues.FirstOrDefault(tag => !String.IsNullOrEmpty(tag.Name) && tag.IsVisible);
                if (firstTag != null)
                {
                    foreach (TagValue otherTag in tagValues.Where(tag => tag != firstTag))
                    {
                        if (!String.IsNullOrEmpty(otherTag.Name))
                        {
                            otherTag.IsVisible = false;
                            this.ApplyTagValueVisibility(otherTag);
                        }
                    }
                }
            }

        }

        private void OnHideTagValuesPanel(object sender, RoutedEventArgs e)
        {
            this.TagPanelVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Computes the tri-state selection for the Multi-mode panel and does nothing in Single
        /// mode or when there are no values.
        /// </summary>
        private void UpdateTagsSelectionState()
        {
            if (this.CurrentTagKey == null || !this.CurrentTagKey.Values.Any() || this.TagSelection == TagSelection.Single)
            {
                return;
            }

            if (this.CurrentTagKey.Values.All((value) => value.IsVisible))
            {
                this.TagsSelection = TagValuesSelectionEnum.AllTagsSelected;
            }
            else if (this.CurrentTagKey.Values.All((value) => !value.IsVisible))
            {
                this.TagsSelection = TagValuesSelectionEnum.NoAllTagsSelected;
            }
            else
            {
                // A mix of visible and hidden values is expressed by combining both flags.
                this.TagsSelection = TagValuesSelectionEnum.AllTagsSelected | TagValuesSelectionEnum.NoAllTagsSelected;
            }
        }

        /// <summary>
        /// Reads the TagValue bound to the clicked checkbox, whose IsVisible already reflects the
        /// new check state.
        /// </summary>
        private void HandleTagValueCheckBox(Object cutomeObject)
        {
            TagValue tagValue = (cutomeObject as CheckBox)?.DataContext as TagValue;

            if (tagValue == null)
            {
                return;
            }

            if (tagValue.IsVisible)
            {
                this.ApplyTagValueVisibility(tagValue);

                // In Single mode, checking one value hides all the others.
                if (this.TagSelection == TagSelection.Single)
                {
                    foreach (TagValue tagV in this.CurrentTagKey.Values.Where(value => value != tagValue))
                    {
                        tagV.IsVisible = false;
                        this.ApplyTagValueVisibility(tagV);
                    }
                }
            }
            else
            {
                // In Single mode a named value cannot be left without a visible companion. If
                // unchecking leaves no visible named value, the value is re-checked and nothing is
                // applied, so the chart keeps showing it.
                if (this.TagSelection == TagSelection.Single)
                {
                    if (!this.CurrentTagKey.Values.Any((value) => !String.IsNullOrEmpty(value.Name) && value.IsVisible))
                    {
                        tagValue.IsVisible = true;
                    }

                    return;
                }

                this.ApplyTagValueVisibility(tagValue);
            }
        }

        /// <summary>
        /// Custom series entries are matched to the value by exact, case-sensitive name. The
        /// value's own series and annotations then follow its visibility, with annotations using
        /// the inverted IsHidden flag.
        /// </summary>
        private void ApplyTagValueVisibility(TagValue tagValue)
        {
            foreach (var customSeriesInfo in this.CustomSeriesCollection.Where(series => String.Equals(series.Name, tagValue.Name)))
            {
                customSeriesInfo.IsVisible = tagValue.IsVisible;
            }

            foreach (BaseRenderableSeries series in tagValue.Series)
            {
                series.IsVisible = tagValue.IsVisible;
            }

            foreach (AnnotationBase annotation in tagValue.Annotations)
            {
                annotation.IsHidden = !tagValue.IsVisible;
            }

            // The description panel follows the selected tag only in Single mode, and only when a
            // value becomes visible.
            if (this.TagSelection == TagSelection.Single && this.DescriptionPanel.Mode == DescriptionMode.TagSelection)
            {
                if (tagValue.IsVisible)
                {
                    this.DescriptionPanel.ChangeSelectedTag(tagValue.Name);
                }
            }
        }

        /// <summary>
        /// Registers the renderable series under one value per tag key. Untagged series get an
        /// empty-named value on every key. Otherwise the comma-separated tags map by position to
        /// keys, so "A, B" yields "A" on the first key and "B" on the second after trimming spaces.
        /// </summary>
        private void AddSeriesTagValues(ChartTypeDataSeries dataSeries, BaseRenderableSeries renderableSeries, Boolean isVisible)
        {
            if (String.IsNullOrEmpty(dataSeries.Tags))
            {
                foreach (TagKey tagKey in this.TagKeys)
                {
                    TagValue tagValue = tagKey.AddValue(String.Empty, renderableSeries, isVisible);
                }
            }
            else
            {
                var tagValues = dataSeries.Tags.Split(',');

                for (Int32 i = 0; i < tagValues.Length; i++)
                {
                    var value = tagValues[i].Trim(' ');
                    TagValue tagValue = this.TagKeys[i].AddValue(value, renderableSeries, isVisible);
                }
            }
        }

        /// <summary>
        /// Works the same as AddSeriesTagValues for annotations, with initial visibility being the
        /// inverse of the annotation's Hidden flag.
        /// </summary>
        private void AddAnnotationTagValues(ChartTypeDataAnnotation dataAnnotation, AnnotationBase annotation)
        {
            if (String.IsNullOrEmpty(dataAnnotation.Tags))
            {
                foreach (TagKey tagKey in this.TagKeys)
                {
                    TagValue tagValue = tagKey.AddValue(String.Empty, annotation, !dataAnnotation.Hidden);
                }
            }
            else
            {
                var tagValues = dataAnnotation.Tags.Split(',');

                for (Int32 i = 0; i < tagValues.Length; i++)
                {
                    var value = tagValues[i].Trim(' ');
                    TagValue tagValue = this.TagKeys[i].AddValue(value, annotation, !dataAnnotation.Hidden);
                }
            }
        }

        private void OnSurfaceRendered(Object sender, RenderedEventArgs e)
        {
            // Queues ShowRenderSurface at Background priority so it runs after pending
            // higher-priority dispatcher work, not inside the render event.
            var renderSurfaceDispatcherObject = this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(this.ShowRenderSurface));
        }

        private void OnShowAllSeries(Object sender, RoutedEventArgs e)
        {
            this.SetAllTagValuesVisible(true);
            this.OnUpdateTagPanelOptionButtons();
        }

        private void OnHideAllSeries(Object sender, RoutedEventArgs e)
        {
            this.SetAllTagValuesVisible(false);
        }

        /// <summary>
        /// Sets every current value to the given visibility, then runs RefreshTagValues. In Single
        /// mode that refresh leaves only the first named value visible, so "show all" effectively
        /// shows one.
        /// </summary>
        private void SetAllTagValuesVisible(Boolean isVisible)
        {
            foreach (TagValue tagValue in this.CurrentTagKey.Values)
            {
                if (tagValue != null)
                {
                    tagValue.IsVisible = isVisible;
                    this.ApplyTagValueVisibility(tagValue);
                }
            }

            this.RefreshTagValues();

            // Sends the chart modifier a synthetic double-click with empty mouse arguments.
            this.chartModifier.OnModifierDoubleClick(new ModifierMouseArgs());
        }

        /// <summary>
        /// The reset-zoom button is visible only after a zoom and is collapsed again when a zoom is
        /// skipped.
        /// </summary>
        private void OnZoomOccurred(Object sender, EventArgs e)
        {
            this.ResetZoomButton.Visibility = Visibility.Visible;
        }

        private void OnZoomSkipped(Object sender, EventArgs e)
        {
            this.ResetZoomButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs after the checkbox has toggled, so the visibility change is applied before the
        /// tri-state selection and option buttons are recomputed.
        /// </summary>
        private void OnCheckBoxClicked(Object sender, RoutedEventArgs e)
        {
            this.HandleTagValueCheckBox(sender);
            this.UpdateTagsSelectionState();

            this.OnUpdateTagPanelOptionButtons();
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so UpdateAnnotationPositions has finished at Send
        /// priority, the highest, before this returns.
        /// </summary>
        private void RefreshOnSendPriority()
        {
            var updateAnnotations = this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(this.UpdateAnnotationPositions));
        }

        /// <summary>
        /// Runs RefreshFlaggablePoints synchronously at Normal priority.
        /// </summary>
        private void RefreshOnNormalPriority()
        {
            var updateOpq = this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(this.RefreshFlaggablePoints));
        }

        /// <summary>
        /// Converts the data values to pixel coordinates on the first X and Y axes. The minX output
        /// receives the X coordinate and the maxX output receives the Y coordinate.
        /// </summary>
        private void ConvertToCoordinates(Double minRangeX, Double minRangeY, out Double minX, out Double maxX)
        {
            IAxis xAxis = this.ChartSurface.XAxes[0];
            IAxis yAxis = this.ChartSurface.YAxes[0];

            minX = xAxis.GetCoordinate(minRangeX);
            maxX = yAxis.GetCoordinate(minRangeY);
        }

        /// <summary>
        /// Widens the caller's bounds, passed by ref, over the visible series. Series backed by
        /// XyDataSeries&lt;Double, Double&gt; come first, because OrderBy puts false keys before
        /// true.
        /// </summary>
        private void GetSeriesDataBounds(Boolean minRangeXDefined, Boolean minRangeYDefined, ref Double minX, ref Double maxX, ref Double minY, ref Double maxY)
        {
            foreach (var series in this.ChartSurface.RenderableSeries.Where((seriesTemp) => seriesTemp.IsVisible).OrderBy((seriesTemp) => !(seriesTemp.DataSeries is XyDataSeries<Double, Double>)))
            {
                ErrorBarSeries cursorSeries = series as ErrorBarSeries;

                if (cursorSeries != null)
                {
                    // A cursor series contributes to one axis only: X values when its Type is the
                    // default ToggleState, and Y values when its Type is Active.
                    if (cursorSeries.IsCursor)
                    {
                        for (Int32 i = 0; i < (series.DataSeries.XValues.Count | series.DataSeries.YValues.Count); i++)
                        {
                            KeyValuePair<Double, Double> value = new KeyValuePair<Double, Double>((Double)series.DataSeries.XValues[i], (Double)series.DataSeries.YValues[i]);

                            // When a minimum range is defined for an axis, points with a
                            // non-positive value on that axis are ignored.
                            if (minRangeXDefined && value.Key <= 0)
                            {
                                continue;
                            }

                            if (minRangeYDefined && value.Value <= 0)
                            {
                                continue;
                            }

                            if (cursorSeries.Type == default(ToggleState))
                            {
                                minX = Math.Min(value.Key, minX);
                                maxX = Math.Max(value.Key, maxX);
                            }

                            if (cursorSeries.Type == ToggleState.Active)
                            {
                                minY = Math.Min(value.Value, minY);
                                maxY = Math.Max(value.Value, maxY);
                            }
                        }
                        continue;
                    }
                }

                for (Int32 i = 0; i < (series.DataSeries.XValues.Count | series.DataSeries.YValues.Count); i++)
                {
                    KeyValuePair<Double, Double> value = new KeyValuePair<Double, Double>((Double)series.DataSeries.XValues[i], (Double)series.DataSeries.YValues[i]);

                    if (minRangeXDefined && value.Key <= 0)
                    {
                        continue;
                    }

                    if (minRangeYDefined && value.Value <= 0)
                    {
                        continue;
                    }

                    // Points of series that AnalysisSeriesCast accepts count only inside the X
                    // range gathered so far, so these series can never widen X. Because of the
                    // ordering, that range has already been set by the XyDataSeries series.
                    if (AnalysisSeriesCast.TryCast(series) != null)
                    {
                        if (value.Key < minX || value.Key > maxX)
                        {
                            continue;
                        }
                    }

                    minX = Math.Min(value.Key, minX);
                    maxX = Math.Max(value.Key, maxX);
                    minY = Math.Min(value.Value, minY);
                    maxY = Math.Max(value.Value, maxY);
                }
            }
        }
        #endregion
    }
}
