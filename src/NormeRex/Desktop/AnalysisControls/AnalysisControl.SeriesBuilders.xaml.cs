/*
 * Turns chart series definitions into SciChart renderable series on the owning control's chart
 * surface. Each nested builder is a parameter holder: the caller sets its public fields (owner,
 * series definition, data, visibility, optional legend entry) and then calls its one Add method.
 * That method styles a new renderable series from an appearance wrapper, adds it to the surface,
 * tags it through the owner's AddSeriesTagValues, and records it on the legend entry when one is
 * given. LegendGroupBinder supplies that entry, letting series with the same legend group share
 * one. The flaggable builders also place CustomMarker annotations for selected points.
 */
using System.Collections.Generic;
using System.Linq;
using Charting;
using NormeRex.Data.Xml;
using NormeRex.Desktop.AnalysisControls.CustomSplineSeries;
using NormeRex.Desktop.AnalysisControls.UserControls;
using SciChart.Charting.Model.DataSeries;

namespace NormeRex.Desktop.AnalysisControls
{
    public partial class AnalysisControl
    {
        #region UpdateChartSeries

        private sealed partial class LegendGroupBinder
        {
            /// <summary>
            /// Resolves SeriesInfo in three steps: reuse a shared entry for the legend group,
            /// otherwise create one named after the group or the data series, then publish it. When
            /// there is no legend group, no lookup is done and an already assigned SeriesInfo is
            /// kept as is.
            /// </summary>
            internal void EnsureSeriesInfo()
            {
                // The lookup ignores case, so series grouped as "Fit" and "fit" end up on the same
                // legend entry.
                if (!string.IsNullOrEmpty(Series.LegendGroup))
                    SeriesInfo = Owner.CustomSeriesCollection.FirstOrDefault(MatchesLegendGroup);

                if (SeriesInfo != null)
                    return;

                // An ungrouped series falls back to its data series name, so it gets its own
                // entry.
                SeriesInfo = new CustomSeriesInfo(string.IsNullOrEmpty(Series.LegendGroup)
                    ? DataSeries.SeriesName
                    : Series.LegendGroup);
                // The visibility handler is attached only here, when the entry is new. A shared
                // entry found by the lookup is therefore never subscribed twice.
                SeriesInfo.VisibilityChanged += Owner._OnCustomSeriesVisibilityChanged;

                // If Points holds items but PointList is empty, the new entry is created and
                // subscribed but not added to the owner's collection. It then gets no legend row,
                // and later lookups by group will not find it.
                if (Points != null && Points.Any() && !PointList.Any())
                    return;

                Owner.CustomSeriesCollection.Add(SeriesInfo);
            }

