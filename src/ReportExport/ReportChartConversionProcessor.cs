/*
 * Turns report chart series into worksheet chart series. SeriesCellRanges holds zero-based start
 * and end cells for the X, Y and error-bar data and formats them as absolute A1 ranges.
 * ChartSeriesWriter.WriteSeries first writes a series' data, then reads SeriesRanges for that
 * index to add the series and set its X values. After that it applies the name, error bars, chart
 * type, marker and line styling, and legend visibility.
 */
#region namespaces
using System;
using System.Drawing;
using System.IO;

using Aspose.Cells;
using Aspose.Cells.Charts;
using Aspose.Cells.Drawing;

using NormeRex.Data.Xml;
using ChartType = Aspose.Cells.Charts.ChartType;
using NormeRex.Data.Persistence;
#endregion

namespace ReportExport
{
    /// <summary>
    /// Coordinates are zero-based sheet indices; each address property adds one to row and column
    /// before formatting.
    /// </summary>
    class SeriesCellRanges
    {
        internal int SeriesXStartCellRow { get; set; }

        internal int SeriesXStartCellColumn { get; set; }

        internal int SeriesXEndCellRow { get; set; }

        internal int SeriesXEndCellColumn { get; set; }

        internal int SeriesYStartCellRow { get; set; }

        internal int SeriesYStartCellColumn { get; set; }

        internal int SeriesYEndCellRow { get; set; }

        internal int SeriesYEndCellColumn { get; set; }

        internal string XStartAddress
        {
            get
            {
                // Worked example: column 2, row 9 becomes "$" + ColumnLetter(3) + "$10"; the
                // dollar signs make the reference absolute.
                return string.Format("${0}${1}", SheetHelpers.ColumnLetter(this.SeriesXStartCellColumn + 1), (this.SeriesXStartCellRow + 1));
            }
        }

        internal string YStartAddress
        {
            get
            {
                return string.Format("${0}${1}", SheetHelpers.ColumnLetter(this.SeriesYStartCellColumn + 1), (this.SeriesYStartCellRow + 1));
            }
        }

        internal string XEndAddress
        {
            get
            {
                return string.Format("${0}${1}", SheetHelpers.ColumnLetter(this.SeriesXEndCellColumn + 1), (this.SeriesXEndCellRow + 1));
            }
        }

        internal string YEndAddress
        {
            get
            {
                return string.Format("${0}${1}", SheetHelpers.ColumnLetter(this.SeriesYEndCellColumn + 1), (this.SeriesYEndCellRow + 1));
            }
        }

        internal string XRange
        {
            get
            {
                // Start and end references joined by a colon, giving the range the chart reads its
                // X values from.
                return string.Format("{0}:{1}", this.XStartAddress, this.XEndAddress);
            }
        }

        internal string YRange
        {
            get
            {
                return string.Format("{0}:{1}", this.YStartAddress, this.YEndAddress);
            }
        }
        internal int SeriesErrorPlusStartCellRow { get; set; }

        internal int SeriesErrorPlusStartCellColumn { get; set; }

        internal int SeriesErrorPlusEndCellRow { get; set; }

        internal int SeriesErrorPlusEndCellColumn { get; set; }

        internal int SeriesErrorMinusStartCellRow { get; set; }

        internal int SeriesErrorMinusStartCellColumn { get; set; }

        internal int SeriesErrorMinusEndCellRow { get; set; }

        internal int SeriesErrorMinusEndCellColumn { get; set; }

        private string SeriesErrorPlusStartReference
        {
            get
            {
                return string.Format("${0}${1}", SheetHelpers.ColumnLetter(this.SeriesErrorPlusStartCellColumn + 1), (this.SeriesErrorPlusStartCellRow + 1));
            }
        }

        private string SeriesErrorPlusEndReference
        {
            get
            {
                return string.Format("${0}${1}", SheetHelpers.ColumnLetter(this.SeriesErrorPlusEndCellColumn + 1), (this.SeriesErrorPlusEndCellRow + 1));
            }
        }

        private string SeriesErrorMinusStartReference
        {
            get
            {
                return string.Format("${0}${1}", SheetHelpers.ColumnLetter(this.SeriesErrorMinusStartCellColumn + 1), (this.SeriesErrorMinusStartCellRow + 1));
            }
        }

        private string SeriesErrorMinusEndReference
        {
            get
            {
                return string.Format("${0}${1}", SheetHelpers.ColumnLetter(this.SeriesErrorMinusEndCellColumn + 1), (this.SeriesErrorMinusEndCellRow + 1));
            }
        }

        /// <summary>
        /// Same absolute-reference format as XRange, built for the plus error values.
        /// </summary>
        internal string ErrorPlusRange
        {
            get
            {
                return string.Concat(this.SeriesErrorPlusStartReference, ":", this.SeriesErrorPlusEndReference);
            }
        }

        internal string ErrorMinusRange
        {
            get
            {
                return string.Concat(this.SeriesErrorMinusStartReference, ":", this.SeriesErrorMinusEndReference);
            }
        }
    }

    class ChartSeriesWriter : ReportChartWriter
    {
        public ChartSeriesWriter() { }

