/*
 * Turns chart data into a single ReportChart with an x and a y axis, a linear fit line and a fixed
 * width and height. A shared helper then applies chart and axis customization. Data without series
 * produces nothing. Data with more than 255 series becomes a red text message instead, converted
 * by whatever converter the registry returns for text data, which is the only use of the injected
 * registry.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Reports;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders {
    class ChartConverter : ReportConverterBase<ChartData> {
        private readonly ReportConverterRegistry _converter;

        public ChartConverter(ReportConverterRegistry converter) {
            _converter = converter;
        }

        private ReportConverterRegistry ConverterFactory => _converter;

        protected override IEnumerable<BaseReportElement> BuildElements(ChartData data) {
            // A null series list and an empty one both return an empty sequence.
            if (data.ChartSeries?.Any() != true) {
                return Enumerable.Empty<BaseReportElement>();
            }
            // Exactly 255 series is still charted, while 256 switches to the text message.
            if (data.ChartSeries.Count > 255) {
                var textData = new TextData {
                    Title = data.Title,
                    Id = data.Id,
                    Color = "Red",
                    Text = $"{{The chart report element {data.Id} could not be prepared because is contains > 255 series. This is a fixed limitation with sheet-based charts. Please reconfigure this report element to use less series and try again.}}",
                    SheetName = data.SheetName
                };
                return ConverterFactory.GetConverter(textData).Convert(textData);
            }
            // A missing customization is created on the input object itself, so both helper calls
            // below get a non-null value and the caller's data is changed.
            data.ChartCustomization ??= new ChartCustomization();

            // The axis array holds the x axis first, then the y axis.
            var axis = new[] { GetAxis(data, false), GetAxis(data, true) };
            var chart = new ReportChart {
                Id = data.Id,
                Title = data.ChartTitle,
                Axis = axis,
                Data = data.ChartSeries.ToArray(),
                Type = data.Type,
                FitLine = new ReportChartFitLine()
                {
                    Type = ReportChartFitLineType.Linear
                },
                SheetName = data.SheetName,
                Width = "auto",
                Height = "345pt",
                CustomizableChartType = data.CustomizableChartType,
                CustomizableChartTypeSpecified = data.CustomizableChartType != CustomizableChartType.None
            };
            // Optional values are copied only when present, and their Specified flags are set only
            // then.
            if (data.RowSpaceAfter != null) {
                chart.RowSpacingAfter = (ushort)data.RowSpaceAfter.Value;
                chart.RowSpacingAfterSpecified = true;
            }
            if (data.Size != null) {
                chart.Size = data.Size.Value;
                chart.SizeSpecified = true;
            }
            NormeRex.Data.ReportConverter.ConvertersHelper.ApplyCustomizationToChart(chart, data.ChartCustomization);
            return new[] { chart };
        }

        /// <summary>
        /// The flag picks the y-side or x-side fields, and any axis type other than Linear maps to
        /// Logarithmic.
        /// </summary>
        private ReportChartAxis GetAxis(ChartData data, bool yAxis) {
            var axis = new ReportChartAxis {
                Id = yAxis ? ReportChartAxisID.y : ReportChartAxisID.x,
                Min = yAxis ? data.YMin : data.XMin,
                MinSpecified = yAxis ? data.YMinSpecified : data.XMinSpecified,
                Max = yAxis ? data.YMax : data.XMax,
                MaxSpecified = yAxis ? data.YMaxSpecified : data.XMaxSpecified,
                Title = yAxis ? data.YAxisTitle : data.XAxisTitle,
                Type = (yAxis ? data.YAxisType : data.XAxisType) == ChartAxisType.Linear
                    ? ReportChartAxisType.Linear
                    : ReportChartAxisType.Logarithmic
            };
            var axisLogBase = yAxis ? data.YAxisLogBase : data.XAxisLogBase;
            // A log base below 2 leaves the base unspecified, so 10 is set but 1 or 0 is not.
            if (axisLogBase >= 2) {
                axis.AxisLogBase = axisLogBase;
                axis.AxisLogBaseSpecified = true;
            }
            // Customization runs after the defaults above, so its settings are applied last.
            NormeRex.Data.ReportConverter.ConvertersHelper.ApplyCustomizationToAxis(axis, data.ChartCustomization, data.CustomizableChartType, yAxis);
            return axis;
        }
    }
}