            /// <summary>
            /// Predicate for FirstOrDefault above. It compares the entry name with this series'
            /// legend group using ordinal, case-insensitive matching.
            /// </summary>
            internal bool MatchesLegendGroup(CustomSeriesInfo customSeriesInfo)
            {
                return customSeriesInfo.Name.Equals(Series.LegendGroup, System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Draws DataSeries as a smoothed spline using an appearance chosen by the caller, not one
        /// looked up from the series definition.
        /// </summary>
        private sealed class EquationRenderer
        {
            public XyDataSeries<double, double> DataSeries;
            public AppearanceWrapper Appearance;
            public bool IsVisible;
            public AnalysisControl Owner;
            public ChartTypeDataSeries Series;
            public CustomSeriesInfo Info;

            internal void AddSplineSeries()
            {
                // Spline mode with anti-aliasing and an upsample factor of 10 gives a smooth curve
                // through the data points.
                var chartLineSeries = new SplineLineRenderableSeries
                {
                    DataSeries = DataSeries,
                    AntiAliasing = true,
                    UpSampleFactor = 10,
                    IsSplineEnabled = true,
                    Stroke = Appearance.LineColor,
                    StrokeThickness = Appearance.LineShow ? Appearance.LineWidth : 0,
                    StrokeDashArray = Appearance.LineDashArray,
                    IsVisible = IsVisible
                };

                // The series goes on the surface before it is tagged and handed to the legend
                // entry, so both steps see a series that is already displayed.
                Owner.ChartSurface.RenderableSeries.Add(chartLineSeries);

                Owner.AddSeriesTagValues(Series, chartLineSeries, IsVisible);

                // With no legend entry the series is still drawn, but no legend toggle controls
                // it.
                Info?.AddSeries(chartLineSeries, Appearance);
            }
        }

        /// <summary>
        /// Draws plain straight segments with no point markers, using a caller-supplied appearance.
        /// </summary>
        private sealed class BasicLineSeriesBuilder
        {
            public XyDataSeries<double, double> DataSeries;
            public AppearanceWrapper Appearance;
            public bool IsVisible;
            public AnalysisControl Owner;
            public ChartTypeDataSeries Series;
            public CustomSeriesInfo Info;

            internal void AddBasicSeries()
            {
                // A thickness of zero when LineShow is false hides the line while the series stays
                // visible. For example, LineShow false with LineWidth 2 gives StrokeThickness 0.
                var chartLineSeries = new ErrorBarLineRenderableSeries
                {
                    DataSeries = DataSeries,
                    Stroke = Appearance.LineColor,
                    StrokeThickness = Appearance.LineShow ? Appearance.LineWidth : 0,
                    StrokeDashArray = Appearance.LineDashArray,
                    IsVisible = IsVisible
                };

                Owner.ChartSurface.RenderableSeries.Add(chartLineSeries);
                Owner.AddSeriesTagValues(Series, chartLineSeries, IsVisible);
                Info?.AddSeries(chartLineSeries, Appearance);
            }
        }

        /// <summary>
        /// Same as the basic builder, except the appearance comes from the owner's point appearance
        /// for this series and markers are drawn.
        /// </summary>
        private sealed class LineSeriesBuilder
        {
            public AnalysisControl Owner;
            public ChartTypeDataSeries Series;
            public XyDataSeries<double, double> DataSeries;
            public bool IsVisible;
            public CustomSeriesInfo Info;

            internal void AddLineSeries()
            {
                var appearanceWrapper = Owner.GetPointAppearance(Series);

                var chartLineSeries = new ErrorBarLineRenderableSeries
                {
                    DataSeries = DataSeries,
                    Stroke = appearanceWrapper.LineColor,
                    StrokeThickness = appearanceWrapper.LineShow ? appearanceWrapper.LineWidth : 0,
                    StrokeDashArray = appearanceWrapper.LineDashArray,
                    IsVisible = IsVisible
                };

                Owner.ChartSurface.RenderableSeries.Add(chartLineSeries);
                Owner.AddSeriesTagValues(Series, chartLineSeries, IsVisible);
                Info?.AddSeries(chartLineSeries, appearanceWrapper);

                // The marker is attached after the series was added and registered, so it takes
                // effect on a series already on the surface.
                chartLineSeries.PointMarker = new FlagPointMarker
                {
                    Fill = appearanceWrapper.MarkerColor,
                    Type = appearanceWrapper.MarkerType,
                    Width = appearanceWrapper.MarkerSize,
                    Height = appearanceWrapper.MarkerSize,
                    FlagType = Owner.FlagType
                };
            }
        }

        /// <summary>
        /// Renders an ErrorDataSeries as a reference line with markers. Unlike the line builders,
        /// it applies no dash pattern.
        /// </summary>
        private sealed class BandRenderer
        {
            public AnalysisControl Owner;
            public ChartTypeDataSeries Series;
            public ErrorDataSeries DataSeries;
            public bool IsVisible;
            public CustomSeriesInfo Info;

            internal void AddPointSeries()
            {
                var appearanceWrapper = Owner.GetPointAppearance(Series);

                var chartLineSeries = new ReferenceLineSeries
                {
                    DataSeries = DataSeries,
                    Stroke = appearanceWrapper.LineColor,
                    StrokeThickness = appearanceWrapper.LineShow ? appearanceWrapper.LineWidth : 0,
                    IsVisible = IsVisible
                };

                Owner.ChartSurface.RenderableSeries.Add(chartLineSeries);
                Owner.AddSeriesTagValues(Series, chartLineSeries, IsVisible);
                Info?.AddSeries(chartLineSeries, appearanceWrapper);

                chartLineSeries.PointMarker = new FlagPointMarker
                {
                    Fill = appearanceWrapper.MarkerColor,
                    Type = appearanceWrapper.MarkerType,
                    Width = appearanceWrapper.MarkerSize,
                    Height = appearanceWrapper.MarkerSize,
                    FlagType = Owner.FlagType
                };
            }
        }

        /// <summary>
        /// Builds its own ErrorDataSeries from PointList rather than taking a prepared one, then
        /// draws it as a flaggable line with markers and annotations.
        /// </summary>
        private sealed class FlaggableSeriesBuilder
        {
            public AnalysisControl Owner;
            public ChartTypeDataSeries Series;
            public List<DataPoint> PointList;
            public CustomSeriesInfo Info;

            internal void AddFlaggableSeries()
            {
                // Raises the owner's loading flag. Nothing here clears it.
                Owner.isSeriesLoading = true;

                // Unsorted data is accepted, so points stay in PointList order and are not
                // reordered by X.
                ErrorDataSeries chartLineSeries = new ErrorDataSeries
                {
                    SeriesName = Series.Name,
                    PointsInfo = PointList,
                    AcceptsUnsortedData = true,
                };

                // Errors grows in step with the appended points, so error i belongs to the i-th
                // appended point.
                foreach (var imutPoint in PointList)
                {
                    chartLineSeries.Append(imutPoint.X, imutPoint.Y);
                    chartLineSeries.Errors.Add(imutPoint.Error);
                }

                // Visibility comes from the definition's Hidden flag instead of a caller field.
                var estSeriesIsVisible = !Series.Hidden;

                var appearanceWrapper = Owner.GetPointAppearance(Series);

                // RangeMin and RangeMax use LINQ Min and Max over the X values, so PointList must
                // hold at least one point or these throw. FlaggingAllowed is false only when
                // AllowFlagging is specified and false; if it is unspecified, flagging is allowed.
                // Container and matrix indexes fall back to -1 when not specified.
                var splineSeries = new FlaggedLineRenderableSeries(Owner.kineticSubsetSelection)
                {
                    DataSeries = chartLineSeries,
                    Stroke = appearanceWrapper.LineColor,
                    StrokeThickness = appearanceWrapper.LineShow ? appearanceWrapper.LineWidth : 0,
                    StrokeDashArray = appearanceWrapper.LineDashArray,
                    PointsInfo = PointList,
                    IsVisible = estSeriesIsVisible,

                    RangeMin = chartLineSeries.XValues.Min(),
                    RangeMax = chartLineSeries.XValues.Max(),
                    FlaggingAllowed = Series.AllowFlagging ||
                                      !Series.AllowFlaggingSpecified,
                    PointMarker = new FlagPointMarker
                    {
                        Fill = appearanceWrapper.MarkerColor,
                        Type = appearanceWrapper.MarkerType,
                        Width = appearanceWrapper.MarkerSize,
                        Height = appearanceWrapper.MarkerSize,
                        FlagType = Owner.FlagType,
                        Points = PointList
                    },
                    ContainerIndex = Series.ContainerIndexSpecified ?
                        Series.ContainerIndex : -1,
                    MatrixIndex = Series.MatrixIndexSpecified ?
                        Series.MatrixIndex : -1
                };

                Owner.ChartSurface.RenderableSeries.Add(splineSeries);
                Owner.AddSeriesTagValues(Series, splineSeries, estSeriesIsVisible);
                Info?.AddSeries(splineSeries, appearanceWrapper);

                // Only points marked as additional get a CustomMarker annotation. It is drawn with
                // the series' marker style and linked to the new series.
                foreach (var additionalPoints in PointList.Where(itemN =>
                    itemN.IsAdditionalPoint))
                {
                    Owner.ChartSurface.Annotations.Add(new CustomMarker(Owner.Container)
                    {
                        X1 = additionalPoints.X,
                        Y1 = additionalPoints.Y,
                        Id = additionalPoints.Id,
                        FillColor = appearanceWrapper.MarkerColor,
                        MarkerSize = appearanceWrapper.MarkerSize,
                        Type = appearanceWrapper.MarkerType,
                        RenderableSeries = splineSeries,
                        FlagType = Owner.FlagType,
                        IsFlagged = additionalPoints.IsFlagged,
                        LabelText = additionalPoints.LabelText
                    });
                }
            }
        }

        private sealed partial class CalculatedRenderer
        {
            /// <summary>
            /// Fields filled by the caller before the renderer draws the calculated series.
            /// </summary>
            public XyDataSeries<double, double> DataSeries;
            public AnalysisControl Control;
            public ChartTypeDataSeries Series;
            public CustomSeriesInfo Info;
        }
        #endregion

        #region Core Methods

        /// <summary>
        /// Draws a flaggable spline whose appearance is built by the owner's ApplySeriesAppearance
        /// into a fresh wrapper, rather than read from GetPointAppearance.
        /// </summary>
        private sealed class FlaggedSeriesBuilder
        {
            public AnalysisControl Owner;
            public ChartTypeDataSeries Series;
            public XyDataSeries<double, double> DataSeries;
            public List<DataPoint> PointList;
            public bool IsVisible;
            public CustomSeriesInfo Info;

            internal void AddFlaggedSeries()
            {
                var appearanceWrapper = new AppearanceWrapper();

                Owner.ApplySeriesAppearance(Series, appearanceWrapper);

                // The line colour is passed to the constructor. Line visibility is controlled by
                // IsStrokeVisible here rather than by a zero thickness.
                var chartLineSeriesRenderableSeries = new FlaggableSplineSeries(appearanceWrapper.LineColor)
                {
                    DataSeries = DataSeries,
                    PointsInfo = PointList,
                    LineThickness = appearanceWrapper.LineWidth,
                    StrokeDashArray = appearanceWrapper.LineDashArray,
                    IsVisible = IsVisible,
                    IsStrokeVisible = appearanceWrapper.LineShow,
                    FlaggingAllowed = Series.AllowFlagging ||
                                      !Series.AllowFlaggingSpecified,
                    ContainerIndex = Series.ContainerIndexSpecified ?
                        Series.ContainerIndex : -1,
                    MatrixIndex = Series.MatrixIndexSpecified ?
                        Series.MatrixIndex : -1,
                    IsInputField = Series.IsInputField
                };

                Owner.ChartSurface.RenderableSeries.Add(chartLineSeriesRenderableSeries);
                Owner.AddSeriesTagValues(Series, chartLineSeriesRenderableSeries,
                    IsVisible);
                Info?.AddSeries(chartLineSeriesRenderableSeries, appearanceWrapper);
                // The marker receives PointList so it can draw each point's flag state.
                chartLineSeriesRenderableSeries.PointMarker = new FlagPointMarker
                {
                    Fill = appearanceWrapper.MarkerColor,
                    Type = appearanceWrapper.MarkerType,
                    Width = appearanceWrapper.MarkerSize,
                    Height = appearanceWrapper.MarkerSize,
                    FlagType = Owner.FlagType,
                    Points = PointList
                };

                // Unlike FlaggableSeriesBuilder, this also annotates any point that carries label
                // text, not only additional points.
                foreach (var item in PointList.Where(itemN => itemN.IsAdditionalPoint ||
                                                              itemN.LabelText != null))
                {
                    // Each marker copies the point's position, id, flag and label, and is linked
                    // to this series.
                    var newMarker =
                        new CustomMarker(Owner.Container)
                        {
                            X1 = item.X,
                            Y1 = item.Y,
                            Id = item.Id,
                            FillColor = appearanceWrapper.MarkerColor,
                            MarkerSize = appearanceWrapper.MarkerSize,
                            Type = appearanceWrapper.MarkerType,
                            RenderableSeries = chartLineSeriesRenderableSeries,
                            FlagType = Owner.FlagType,
                            IsFlagged = item.IsFlagged,
                            LabelText = item.LabelText
                        };
                    Owner.ChartSurface.Annotations.Add(newMarker);
                }
            }
        }
        #endregion
    }
}
