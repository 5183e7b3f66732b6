/*
 * Builds XY report chart elements from a caller-filled input object, and provides helpers that
 * create the series drawn on them. BuildChart sets up a linear X axis that starts at observation 1
 * and a Y1 axis from the input's bounds. It lets ReportConverter customize each axis and then the
 * chart, and returns the chart as a report element. The three series helpers each return a series
 * with Hidden set to true: a two-point horizontal line at a fixed Y, a stock-image series and a
 * circle-marker series, the last two using the caller's points as given.
 */
using System;
using NormeRex.Data.Xml;
using NormeRex.Data;
using NormeRex.Data.Helpers;

namespace App.ChartReports {
    internal class ChartReportFactory {
        /// <summary>
        /// Plain holder for the values BuildChart reads. Chart may be left null; BuildChart then
        /// fills it with a new default ChartCustomization.
        /// </summary>
        public class ChartReportInput {
            private string chartObject;
            public string ObservationName { get { return chartObject; } set { chartObject = value; } }

            private string title;
            public string ChartTitle { get { return title; } set { title = value; } }

            private string yAxisTitle;
            public string YAxisTitle { get { return yAxisTitle; } set { yAxisTitle = value; } }

            /// <summary>
            /// Only an upper X bound is held, because BuildChart always starts the X axis at 1.
            /// </summary>
            private double maxX;
            public double MaxX { get { return maxX; } set { maxX = value; } }
            
            private double minY;
            public double MinY { get { return minY; } set { minY = value; } }
            
            private double maxY;
            public double MaxY { get { return maxY; } set { maxY = value; } }
            
            private ReportChartSeries[] data;
            public ReportChartSeries[] ChartSeries { get { return data; } set { data = value; } }

            /// <summary>
            /// When true, BuildChart sets the chart width to "8" after customization has been
            /// applied.
            /// </summary>
            private bool nonMTASpecific = false;
            public bool NonMTASpecificReport { get { return nonMTASpecific; } set { nonMTASpecific = value; } }

            private ChartCustomization customization;
            public ChartCustomization Chart { get { return customization; } set { customization = value; } }
        }

        /// <summary>
        /// Reads every field of c and may write c.Chart, so a caller that passes a null Chart finds
        /// a default customization on its input object afterwards.
        /// </summary>
        public static BaseReportElement BuildChart( ChartReportInput c ) {

            // Replacing null here means both ApplyCustomizationToAxis calls and
            // ApplyCustomizationToChart receive a customization object rather than null.
            if( c.Chart == null ) {
                c.Chart = new ChartCustomization();
            }

            ReportChartAxis[] axes = new ReportChartAxis[] {
                new ReportChartAxis {
                    // The X axis counts whole observations: minor units of 1 and number format "0"
                    // keep the tick labels integral. For example, MaxX 10 gives an axis running
                    // from 1 to 10.
                    Type = ReportChartAxisType.Linear,
                    Id = ReportChartAxisID.X,
                    Title = "Observation",
                    Min = 1,
                    MinSpecified = true,
                    Max = c.MaxX,
                    MaxSpecified = true,
                    MinorUnitsSpecified = true,
                    MinorUnits = 1,
                    NumberFormat = "0"
                },
                new ReportChartAxis {
                    Type = ReportChartAxisType.Linear,
                    Id = ReportChartAxisID.Y1,
                    Title = c.YAxisTitle,
                    Min = c.MinY,
                    MinSpecified = true,
                    Max = c.MaxY,
                    MaxSpecified = true
                }
            };
            // Relies on the array order, with the X axis at index 0 and Y1 at index 1; the last
            // argument is false for the X axis and true for the Y1 axis.
            ReportConverter.ApplyCustomizationToAxis( axes[ 0 ], c.Chart, false );
            ReportConverter.ApplyCustomizationToAxis( axes[ 1 ], c.Chart , true);

            // The Id joins ObservationName and ChartTitle, so "Weight" and "Trend" give
            // "WeightTrendChart"; two inputs with the same name and title produce the same Id.
            ReportChart chart = new ReportChart {
                Id = string.Format( "{0}{1}Chart", c.ObservationName, c.ChartTitle ),
                Type = ReportChartType.XY,
                Title = c.ChartTitle,
                Axis = axes,
                Data = c.ChartSeries,
                FitLine = new ReportChartFitLine{
                    Type = ReportChartFitLineType.None,
                },
                LegendPosition = Position.bottom,
                LegendPositionSpecified = true
            };

            // Customization runs before the width override, so for non-MTA-specific reports the
            // width "8" replaces whatever width this step leaves.
            ReportConverter.ApplyCustomizationToChart(chart, c.Chart);
            if (c.NonMTASpecificReport) {
                chart.Width = "8";
            }
            return chart;
        }

        /// <summary>
        /// Returns a horizontal line at height y from minX to maxX, drawn with a line width of
        /// 2.25, the given colour and the given dash style, with no markers.
        /// </summary>
        public static ReportChartSeries CreateDashedLineSeries(
            int minX,
            int maxX,
            double y,
            string name,
            string colour,
            ReportChartSeriesAppearanceLineDashType lineStyle) {

            return new ReportChartSeries {
                Type = ReportChartSeriesType.XY,
                Hidden = true,
                HiddenSpecified = true,
                Name = name,
                Appearance = new ReportChartSeriesAppearance {
                    Marker = ReportChartSeriesAppearanceMarker.None,
                    MarkerSpecified = true,
                    LineColour = colour,
                    LineWidth = 2.25,
                    LineWidthSpecified = true,
                    LineDashType = lineStyle,
                    LineDashTypeSpecified = true
                },
                Point = new ReportChartSeriesPoint[] {
                    new ReportChartSeriesPoint{
                        // Point X values are stored as strings. For example, minX 1, maxX 20 and y
                        // 5.5 give the points ("1", 5.5) and ("20", 5.5).
                        X = minX.ToString(),
                        Y = y
                    },
                    new ReportChartSeriesPoint{
                        X = maxX.ToString(),
                        Y = y
                    }
                }
            };
        }

        /// <summary>
        /// Shows the given stock image as a custom marker at each supplied point, and keeps the
        /// series out of the legend by setting ShowLegend to false.
        /// </summary>
        public static ReportChartSeries CreateStockImageSeries(
            StockImageType imageType,
            string name,
            ReportChartSeriesPoint[] data) {
            return new ReportChartSeries {
                Type = ReportChartSeriesType.Stock,
                Hidden = true,
                Name = name,
                ShowLegend = false,
                ShowLegendSpecified = true,
                HiddenSpecified = true,                
                Appearance = new ReportChartSeriesAppearance {                    
                    Marker = ReportChartSeriesAppearanceMarker.Custom,
                    StockImageIcon = imageType,
                    StockImageIconSpecified = true,
                    MarkerSpecified = true
                }, 
                Point = data
            };
        }

        /// <summary>
        /// Draws circle markers in markerColor and a line in lineColor. Line width and dash type
        /// are not marked as specified, unlike in the dashed-line helper.
        /// </summary>
        public static ReportChartSeries CreateMarkerSeries(
            string name,
            string lineColor,
            string markerColor,
            ReportChartSeriesPoint[] data) {

            return new ReportChartSeries {
                Type = ReportChartSeriesType.XY,
                Hidden = true,
                HiddenSpecified = true,
                Name = name,
                Appearance = new ReportChartSeriesAppearance {
                    Marker = ReportChartSeriesAppearanceMarker.Circle,
                    MarkerSpecified = true,
                    MarkerColour = markerColor,
                    LineColour = lineColor
                },
                Point = data
            };

        }

    }
}
