using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Charting;
using SciChart.Charting;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Extensions;
using SciChart.Drawing.Common;
using NormeRex.Common;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using NormeRex.Desktop.AnalysisControls.Tags;
using NormeRex.Desktop.AnalysisControls.UserControls;

namespace NormeRex.Desktop.AnalysisControls
{
    /// <summary>
    /// Interaction logic for AnalysisControl.xaml
    /// </summary>
    public partial class AnalysisControl : UserControl, INotifyPropertyChanged, IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        private void ScaleAnnotationLabels(bool isXAxis, MatrixXAxisTimeViewType matrixXAxisTimeViewType)
        {
            char toFindChar, toReplaceChar;
            if (isXAxis)
            {
                toFindChar = '(';
                toReplaceChar = ',';
            }
            else
            {
                toFindChar = ',';
                toReplaceChar = ')';
            }

            var coeff = ScaleHelper.GetScaleCoefficient(matrixXAxisTimeViewType);
            foreach (var annotation in ChartSurface.Annotations.OfType<TextAnnotation>())
            {
                var axisValue = isXAxis
                    ? annotation.X1.ToDouble()
                    : annotation.Y1.ToDouble();
                annotation.Text = Regex.Replace(annotation.Text,
                    $@"\{toFindChar}(.*?)\{toReplaceChar}",
                    $"{toFindChar}{(axisValue * coeff).ToString("0.###", CultureInfo.InvariantCulture)}{toReplaceChar}");
            }
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            var resourceLocater = new System.Uri("/NormeRex;component/analysiscontrol.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        internal System.Delegate CreateEventHandler(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
            this.LayoutColumn = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 2:
            this.ChartSurface = ((SciChart.Charting.Visuals.SciChartSurface)(target));
            return;
            case 3:
            ((SciChart.Drawing.Common.RenderSurfaceBase)(target)).Rendered += new System.EventHandler<SciChart.Drawing.Common.RenderedEventArgs>(OnSurfaceRendered);
            return;
            case 4:
            this.ChartLegend = ((SciChart.Charting.ChartModifiers.LegendModifier)(target));
            return;
            case 5:
            this.DataSelector = ((SubsetSelectorModifier)(target));
            return;
            case 6:
            this.ChartSettings = ((PointSelectionModifier)(target));
            return;
            case 7:
            this.chartModifier = ((AnnotationCollection2)(target));
            return;
            case 8:
            this.SeriesComboBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 9:
            this.AxisComboBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 10:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(SaveToLibraryButtonOnClick);
            return;
            case 11:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(LibraryCurveDetailsButtonOnClick);
            return;
            case 12:
            ((System.Windows.Controls.Primitives.ToggleButton)(target)).Click += new System.Windows.RoutedEventHandler(ShowPropertiesButtonOnClick);
            return;
            case 13:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(TagsOptions_OnClick);
            return;
            case 14:
            this.CurveListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 16:
            this.DescriptionPanel = ((NormeRex.Desktop.AnalysisControls.UserControls.DescriptionPanel)(target));
            return;
            case 17:
            this.ChartBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 18:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(OnHideTagValuesPanel);
            return;
            case 19:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(OnShowAllSeries);
            return;
            case 20:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(OnHideAllSeries);
            return;
            case 21:
            this.SeriesListView = ((System.Windows.Controls.ListView)(target));
            return;
            }
            this.initialized = true;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            if ((connectionId == 15))
            {
            ((System.Windows.Controls.Primitives.ToggleButton)(target)).Unchecked += new System.Windows.RoutedEventHandler(ToggleButton_OnUnchecked);
            ((System.Windows.Controls.Primitives.ToggleButton)(target)).Click += new System.Windows.RoutedEventHandler(OnTagKeyClick);
            }
            else if ((connectionId == 22))
            {
            ((System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(OnCheckBoxClicked);
            }
        }

        private void ClearRenderSurface()
        {
            (ChartSurface.RenderSurface as RenderSurfaceBase).Visibility = Visibility.Hidden;
            (ChartSurface.RenderSurface as RenderSurfaceBase).Clear();
        }

        private void ApplyChartSettings()
        {
            ChartSurface.ChartTitle = Chart.Title;
            TagSelection = Chart.TagSelection;
            if (Chart.LegendShow)
            {
                var selectedLegendPosition = Chart.LegendPosition;
                CustomSeriesCollection.Clear();
                ChartLegend.LegendPlacement = ToLegendPlacement(selectedLegendPosition);
                if (ChartLegend.LegendPlacement == LegendPlacement.BottomLeft || ChartLegend.LegendPlacement == LegendPlacement.BottomRight)
                {
                    ChartLegend.Orientation = Orientation.Vertical;
                }
                else
                {
                    ChartLegend.Orientation = Orientation.Horizontal;
                }

                ChartLegend.ShowLegend = true;
            }
            else
            {
                CustomSeriesCollection.Clear();
                ChartLegend.ShowLegend = false;
            }
        }

        private void ClearChartContent()
        {
            ChartSurface.RenderableSeries.Clear();
            ChartSurface.Annotations.Clear();
        }

        private void ApplyChartAnnotations()
        {
            foreach (var annotation in Chart.Data.Annotation)
            {
                AddTextAnnotation(annotation);
            }
        }

        private void ShowRenderSurface()
        {
            var renderSurface = ChartSurface.RenderSurface as RenderSurfaceBase;
            if (renderSurface != null)
            {
                renderSurface.Visibility = Visibility.Visible;
            }
        }

        private void UpdateAnnotationPositions()
        {
            using (ChartSurface.SuspendUpdates())
            {
                foreach (var annotation in ChartSurface.Annotations.OfType<TextAnnotation>())
                {
                    var coordinate = new Point();
                    switch (annotation.CoordinateMode)
                    {
                        case AnnotationCoordinateMode.Absolute:
                            coordinate.X = annotation.X1.ToDouble();
                            coordinate.Y = annotation.Y1.ToDouble();
                            break;

                        case AnnotationCoordinateMode.Relative:
                            coordinate.X = ChartSurface.ActualWidth * annotation.X1.ToDouble();
                            coordinate.Y = ChartSurface.ActualHeight * annotation.Y1.ToDouble();
                            break;

                        case AnnotationCoordinateMode.RelativeX:
                            coordinate.X = ChartSurface.ActualWidth * annotation.X1.ToDouble();
                            coordinate.Y = annotation.Y1.ToDouble();
                            break;

                        case AnnotationCoordinateMode.RelativeY:
                            coordinate.X = annotation.X1.ToDouble();
                            coordinate.Y = ChartSurface.ActualHeight * annotation.Y1.ToDouble();
                            break;
                    }
                    coordinate.X = ChartSurface.XAxes[0].GetCoordinate(coordinate.X);
                    coordinate.Y = ChartSurface.YAxes[0].GetCoordinate(coordinate.Y);

                    annotation.HorizontalAnchorPoint = coordinate.X < annotation.ActualWidth ? HorizontalAnchorPoint.Left : ChartSurface.RenderSurface.ActualWidth - coordinate.X > annotation.ActualWidth ? HorizontalAnchorPoint.Left : HorizontalAnchorPoint.Right;
                    annotation.VerticalAnchorPoint = ChartSurface.RenderSurface.ActualHeight - coordinate.Y < annotation.ActualHeight ? VerticalAnchorPoint.Bottom : coordinate.Y > annotation.ActualHeight ? VerticalAnchorPoint.Bottom : VerticalAnchorPoint.Top;
                }
            }
        }

        private void RefreshFlaggablePoints()
        {
            try
            {
                FlaggablePoints.Clear();
                var mainPanelSeries = ChartSurface.RenderableSeries.Where(s => !(s is ReferenceLineSeries));

                foreach (var renderableSeries in mainPanelSeries.OfType<IFlaggableChartSeries>())
                {
                    foreach (var pointInfo in renderableSeries.PointsInfo)
                    {
                        ConvertToCoordinates(pointInfo.X, pointInfo.Y, out double scaledX, out double scaledY);

                        var originalPoint = new Point(pointInfo.X, pointInfo.Y);

                        if (FlaggablePoints.ContainsKey(originalPoint))
                        {
                            FlaggablePoints[originalPoint] = new Tuple<Point, bool>(new Point(scaledX, scaledY), pointInfo.IsFlagged);
                            continue;
                        }
                        FlaggablePoints.Add(new Point(pointInfo.X, pointInfo.Y), new Tuple<Point, bool>(new Point(scaledX, scaledY), pointInfo.IsFlagged));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("Failed to initialize UI Automation properties.", ex);
            }
        }
    }
}