        protected override void WriteSeries(
            Worksheet xlWorksheet,
            SheetLayoutState xlDocument,
            ReportChart reportChart,
            int iSeries,
            Chart xlChart)
        {
            ReportChartSeries reportChartSeries = reportChart.Data[iSeries];

            // Data is written before the series is added, and SeriesRanges[iSeries] is only read
            // after this call returns.
            WriteSeriesData(
                xlWorksheet,
                xlDocument,
                reportChart,
                iSeries);

            // The Y range becomes the series' value source; X values are attached to the returned
            // series right after.
            var newSeries = AddSeriesToChart(
                reportChartSeries,
                SeriesRanges[iSeries].YRange,
                xlChart);

            newSeries.XValues =
                SeriesRanges[iSeries].XRange;

            ApplySeriesName(newSeries, reportChartSeries);

            ApplyErrorBars(iSeries, reportChartSeries, newSeries);

            // Scatter series keep the chart's type. A fit line becomes a curved or straight
            // scatter depending on the chart's fit-line type, and other fit-line types leave the
            // type unchanged. A Line series becomes a straight-line scatter.
            if (reportChartSeries.Type != ReportChartSeriesType.Scatter)
            {
                if (reportChartSeries.Type == ReportChartSeriesType.FitLine)
                {
                    if (reportChart.FitLine.Type == ReportChartFitLineType.Spline)
                    {
                        newSeries.Type = ChartType.ScatterConnectedByCurvesWithoutDataMarker;
                    }
                    else if (reportChart.FitLine.Type == ReportChartFitLineType.Linear)
                    {
                        newSeries.Type = ChartType.ScatterConnectedByLinesWithoutDataMarker;
                    }
                }
                else if (reportChartSeries.Type == ReportChartSeriesType.Line)
                {
                    newSeries.Type = ChartType.ScatterConnectedByLinesWithoutDataMarker;
                }
            }

            var appearance = reportChartSeries.Appearance;

            if (appearance.LineDashTypeSpecified)
            {
                // The dash type is mapped by member name, so Enum.Parse throws ArgumentException
                // if the report enum has a name LineType lacks.
                newSeries.Border.Style = (LineType)Enum.Parse(typeof(LineType), appearance.LineDashType.ToString());
            }

            // A stock-image marker uses the whole image stream as the marker's picture fill and
            // hides the marker border.
            if (appearance.Marker == ReportChartSeriesAppearanceMarker.StockImage)
            {
                newSeries.Marker.MarkerStyle = ChartMarkerType.Picture;
                newSeries.Marker.Border.IsVisible = false;
                Stream imageStream = StockImageLoader.OpenStockImage(appearance.StockImageIcon);
                byte[] imageData = new byte[imageStream.Length];
                imageStream.Read(imageData, 0, Convert.ToInt32(imageStream.Length));
                newSeries.Marker.Area.FillFormat.ImageData = imageData;
            }
            else
            {
                // Marker shapes also map by name, including None.
                newSeries.Marker.MarkerStyle = (ChartMarkerType)Enum.Parse(typeof(ChartMarkerType), appearance.Marker.ToString());
                if (appearance.Marker != ReportChartSeriesAppearanceMarker.None)
                {
                    // Size is clamped to 2..27: 1 becomes 2, 40 becomes 27, 10 stays 10.
                    newSeries.Marker.MarkerSize = (int)Math.Min(Math.Max(appearance.MarkerSize, 2u), 27u);
                    newSeries.Marker.Area.ForegroundColor = ReportHelpers.ParseColor(appearance.MarkerColour);
                    newSeries.Marker.Border.Color = ReportHelpers.ParseColor(appearance.MarkerColour);
                }
                else
                {
                    // With no marker, the border colour is set only when one is given, the fill is
                    // removed and the style is forced to None.
                    if (!string.IsNullOrEmpty(appearance.MarkerColour))
                    {
                        newSeries.Marker.Border.Color = ReportHelpers.ParseColor(appearance.MarkerColour);
                    }
                    newSeries.Marker.Area.FillFormat.FillType = FillType.None;
                    newSeries.Marker.MarkerStyle = ChartMarkerType.None;
                }
            }

            // The marker border weight is fixed at 0.75 pt for every marker kind.
            newSeries.Marker.Border.WeightPt = 0.75;
            newSeries.Border.IsVisible = appearance.LineShow;
            // Width and colour are applied only when the line is shown; a hidden line keeps its
            // defaults.
            if (appearance.LineShow)
            {
                newSeries.Border.WeightPt = appearance.LineWidth;
                newSeries.Border.Color = ReportHelpers.ParseColor(appearance.LineColour);
            }

            ApplyLegendEntryVisibility(reportChart, newSeries.LegendEntry, iSeries);
        }

        private Series AddSeriesToChart(ReportChartSeries reportChartSeries, string sYRef, Chart xlChart)
        {
            // The second argument is true only for column orientation, telling NSeries.Add how to
            // read the range; the new series is fetched by the returned index.
            int series = xlChart.NSeries.Add(sYRef, reportChartSeries.Orientation
                    == ReportChartSeriesOrientation.Columns);

            return xlChart.NSeries[series];
        }
    }
}
