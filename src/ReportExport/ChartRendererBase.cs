/*
 * Builds Aspose.Slides charts from ReportChart descriptions in one of two ways: on a new blank
 * slide, sized to the slide minus fixed margins, or on a template shape's slide, where the chart
 * takes that shape's bounds and text formatting. Both paths go through SetupChart, which sets the
 * title, legend and both axes, clears the new chart's data, and then calls the derived class's
 * FillValues to fill it. The update flag passed to Render chooses the path. The protected legend
 * and axis-crossing helpers index series and axes, so they are meant for derived classes to call
 * after data is filled.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Aspose.Slides;
using Aspose.Slides.Charts;
using System.Drawing;
using NormeRex.Data.Xml;
using ChartType = Aspose.Slides.Charts.ChartType;

namespace ReportExport
{
    internal abstract class ChartRendererBase : SlideElementHandler
    {
        /// <summary>
        /// The margin is applied on each side, so the chart is placed at (50, 50) and is 100 units
        /// narrower and shorter than the slide.
        /// </summary>
        private const int ChartMarginX = 50;
        private const int ChartMarginY = 50;

        protected abstract void FillSeries(IChart chart, ReportChart reportChart, int startRow, int seriesIndex, IChartDataWorkbook workbook);
        protected abstract void FillCategories(IChart chart, ReportChart reportChart, int startRow, int seriesIndex, IChartDataWorkbook workbook);
        /// <summary>
        /// This is the only fill hook called in this class; SetupChart calls it with startRow 0
        /// after the chart's series and categories have been cleared.
        /// </summary>
        protected abstract void FillValues(ReportChart reportChart, IChart chart, int startRow, IChartDataWorkbook workbook);

        /// <summary>
        /// With update set, this method only removes tagged shapes and adds no chart; otherwise it
        /// appends a slide with a new chart.
        /// </summary>
        internal override void Render(Presentation presentation, BaseReportElement elementInfo, bool update)
        {
            var checkedPresentation = ReportHelpers.RequireNotNull(presentation, "presentation");
            var checkedElementInfo = ReportHelpers.RequireNotNull(elementInfo, "elementInfo");

            // The cast throws InvalidCastException if the element is not a ReportChart.
            ReportChart reportChart = (ReportChart)elementInfo;

            if (update)
            {
                RemoveTaggedShapes(presentation, reportChart);
            }
            else
            {
                AddChart(presentation, reportChart);
            }
        }

        protected override void UpdateShape(BaseReportElement elementInfo, ISlide slide, AutoShape templateShape, out bool removeShape)
        {
            // The out flag is set first, so the template shape is always reported for removal once
            // the chart takes its place.
            removeShape = true;
            ReportChart reportChart = (ReportChart)elementInfo;
            var chartType = GetChartType(reportChart);

            // The chart is added to the template's slide with the template's exact position and
            // size.
            var chart = slide.Shapes.AddChart(chartType, templateShape.X, templateShape.Y, templateShape.Width, templateShape.Height);

            ApplyTemplateFormatting(chart, templateShape, reportChart);
        }

        /// <summary>
        /// The entry is hidden only when ShowLegend is specified and false; otherwise it is shown.
        /// seriesIndex indexes both the report data and the legend entries, so the two must line
        /// up.
        /// </summary>
        protected void SetLegendEntryVisibility(ReportChart reportChart, IChart chart, int seriesIndex)
        {
            bool hide = false;
            if (reportChart.Data[seriesIndex].ShowLegendSpecified)
            {
                hide = !reportChart.Data[seriesIndex].ShowLegend;
            }
            chart.Legend.Entries[seriesIndex].Hide = hide;
        }

        /// <summary>
        /// The vertical-axis crossing setting is written to the horizontal axis object, and the
        /// horizontal setting to the vertical axis object. Each is applied only when its Specified
        /// flag is set.
        /// </summary>
        protected void ApplyAxisCrossing(ReportChart reportChart, IChart chart)
        {
            if (reportChart.VerticalAxisCrossesSpecified)
            {
                SetAxisCrossing(reportChart.VerticalAxisCrosses, chart.Axes.HorizontalAxis, reportChart.VerticalAxisCrossesValue);
            }
            if (reportChart.HorizontalAxisCrossesSpecified)
            {
                SetAxisCrossing(reportChart.HorizontalAxisCrosses, chart.Axes.VerticalAxis, reportChart.HorizontalAxisCrossesValue);
            }
        }

        private void SetAxisCrossing(AxisCrosses crosses, IAxis axis, double value)
        {
            switch (crosses)
            {
                case AxisCrosses.MinimumAxisValue:
                    // The minimum is formatted and parsed back with the same current culture. For
                    // example, 2.5 becomes "2,5" and then 2.5 again in a comma-decimal culture. If
                    // parsing fails, the axis is left unchanged.
                    var minValueText = axis.MinValue.ToString(CultureInfo.CurrentCulture);
                    if (Single.TryParse(minValueText, out float minValue))
                    {
                        axis.CrossType = CrossesType.Custom;
                        axis.CrossAt = minValue;
                    }
                    break;
                case AxisCrosses.MaximumAxisValue:
                    // The passed value is ignored here; only the built-in maximum crossing is
                    // used.
                    axis.CrossType = CrossesType.Maximum;
                    break;
                case AxisCrosses.AxisValue:
                    axis.CrossType = CrossesType.Custom;
                    // The double is narrowed to float, so very precise values may be rounded.
                    axis.CrossAt = (float)value;
                    break;
            }
        }

        /// <summary>
        /// Bar maps to vertical clustered columns, and Line maps to a smooth scatter chart. Any
        /// other type throws NotImplementedException.
        /// </summary>
        private ChartType GetChartType(ReportChart reportChart)
        {
            switch (reportChart.Type)
            {
                case ReportChartType.Bar:
                    return ChartType.ClusteredColumn;
                case ReportChartType.Line:
                    return ChartType.ScatterWithSmoothLinesAndMarkers;
                default:
                    throw new NotImplementedException(String.Format("Type of chart {0} hasn't been implemented yet", reportChart.Type));
            }
        }

        private void SetupChart(IChart chart, ReportChart reportChart)
        {
            var workbook = chart.ChartData.ChartDataWorkbook;

            if (!String.IsNullOrEmpty(reportChart.Title))
            {
                SetTitle(chart, reportChart);
            }

            SetupLegend(chart, reportChart);

            // First throws InvalidOperationException unless the report defines both an x axis and
            // a y axis.
            var xAxis = reportChart.Axis.First(axis => axis.Id == ReportChartAxisID.x);
            SetupAxis(chart.Axes.HorizontalAxis, xAxis);

            var yAxis = reportChart.Axis.First(axis => axis.Id == ReportChartAxisID.y);
            SetupAxis(chart.Axes.VerticalAxis, yAxis);

            // A newly added Aspose chart contains sample series and categories. Clearing them lets
            // FillValues start from an empty chart instead of appending to sample data.
            chart.ChartData.Series.Clear();
            chart.ChartData.Categories.Clear();

            FillValues(reportChart, chart, 0, workbook);
        }
        
        private void ApplyTemplateFormatting(IChart chart, IAutoShape templateShape, ReportChart reportChart)
        {
            // SetupChart must run first because it creates the title and axis-title text frames
            // whose portion formats are read below.
            SetupChart(chart, reportChart);

            // The template shape must have at least one paragraph with at least one portion. Its
            // first portion's format is the source for all chart text.
            var templatePortionFormat = templateShape.TextFrame.Paragraphs[0].Portions[0].PortionFormat;

            //Setting Title propeties
            if (!String.IsNullOrEmpty(reportChart.Title))
            {
                // This runs only when a title exists, because the title's overriding text frame is
                // created only by SetTitle.
                var titlePortionFormat = chart.ChartTitle.TextFrameForOverriding.Paragraphs[0].Portions[0].PortionFormat;
                SetPortionProperties(titlePortionFormat, templatePortionFormat);
            }

            //Setting Legend propeties
            IChartPortionFormat legendPortionFormat = chart.Legend.TextFormat.PortionFormat;
            SetPortionProperties(legendPortionFormat, templatePortionFormat);

            //Setting Axis X propeties
            IChartPortionFormat horizontalAxisPortionFormat = chart.Axes.HorizontalAxis.TextFormat.PortionFormat;
            SetPortionProperties(horizontalAxisPortionFormat, templatePortionFormat);

            //Setting Axis X Title propeties
            var horizontalAxisTitlePortionFormat = chart.Axes.HorizontalAxis.Title.TextFrameForOverriding.Paragraphs[0].Portions[0].PortionFormat;
            // Axis titles always exist at this point because SetupAxis creates them
            // unconditionally.
            SetPortionProperties(horizontalAxisTitlePortionFormat, templatePortionFormat);

            //Setting Axis Y propeties
            IChartPortionFormat verticalAxisPortionFormat = chart.Axes.VerticalAxis.TextFormat.PortionFormat;
            SetPortionProperties(verticalAxisPortionFormat, templatePortionFormat);

            //Setting Axis Y Title propeties
            var verticalAxisTitlePortionFormat = chart.Axes.VerticalAxis.Title.TextFrameForOverriding.Paragraphs[0].Portions[0].PortionFormat;
            SetPortionProperties(verticalAxisTitlePortionFormat, templatePortionFormat);

            //Setting Chart Fill Format
            CopyFillFormat(chart, templateShape);

            //Setting Chart Line Format
            CopyLineFormat(chart, templateShape);
        }

        /// <summary>
        /// The target is dynamic so that chart portion formats and the template's IPortionFormat
        /// can be handled by one method. Members are resolved at run time, so a missing member
        /// fails only when this executes.
        /// </summary>
        private void SetPortionProperties(dynamic originalPortionFormat, IPortionFormat templatePortionFormat)
        {
            if (templatePortionFormat.LatinFont != null)
                originalPortionFormat.LatinFont = new Aspose.Slides.FontData(templatePortionFormat.LatinFont.FontName);
            if (templatePortionFormat.FillFormat.FillType == FillType.NotDefined)
            {
                originalPortionFormat.FillFormat.FillType = FillType.NotDefined;
            }
            else
            {
                // Any defined fill type other than solid, such as a gradient or pattern, becomes a
                // solid fill using the template's solid fill colour.
                originalPortionFormat.FillFormat.FillType = FillType.Solid;
                originalPortionFormat.FillFormat.SolidFillColor.Color = templatePortionFormat.FillFormat.SolidFillColor.Color;
            }
            // Font height is copied unconditionally, even when no font name was set.
            originalPortionFormat.FontHeight = templatePortionFormat.FontHeight;
        }

        private void AddChart(Presentation presentation, ReportChart reportChart)
        {
            var slide = AddBlankSlide(presentation);

            var width = presentation.SlideSize.Size.Width - (2 * ChartRendererBase.ChartMarginX);
            var height = presentation.SlideSize.Size.Height - (2 * ChartRendererBase.ChartMarginY);
            var chartType = GetChartType(reportChart);
            // The chart type is resolved before the chart is added, so an unsupported type throws
            // before any chart exists on the new slide.
            var chart = slide.Shapes.AddChart(chartType, ChartRendererBase.ChartMarginX, ChartRendererBase.ChartMarginY, width, height);
            SetupChart(chart, reportChart);
            AddWatermark(chart, reportChart);

        }

        private void AddWatermark(IChart chart, ReportChart reportChart)
        {
            if (String.IsNullOrEmpty(reportChart.WatermarkText))
                return;
            // The watermark goes into the chart's own user shapes, so it stays with the chart. A
            // transparency of -1 is passed when none is specified.
            TextShapes.AddRotatedWatermark(
                chart.UserShapes.Shapes,
                reportChart.WatermarkText,
                reportChart.WatermarkTransparencySpecified ?
                reportChart.WatermarkTransparency : -1,
                true
            );
        }

        private void SetTitle(IChart chart, ReportChart reportChart)
        {
            var titleFrame = chart.ChartTitle.AddTextFrameForOverriding(reportChart.Title);
            chart.ChartTitle.TextFrameForOverriding.TextFrameFormat.CenterText = NullableBool.True;
            // The fixed height of 20 and Overlay false keep the title in its own band above the
            // plot area.
            chart.ChartTitle.Height = 20;
            chart.HasTitle = true;
            chart.ChartTitle.Overlay = false;
            TextShapes.ApplyPortionFormat(chart.ChartTitle.TextFrameForOverriding.Paragraphs[0].Portions[0], ReportProperies);
        }

        private void SetupLegend(IChart chart, ReportChart reportChart)
        {
            // Legend visibility and position change only when the report specifies them; otherwise
            // the chart defaults stay.
            if (reportChart.ShowLegendsSpecified)
            {
                chart.HasLegend = reportChart.ShowLegends;
            }
            if (reportChart.LegendPositionSpecified)
            {
                // The position is converted by enum name, so every LegendPosition name must also
                // exist in LegendPositionType or Enum.Parse throws ArgumentException.
                var legendPosition = (LegendPositionType) Enum.Parse(typeof(LegendPositionType), reportChart.LegendPosition.ToString());
                chart.Legend.Position = legendPosition;
            }
            TextShapes.ApplyBasePortionFormat(chart.Legend.TextFormat.PortionFormat, ReportProperies);
        }

        private void SetupAxis(IAxis axis, ReportChartAxis reportAxis)
        {
            // The logarithmic flag is only ever set here, never cleared.
            if (reportAxis.Type == ReportChartAxisType.Logarithmic)
            {
                axis.IsLogarithmic = true;
            }

            axis.HasTitle = true;
            axis.Title.Overlay = false;

            // The frame is created empty and its first portion then receives the title, so a null
            // title leaves an empty axis title.
            var titleFrame = axis.Title.AddTextFrameForOverriding("");
            axis.Title.TextFrameForOverriding.Paragraphs[0].Portions[0].Text = reportAxis.Title;

            // Unspecified bounds are explicitly switched back to automatic. A bound can therefore
            // come only from the report, never from an earlier value on the axis.
            if (reportAxis.MinSpecified)
            {
                axis.IsAutomaticMinValue = false;
                axis.MinValue = reportAxis.Min;
            }
            else
            {
                axis.IsAutomaticMinValue = true;
            }

            if (reportAxis.MaxSpecified)
            {
                axis.IsAutomaticMaxValue = false;
                axis.MaxValue = reportAxis.Max;
            }
            else
            {
                axis.IsAutomaticMaxValue = true;
            }

            // Base formatting is applied to the tick labels and the title. Full portion formatting
            // is then applied to every portion of the title text.
            TextShapes.ApplyBasePortionFormat(axis.TextFormat.PortionFormat, ReportProperies);
            TextShapes.ApplyBasePortionFormat(axis.Title.TextFormat.PortionFormat, ReportProperies);
            foreach (var paragraph in axis.Title.TextFrameForOverriding.Paragraphs)
            {
                foreach (var portion in paragraph.Portions)
                {
                    TextShapes.ApplyPortionFormat(portion, ReportProperies);
                }
            }
        }

    }
}
