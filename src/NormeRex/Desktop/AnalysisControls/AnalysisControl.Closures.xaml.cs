/*
 * Nested helper classes for AnalysisControl. Each one holds the owning control and a chart
 * configuration or series, so its methods can run as setup steps or callbacks. Together they
 * convert XML chart points into DataPoint objects, build numeric axes, load comma-separated tag
 * keys, place kinetic subset selectors, fill the description panel and filter points before they
 * reach an error data series. Callers must set the public fields before calling a method, because
 * the methods dereference Owner, ChartConfig or Series directly. BuildAxes picks the axis classes
 * that IsPointInRange later tests for, so points are filtered against the axes built from the
 * configuration.
 */
namespace NormeRex.Desktop.AnalysisControls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Charting;

    using NormeRex.Common;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.AnalysisControls.CustomEventArgs;
    using NormeRex.Desktop.AnalysisControls.Tags;
    using NormeRex.Desktop.AnalysisControls.UserControls;

    using SciChart.Charting.Visuals.Axes;
    using SciChart.Charting.Visuals.RenderableSeries;
    using SciChart.Data.Model;


    /// <summary>
    /// Interaction logic for AnalysisControl.xaml
    /// </summary>
    public partial class AnalysisControl : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region InnerTypes

        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Maps a deserialized XML point to a DataPoint. The optional fields use their
            /// Specified companions: an unspecified Flagged becomes false, and an unspecified
            /// ContainerIndex or PointIndex becomes -1, so -1 means "not supplied" rather than a
            /// real index.
            /// </summary>
            internal DataPoint ToSeriesPoint(ChartTypeDataSeriesPoint point)
            {
                var info = new DataPoint
                {
                    X = point.X,
                    Y = point.Y,
                    IsFlagged = point.FlaggedSpecified ? point.Flagged : false,
                    LabelText = point.Label,
                    Error = point.Error,
                    Id = point.Id,
                    ContainerIndex = point.ContainerIndexSpecified ? point.ContainerIndex : -1,
                    PointIndex = point.PointIndexSpecified ? point.PointIndex : -1,
                };
                return info;
            }

            internal double GetPointX(DataPoint point)
            {
                return point.X;
            }

            /// <summary>
            /// This and the other members of this class are small predicates and selectors that are
            /// handed to LINQ calls such as Where, SelectMany and FirstOrDefault. They read only
            /// their argument and keep no state.
            /// </summary>
            internal bool IsFlagged(DataPoint point)
            {
                return point.IsFlagged;
            }

            internal bool IsPointFlagged(DataPoint point)
            {
                return point.IsFlagged;
            }

            /// <summary>
            /// True only when the tag is visible and its name is neither null nor empty. A visible
            /// tag named "" is excluded.
            /// </summary>
            internal bool HasNamedVisibleTag(TagValue tagValue)
            {
                return tagValue.IsVisible && !string.IsNullOrEmpty(tagValue.Name);
            }

            internal bool IsTagVisible(TagValue tagValue)
            {
                return tagValue.IsVisible;
            }

            internal bool IsTagHidden(TagValue tagValue)
            {
                return !tagValue.IsVisible;
            }

            internal bool HasNamedVisibleTagValue(TagValue tagValue)
            {
                return tagValue.IsVisible && !string.IsNullOrEmpty(tagValue.Name);
            }

            internal bool IsSeriesVisible(IRenderableSeries series)
            {
                return series.IsVisible;
            }

            internal bool IsRenderableSeriesVisible(IRenderableSeries series)
            {
                return series.IsVisible;
            }

            internal IEnumerable<DataPoint> GetPointsInfo(FlaggedLineRenderableSeries series)
            {
                return series.PointsInfo;
            }

            internal IEnumerable<DataPoint> ConcatPoints(IEnumerable<DataPoint> first, IEnumerable<DataPoint> second)
            {
                return first.Concat(second);
            }

            internal double GetSeriesPointX(DataPoint point)
            {
                return point.X;
            }

            /// <summary>
            /// Series that do not implement IFlaggableChartSeries never allow flagging. For those
            /// that do, the series' own FlaggingAllowed decides.
            /// </summary>
            internal bool AllowsFlagging(IRenderableSeries series)
            {
                var flaggableSeries = series as IFlaggableChartSeries;
                if (flaggableSeries != null)
                {
                    return flaggableSeries.FlaggingAllowed;
                }

                return false;
            }

            internal bool IsNotFlagged(DataPoint point)
            {
                return !point.IsFlagged;
            }
        }

        /// <summary>
        /// Adapts a chart flag-change event to a PointFlagChangedRoutedEventHandler. Owner and
        /// FlagChangedHandler must both be set before the relay is subscribed.
        /// </summary>
        private sealed class FlagChangedRelay
        {
            public AnalysisControl Owner;
            public PointFlagChangedRoutedEventHandler FlagChangedHandler;

            internal void OnChartFlagChanged(object sender, ChartFlagChangedEventArgs e)
            {
                // The owner's resizeDelay is restarted first. Only then is the event forwarded
                // unchanged, with the same sender and arguments.
                this.Owner.resizeDelay.Restart();
                this.FlagChangedHandler.Invoke(sender, e);
            }
        }

        private sealed class FitLineState
        {
            public AnalysisControl Owner;
            public ChartType ChartConfig;

            internal void ApplyKineticSubsetSelector()
            {
                // Does nothing unless kinetic subset selection is enabled and the owner is in the
                // middle of loading series.
                if (!this.Owner.kineticSubsetSelection || !this.Owner.isSeriesLoading)
                {
                    return;
                }

                foreach (TagKey tagKey in this.Owner.TagKeys)
                {
                    foreach (TagValue tagValue in tagKey.Values)
                    {
                        List<ErrorBarSeries> cursorSeries = tagValue.Series
                            .OfType<ErrorBarSeries>()
                            .Where(DelegateCache.Shared.IsCursorSeries)
                            .ToList();
                        // A subset selector is created only for a tag value with exactly two
                        // cursor error-bar series. One or three such series add nothing for that
                        // tag.
                        if (cursorSeries.Count == 2)
                        {
                            this.Owner.SelectFitLineSeries(cursorSeries, tagValue, out ErrorBarSeries firstSeries, out ErrorBarSeries secondSeries);
                            this.Owner.DataSelector.AddSubsetSelector(firstSeries, secondSeries, tagValue);
                        }
                    }
                }

                // Fallback when no tag produced a selector. A single selector pair is placed
                // across the X axis range instead.
                if (!this.Owner.DataSelector.HasSelectors())
                {
                    this.Owner.GetXAxisRange(out double minX, out double maxX, null);
                    // A NaN position in the configuration means "use the axis edge". For example,
                    // with an axis range of [0, 50], a NaN left limit and a right limit of 30, the
                    // pair spans 0 to 30.
                    double left = !double.IsNaN(this.ChartConfig.KineticSubsetSelectorLeft) ? this.ChartConfig.KineticSubsetSelectorLeft : minX;
                    double right = !double.IsNaN(this.ChartConfig.KineticSubsetSelectorRight) ? this.ChartConfig.KineticSubsetSelectorRight : maxX;
                    // ConvertFromString returns an object. When it returns null, the owner's
                    // DefaultLineColor is used instead.
                    var selectorColor = (Color)(ColorConverter.ConvertFromString(this.ChartConfig.KineticSubsetSelectorColour) ?? this.Owner.DefaultLineColor);
                    this.Owner.DataSelector.AddSelectorPair(
                        left,
                        right,
                        minX,
                        maxX,
                        selectorColor,
                        this.ChartConfig.KineticSubsetSelectorWidth,
                        this.Owner.GetStrokeDashArray(this.Owner.Chart.KineticSubsetSelectorDashType));
                }
            }
        }

        private sealed class AnnotationState
        {
            public AnalysisControl Owner;
            public ChartType ChartConfig;

            internal void ApplyDescription()
            {
                // The container is assigned even when there is no description, so the panel always
                // refers to the current owner container.
                this.Owner.DescriptionPanel.Container = this.Owner.Container;
                if (this.ChartConfig.Description != null && this.ChartConfig.Description.Any())
                {
                    // Fonts are copied only when the first X axis is a NumericAxis. Otherwise the
                    // report fonts are left as configured.
                    var xAxis = this.Owner.ChartSurface.XAxes[0] as NumericAxis;
                    if (xAxis != null)
                    {
                        foreach (ChartTypeContent content in this.ChartConfig.Description)
                        {
                            content.Report.FontName = xAxis.FontFamily.Source;
                            // The cast applies to FontSize before the integer arithmetic. A size
                            // of 16 gives 16*3/4 = 12, and 13.5 becomes 13, giving 39/4 = 9.
                            content.Report.FontSize = (int)xAxis.FontSize * 3 / 4;
                            content.Report.FontSizeSpecified = true;
                        }
                    }

                    this.Owner.DescriptionPanel.Visibility = Visibility.Visible;
                    if (this.ChartConfig.Description.Any(DelegateCache.Shared.HasTag))
                    {
                        // Tagged descriptions are supported only for single tag selection. Multi
                        // selection throws before any item is added.
                        if (this.Owner.TagSelection == NormeRex.Data.Xml.TagSelection.Multi)
                        {
                            throw new NotImplementedException("Chart description is not yet available for multi tag selection.");
                        }

                        foreach (ChartTypeContent content in this.ChartConfig.Description)
                        {
                            var matcher = new TagMatcher { Content = content };
                            // Searches the values of every tag key and takes the first one whose
                            // name matches the content's Tag. Content with no matching tag value
                            // is skipped silently.
                            TagValue tagValue = this.Owner.TagKeys
                                .SelectMany(DelegateCache.Shared.GetTagValues)
                                .FirstOrDefault(matcher.MatchesTag);
                            if (tagValue != null)
                            {
                                this.Owner.DescriptionPanel.AddTaggedDescriptionItem(matcher.Content.Report, tagValue.Name, tagValue.IsVisible);
                            }
                        }

                        return;
                    }

                    // Untagged descriptions use only the first content entry's report. Any further
                    // entries are ignored.
                    this.Owner.DescriptionPanel.InitializeCommonDescription(this.ChartConfig.Description[0].Report);
                    return;
                }

                // Reached only when Description is null or empty.
                this.Owner.DescriptionPanel.Visibility = Visibility.Collapsed;
            }
        }

        private sealed class TagMatcher
        {
            public ChartTypeContent Content;

            /// <summary>
            /// Plain string equality, so the match is ordinal and case-sensitive.
            /// </summary>
            internal bool MatchesTag(TagValue tagValue)
            {
                return tagValue.Name.Equals(this.Content.Tag);
            }
        }

        private sealed class LegendState
        {
            public AnalysisControl Owner;
            public ChartType ChartConfig;

            internal void LoadTagKeys()
            {
                // Existing keys are cleared and the tag panel is hidden before parsing. A
                // configuration with no tag key therefore leaves an empty, hidden tag list.
                this.Owner.TagKeys.Clear();
                this.Owner.TagPanelVisibility = Visibility.Collapsed;
                if (string.IsNullOrEmpty(this.ChartConfig.TagKey))
                {
                    return;
                }

                // Splits on commas and trims only space characters. For example, "Sample, Batch"
                // produces the keys "Sample" and "Batch".
                var tagKeys = this.ChartConfig.TagKey.Split(',');
                for (int i = 0; i < tagKeys.Length; i++)
                {
                    this.Owner.TagKeys.Add(new TagKey(tagKeys[i].Trim(' ')));
                }
            }
        }

        private sealed class AxesState
        {
            public ChartType ChartConfig;
            public AnalysisControl Owner;

            internal void BuildAxes()
            {
                // With no series defined, the method returns before clearing, so any existing axes
                // stay in place.
                if (this.ChartConfig.Data.Series == null)
                {
                    return;
                }

                this.Owner.ChartSurface.XAxes.Clear();
                this.Owner.ChartSurface.YAxes.Clear();
                foreach (ChartTypeAxis axisElement in this.ChartConfig.Axis)
                {
                    NumericAxis axis;
                    if (axisElement.Type != ChartTypeAxisType.Log)
                    {
                        // Non-logarithmic axes become SelectorHost and logarithmic axes become
                        // SeriesFlagMarker. IsPointInRange relies on this split.
                        axis = new SelectorHost();
                    }
                    else
                    {
                        axis = new SeriesFlagMarker();
                    }

                    axis.AxisTitle = axisElement.Title;
                    axis.DrawMinorGridLines = false;
                    axis.DrawMinorTicks = false;
                    axis.DrawMajorBands = false;
                    if (axisElement.Id == ChartTypeAxisID.X)
                    {
                        // Records whether the configuration fixed the X limits. The same is done
                        // for Y below.
                        this.Owner.isXAxisMinSpecified = axisElement.MinSpecified;
                        this.Owner.isXAxisMaxSpecified = axisElement.MaxSpecified;
                    }

                    if (axisElement.Id == ChartTypeAxisID.Y)
                    {
                        this.Owner.isYAxisMinSpecified = axisElement.MinSpecified;
                        this.Owner.isYAxisMaxSpecified = axisElement.MaxSpecified;
                    }

                    this.Owner.GetAxisRange(this.ChartConfig, axisElement, out double minValue, out double maxValue);
                    Logger.Debug(string.Format("Parsing chart: calculated visible range limit: [{0}]-[{1}]", minValue, maxValue));
                    axis.VisibleRangeLimit = new DoubleRange(minValue, maxValue);
                    // Small ranges switch to general formatting with six significant digits. For
                    // example, a range of [0.001, 0.005] qualifies, while [0.001, 0.02] does not.
                    if (Math.Abs(minValue) < 0.01 && Math.Abs(maxValue) < 0.01)
                    {
                        axis.TextFormatting = "G6";
                    }

                    if (axisElement.Id == ChartTypeAxisID.Y)
                    {
                        axis.AxisAlignment = this.ChartConfig.YAxisPosition == YAxisAlignment.Left ? AxisAlignment.Left : AxisAlignment.Right;
                    }

                    // Every axis whose Id is not X is added as a Y axis.
                    if (axisElement.Id == ChartTypeAxisID.X)
                    {
                        this.Owner.ChartSurface.XAxes.Add(axis);
                    }
                    else
                    {
                        this.Owner.ChartSurface.YAxes.Add(axis);
                    }
                }
            }
        }

        private sealed class IndexCollector
        {
            public List<int> Indexes;

            internal void AddIndex(string index)
            {
                // int.Parse throws a FormatException for text that is not an integer, so a single
                // bad index fails the whole operation.
                this.Indexes.Add(int.Parse(index));
            }
        }

        private sealed partial class LegendGroupBinder
        {
            public AnalysisControl Owner;
            public ChartTypeDataSeries Series;
            public ErrorDataSeries DataSeries;
            public CustomSeriesInfo SeriesInfo;
            public IEnumerable<DataPoint> Points;
            public List<DataPoint> PointList;
            public Func<CustomSeriesInfo, bool> LegendGroupMatch;

            internal bool IsPointInRange(DataPoint point)
            {
                // Only the first X and Y axes are checked. On an axis built as SeriesFlagMarker
                // (logarithmic), values at or below zero are rejected: X = 0 fails, and on a Y
                // axis of that kind only Y > 0 passes.
                if (this.Owner.ChartSurface.XAxes[0] is SeriesFlagMarker && point.X <= 0d)
                {
                    return false;
                }

                if (this.Owner.ChartSurface.YAxes[0] is SeriesFlagMarker)
                {
                    return point.Y > 0d;
                }

                return true;
            }

            internal void AddPoint(DataPoint point)
            {
                // Non-finite coordinates are dropped only for series types other than General,
                // Curve and Band. Those three types append NaN or infinity values unchanged.
                if (this.Series.Type != ChartTypeDataSeriesType.General &&
                    this.Series.Type != ChartTypeDataSeriesType.Curve &&
                    this.Series.Type != ChartTypeDataSeriesType.Band)
                {
                    if (double.IsNaN(point.X) || double.IsInfinity(point.X) || double.IsNaN(point.Y) || double.IsInfinity(point.Y))
                    {
                        return;
                    }
                }

                // The value and its error are appended together, so Errors stays index-aligned
                // with the data series.
                this.DataSeries.Append(point.X, point.Y);
                this.DataSeries.Errors.Add(point.Error);
            }
        }

        #endregion InnerTypes
    }

}
