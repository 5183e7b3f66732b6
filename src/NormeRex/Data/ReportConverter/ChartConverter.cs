/*
 * Builds a single chart element from chart data. When the data has more than 255 series, it hands
 * an error message to the resolved text converter instead. Convert first fills in an empty
 * customization on the input data, because BuildAxis passes that customization on for each axis.
 * It then builds the x and y axes, sets a fixed size and fit line, and copies the optional
 * settings. The chart customization is applied last.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public class ChartConverter : ReportDataConverterBase<ChartData>
    {
        private readonly ReportDataConverterBase<TextData> textConverter;

        public ChartConverter(IUnityContainer container) : base(container)
        {
            // The registered text converter must derive from ReportDataConverterBase<TextData>, or
            // this cast throws when the chart converter is constructed.
            this.textConverter = (ReportDataConverterBase<TextData>)container.Resolve<IReportDataConverter<TextData>>();
        }

        private ReportDataConverterBase<TextData> TextConverter => this.textConverter;

        public override IEnumerable<BaseReportElement> Convert(ChartData data)
        {
            // Charts with 256 or more series produce only the red message text, which carries the
            // chart's id and sheet name.
            if (data.ChartSeries.Count > 255)
                return this.TextConverter.Convert(new TextData
                {
                    Title = data.Title,
                    Id = data.Id,
                    Color = "Red",
                    Text = $"{{The chart report element {data.Id} could not be prepared because is contains > 255 series. " +
                           $"This is a fixed limitation with sheet-based charts. Please reconfigure this report element to use less series and try again.}}",
                    SheetName = data.SheetName
                });

            // Create a temporary ChartCustomization object, if not provided
            if (data.ChartCustomization == null)
                data.ChartCustomization = new ChartCustomization();

            // The x axis comes first and the y axis second.
            var axis = new[]
            {
                BuildAxis(data, false),
                BuildAxis(data, true)
            };

            var chart = new ReportChart
            {
                Id = data.Id,
                Title = data.ChartTitle,
                Axis = axis,
                Data = data.ChartSeries.ToArray(),
                Type = data.Type,
                FitLine = new ReportChartFitLine() { Type = ReportChartFitLineType.Defined },
                SheetName = data.SheetName,

                Width = "auto",
                Height = "345pt",
                CustomizableChartType = data.CustomizableChartType,
            };

            // Spacing and size are marked specified only when the data gives them.
            if (data.RowSpaceAfter != null)
            {
                chart.RowSpacingAfter = (ushort)data.RowSpaceAfter.Value;
                chart.RowSpacingAfterSpecified = true;
            }

            if (data.Size != null)
            {
                chart.Size = data.Size.Value;
                chart.SizeSpecified = true;
            }

            // This is applied after every field above is filled, so it sees the finished chart.
            ConvertersHelper.ApplyCustomizationToChart(chart, data.ChartCustomization);

            return new[] { chart };
        }

        private ReportChartAxis BuildAxis(ChartData chartData, bool isY)
        {
            // Every axis setting is picked from the Y or X fields by isY, and any axis type other
            // than Linear becomes Logarithmic.
            var axis = new ReportChartAxis
            {
                Id = isY ? ReportChartAxisID.y : ReportChartAxisID.x,
                Min = isY ? chartData.YMin : chartData.XMin,
                MinSpecified = isY ? chartData.YMinSpecified : chartData.XMinSpecified,
                Title = isY ? chartData.YAxisTitle : chartData.XAxisTitle,
                Type = (isY ? chartData.YAxisType : chartData.XAxisType) == ChartAxisType.Linear ? ReportChartAxisType.Linear : ReportChartAxisType.Logarithmic
            };

            var axisLogBase = isY ? chartData.YAxisLogBase : chartData.XAxisLogBase;
            // A log base below 2 is left unspecified, so a base of 10 is written and a base of 1
            // or 0 is not.
            if (axisLogBase >= 2)
            {
                axis.AxisLogBase = axisLogBase;
                axis.AxisLogBaseSpecified = true;
            }

            if (isY)
            {
                axis.Max = chartData.YMax;
                axis.MaxSpecified = chartData.YMaxSpecified;
            }
            else
            {
                axis.Max = chartData.XMax;
                axis.MaxSpecified = chartData.XMaxSpecified;
            }

            // This reads the customization as it stands on the data when the axis is built, which
            // is after Convert fills in a missing one.
            ConvertersHelper.ApplyCustomizationToAxis(axis, chartData.ChartCustomization, chartData.CustomizableChartType, isY);

            return axis;
        }

    }
}
