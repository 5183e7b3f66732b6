/*
 * Builds a calculated curve series on the analysis chart, and defines small classes whose methods
 * serve as predicates for matching flags, points, markers, tags and series. Build seeds the
 * curve's data with two points spanning the chart's first X and Y axis limits. It then styles the
 * series from the appearance settings, adds it to the chart surface, and registers its tag values
 * and optional legend entry. Each predicate class compares against values held in its fields, so
 * those fields must be set before its method is used.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Charting;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.AnalysisControls.Tags;
using NormeRex.Desktop.AnalysisControls.UserControls;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.RenderableSeries;

namespace NormeRex.Desktop.AnalysisControls
{
    /// <summary>
    /// Interaction logic for AnalysisControl.xaml
    /// </summary>
    public partial class AnalysisControl : INotifyPropertyChanged
    {
        private sealed partial class CalculatedRenderer
        {
            internal void Build()
            {
                // Add the graph data to the series
                DataSeries.Append((double)Control.ChartSurface.XAxes[0].VisibleRangeLimit.Min, (double)Control.ChartSurface.YAxes[0].VisibleRangeLimit.Min);
                // The two points run from the lower-left corner of the axes' visible range limits
                // to the upper-right corner. For example, X limits 0..100 and Y limits 0..1 give
                // (0,0) and (100,1).
                DataSeries.Append((double)Control.ChartSurface.XAxes[0].VisibleRangeLimit.Max, (double)Control.ChartSurface.YAxes[0].VisibleRangeLimit.Max);

                // Get custom appearance settings
                AppearanceWrapper wrapper = Control.CreateSeriesAppearance(Series);

                // With LineShow false the thickness is 0, so the series is still added and still
                // gets tags and a legend entry but draws no line; visibility is driven separately
                // by the series' Hidden flag.
                AnalysisSeries lineSeries = new AnalysisSeries
                {
                    Stroke = wrapper.LineColor,
                    StrokeThickness = wrapper.LineShow ? wrapper.LineWidth : 0,
                    StrokeDashArray = wrapper.LineDashArray,
                    IsVisible = !Series.Hidden,
                    DataSeries = DataSeries,
                    Bottom = Series.Equation.CoefficientA,
                    Slope = Series.Equation.CoefficientB,
                    Inflection = Series.Equation.Intercept,
                    Top = Series.Equation.CoefficientD,
                    Factor = Series.Equation.Slope,
                    CalculatedType = Series.Equation.Type
                };

                // Error bars are assigned only when present, so a null leaves the series' own
                // default in place.
                if (Series.ErrorBars != null)
                {
                    lineSeries.ErrorBarPoints = Series.ErrorBars;
                }

                Control.ChartSurface.RenderableSeries.Add(lineSeries);

                // Runs after the series is on the surface, and the visibility flag passed here
                // matches the series' IsVisible.
                Control.AddSeriesTagValues(Series, lineSeries, !Series.Hidden);

                // The legend entry (Info) is optional; without one the curve is only added to the chart.
                Info?.AddSeries(lineSeries, wrapper);
            }
        }

        /// <summary>
        /// Points an axis at the shared label provider and rewrites the unit shown in its title.
        /// </summary>
        private sealed class AxisTitleFormatter
        {
            public NumericLabelProvider LabelProvider;
            public ComboBox UnitSelector;
            
            internal void Apply(IAxis axis)
            {
                axis.LabelProvider = LabelProvider;

                // Each non-greedy parenthesised group is replaced by the selected unit in lower
                // case, so "Dose (MG)" with "uM" selected becomes "Dose (um)". A title without
                // parentheses is left unchanged.
                axis.AxisTitle = Regex.Replace(axis.AxisTitle, @"\((.*?)\)", "(" + UnitSelector.SelectedValue.ToString().ToLower() + ")");
            }
        }

        private sealed class FlagSeriesContext
        {
            public string SeriesName;
            public FlagReference Reference;
            public DataPoint Point;
            public Func<DataPoint, bool> PointPredicate;
            
            /// <summary>
            /// Reference indices are zero-based while the series' container and matrix indices are
            /// one-based, hence the + 1. The name comparison is ordinal and case-sensitive.
            /// </summary>
            internal bool MatchesSeries(FlaggedLineRenderableSeries series)
            {
                return series.DataSeries.SeriesName.Equals(SeriesName)
                    && series.ContainerIndex == Reference.Container + 1
                    && series.MatrixIndex == Reference.Matrix + 1;
            }
            
            /// <summary>
            /// PointIndex is one-based, so point 1 matches a Reference.Point of 0.
            /// </summary>
            internal bool MatchesPoint(DataPoint point)
            {
                return point.PointIndex - 1 == Reference.Point;
            }
            
            internal bool HasMatchingPoint(FlaggedLineRenderableSeries series)
            {
                // When no predicate has been supplied, IsSamePosition is stored and reused on
                // later calls; a predicate set beforehand takes precedence.
                return series.PointsInfo.Any(PointPredicate ?? (PointPredicate = IsSamePosition));
            }
            
            internal bool IsSamePosition(DataPoint point)
            {
                // Differences must be below double.Epsilon, the smallest positive double, so in
                // effect only identical coordinates match.
                return Math.Abs(point.X - Point.X) < double.Epsilon && Math.Abs(point.Y - Point.Y) < double.Epsilon;
            }
        }

        private sealed class FlagPositionFilter
        {
            public FlagReference Reference;
            
            internal bool Matches(DataPoint point)
            {
                // A ContainerIndex of -1 passes the container check for any reference. A point
                // with an empty Id never matches, and its Id is never parsed.
                return (point.ContainerIndex == Reference.Container + 1 || point.ContainerIndex == -1) && !string.IsNullOrEmpty(point.Id) && ParseIndexList(point.Id).Contains(Reference.Position);
            }
        }

        private sealed class MarkerContext
        {
            public IRenderableSeries Series;
            
            internal bool MatchesMarker(CustomMarker marker)
            {
                // Compares by reference, so only the identical series instance matches.
                return marker.RenderableSeries == Series;
            }
        }

        private sealed class AnnotationContext
        {
            public CustomMarker Marker;
            
            internal bool IsAtPoint(DataPoint point)
            {
                // Marker coordinates are cast to double and, as in IsSamePosition, must in effect
                // equal the point's coordinates exactly.
                return Math.Abs(point.X - (double)Marker.X1) < double.Epsilon && Math.Abs(point.Y - (double)Marker.Y1) < double.Epsilon;
            }
        }

        private sealed class TagReferenceFilter
        {
            public TagValue Tag;
            
            internal bool IsOtherTag(TagValue tag)
            {
                // This is a reference comparison, so a different TagValue with equal contents
                // still counts as another tag.
                return ReferenceEquals(tag, Tag) == false;
            }
        }

        private sealed class TagValueMatcher
        {
            public TagValue Tag;
            
            internal bool Matches(TagValue tag)
            {
                // Accepts only other instances that have a name and are visible.
                return ReferenceEquals(tag, Tag) == false && !string.IsNullOrEmpty(tag.Name) && tag.IsVisible;
            }
        }

        private sealed class SeriesVisibilityScope
        {
            public TagValue Tag;

            internal bool HasSharedSeries(CustomSeriesInfo info)
            {
                // True when the two collections share at least one element under default equality.
                return info.SeriesInfoCollection.Intersect(Tag.Series).Any();
            }
        }
    }

    /// <summary>
    /// Values are stored as given; the constructor does not check that Min is at most Max.
    /// </summary>
    public class AxisVisibleRange
    {
        // The minimum axis value
        public double Min { get; set; }

        // The maximum axis value
        public double Max { get; set; }

        // Constructor
        public AxisVisibleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }
}
