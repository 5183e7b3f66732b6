/*
 * Provides the static helpers that report converters use to build their output: registering each
 * converter in a Unity container by the data type it handles, mapping validation images to row
 * colours, copying matrix conditional formatting onto table header cells with defaults, and
 * resetting or applying chart and axis customization. The chart helpers form a pair of steps:
 * ResetCustomization puts a chart and its first two axes back to fixed defaults, and
 * ApplyCustomizationToChart and ApplyCustomizationToAxis then overwrite only the fields a
 * ChartCustomization supplies. Because the apply methods leave a field alone when its input is
 * missing, empty or unparsable, a chart that was not reset first keeps its earlier values for
 * those fields. Every numeric string from a customization passes through TryParseDoubleInvariant.
 */
namespace NormeRex.Data.ReportConverter {
    using Report;
    using Unity;
    using Xml;

    /// <summary>
    /// Holds no state besides the data bar colour constant, so every helper works only on the
    /// objects passed in.
    /// </summary>
    public static class ConvertersHelper {
        /// <summary>
        /// Used as the fallback for both the data bar fill and border colours; the ?? operators
        /// that use it replace only null, so an empty colour string is copied as it is.
        /// </summary>
        const string DataBarDefaultColour = "#FFFFA500"; // OrangeColour

        /// <summary>
        /// Registers each converter under IReportDataConverter of the data type it converts, the
        /// key ReportConverter resolves by, and returns the same container.
        /// </summary>
        public static IUnityContainer RegisterReportConverters(IUnityContainer container) {
            // RegisterType without a lifetime manager uses Unity's transient default, so each
            // resolve builds a new converter. Each data type is registered once here; registering
            // the same interface again would replace the earlier mapping.
            container.RegisterType<IReportDataConverter<AdviceTableData>, AdviceTableConverter>();
            container.RegisterType<IReportDataConverter<ChartData>, ChartConverter>();
            container.RegisterType<IReportDataConverter<ElectronicSignatureTableData>, ElectronicSignatureTableConverter>();
            container.RegisterType<IReportDataConverter<EquationData>, EquationConverter>();
            container.RegisterType<IReportDataConverter<EvaluationTableData>, EvaluationTableConverter>();
            container.RegisterType<IReportDataConverter<GeneralTableData>, GeneralTableConverter>();
            container.RegisterType<IReportDataConverter<LayoutData>, LayoutConverter>();
            container.RegisterType<IReportDataConverter<MatrixTableData>, MatrixTableConverter>();
            container.RegisterType<IReportDataConverter<NoteData>, NoteConverter>();
            container.RegisterType<IReportDataConverter<QCResultsData>, QCContentConverter>();
            container.RegisterType<IReportDataConverter<ReportElementData>, ReportElementConverter>();
            container.RegisterType<IReportDataConverter<ReportXmlData>, ReportXmlConverter>();
            container.RegisterType<IReportDataConverter<SampleTableData>, SampleTableConverter>();
            container.RegisterType<IReportDataConverter<ScriptData>, ScriptXmlConverter>();
            container.RegisterType<IReportDataConverter<TextData>, TextConverter>();
            container.RegisterType<IReportDataConverter<TransformConfigurationsData>, TransformConfigurationConverter>();
            container.RegisterType<IReportDataConverter<TransformContentData>, TransformContentConverter>();
            container.RegisterType<IReportDataConverter<ValidationTableData>, ValidationTableConverter>();
            // Returning the container lets the caller chain further registrations.
            return container;
        }

        /// <summary>
        /// Warning16 maps to "Yellow", Question16 to "Red", and any other image to an empty string.
        /// </summary>
        public static string GetValidationTableRowBackColor(StockImageType image) {
            return image == StockImageType.Warning16 ? "Yellow" : image == StockImageType.Question16 ? "Red" : string.Empty;
        }

        /// <summary>
        /// Always marks conditional formatting as specified, defaulting to None. Data bar settings
        /// are only written when formatting is not None, so with None the header keeps whatever
        /// data bar values it had.
        /// </summary>
        public static void ApplyConditionalFormatting(this TableHeaderCell tableHeaderCol, MatrixConditionalFormatting conditionalFormatting) {
            tableHeaderCol.ConditionalFormatting = conditionalFormatting.ConditionalFormattingSpecified ? conditionalFormatting.ConditionalFormatting : ConditionalFormatting.None;
            tableHeaderCol.ConditionalFormattingSpecified = true;
            if(tableHeaderCol.ConditionalFormatting == ConditionalFormatting.None)
                return;
            // The fill style falls back to Gradient, and its Specified flag is set to true even
            // when the input left it unspecified.
            tableHeaderCol.ConditionalFormattingDataBarFill = conditionalFormatting.ConditionalFormattingDataBarFillSpecified
                                              ? conditionalFormatting.ConditionalFormattingDataBarFill
                                              : ConditionalFormattingDataBarFill.Gradient;
            tableHeaderCol.ConditionalFormattingDataBarFillColour = conditionalFormatting.ConditionalFormattingDataBarFillColour ?? DataBarDefaultColour;
            tableHeaderCol.ConditionalFormattingDataBarFillSpecified = true;
            // The border style falls back to None, but the border colour below is still written
            // and flagged as specified.
            tableHeaderCol.ConditionalFormattingDataBarBorder = conditionalFormatting.ConditionalFormattingDataBarBorderSpecified
                                              ? conditionalFormatting.ConditionalFormattingDataBarBorder
                                              : ConditionalFormattingDataBarBorder.None;
            // The border colour is taken from the fill colour input, so border and fill share one
            // colour, with orange as the fallback.
            tableHeaderCol.ConditionalFormattingDataBarBorderColour = conditionalFormatting.ConditionalFormattingDataBarFillColour
                                                                      ?? DataBarDefaultColour;
            tableHeaderCol.ConditionalFormattingDataBarBorderSpecified = true;

            // Min and max are copied as they are, with no Specified flag and no default.
            tableHeaderCol.ConditionalFormattingDataBarMax = conditionalFormatting.ConditionalFormattingDataBarMax;
            tableHeaderCol.ConditionalFormattingDataBarMin = conditionalFormatting.ConditionalFormattingDataBarMin;
        }

        public static void ThrowSampleTableOperationColumnIndexOutOfRangeException(string id,
            string operationName) {
            // Always throws and never returns. For example, operationName "Sort" gives the message
            // "\"Sort rows by column\" property index is out of range", with id passed as the
            // exception's second argument.
            throw new SampleTableColumnIndexOutOfRangeException(
                "\"" + operationName + " rows by column\" property index is out of range", id);
        }

        /// <summary>
        /// Restores chart defaults: 345pt height, auto width, axes crossing at the minimum value,
        /// and every flag unspecified. The chart needs at least two axes or the indexing throws.
        /// </summary>
        public static void ResetCustomization(this ReportChart chart) {
            chart.VerticalAxisCrosses = AxisCrosses.MinimumAxisValue;
            chart.VerticalAxisCrossesSpecified = false;
            chart.HorizontalAxisCrosses = AxisCrosses.MinimumAxisValue;
            chart.HorizontalAxisCrossesSpecified = false;
            // The chained assignment sets both crossing values to 0.
            chart.VerticalAxisCrossesValue = chart.HorizontalAxisCrossesValue = 0;
            chart.Height = "345pt";
            chart.Width = "auto";
            chart.ShowTitle = false;
            chart.ShowTitleSpecified = false;
            chart.ShowLegendsSpecified = false;
            chart.ShowLegends = false;
            chart.ShowBorder = false;
            chart.ShowBorderSpecified = false;

            // Only the first two axes are reset; any axes beyond index 1 keep their customization.
            ResetCustomizationOfAxis(chart.Axis[0]);
            ResetCustomizationOfAxis(chart.Axis[1]);
        }

        /// <summary>
        /// Zeroes the numeric settings and clears every Specified flag; NumberFormat has no flag,
        /// so it is cleared by setting it to an empty string.
        /// </summary>
        static void ResetCustomizationOfAxis(IReportChartAxis axis) {
            axis.MajorUnits = 0;
            axis.MajorUnitsSpecified = false;
            axis.MinorUnits = 0;
            axis.MinorUnitsSpecified = false;
            axis.NumberFormat = string.Empty;
            axis.ShowTitle = false;
            axis.ShowTitleSpecified = false;
            axis.ShowScale = false;
            axis.ShowScaleSpecified = false;
            axis.ShowGridLinesMajor = false;
            axis.ShowGridLinesMajorSpecified = false;
            axis.ShowGridLinesMinor = false;
            axis.ShowGridLinesMinorSpecified = false;
            axis.CustomizationMin = 0;
            axis.CustomizationMinSpecified = false;
            axis.CustomizationMax = 0;
            axis.CustomizationMaxSpecified = false;            
        }

        /// <summary>
        /// Only values present in the customization overwrite the chart. Unparsable crossing values
        /// leave the earlier value in place, but the crossing mode and its Specified flag are
        /// always copied.
        /// </summary>
        public static void ApplyCustomizationToChart(this ReportChart chart, ChartCustomization chartCustomization) {
            double verticalAxisCrossesValue;
            // double.TryParse returns false for null, so a missing crossing value also keeps the
            // earlier value.
            if(TryParseDoubleInvariant(chartCustomization.VerticalAxisCrossesValue, out verticalAxisCrossesValue))
                chart.VerticalAxisCrossesValue = verticalAxisCrossesValue;
            // The cast relies on both enums having matching underlying values.
            chart.VerticalAxisCrosses = (AxisCrosses)chartCustomization.VerticalAxisCrosses;
            // The flag is copied even when false, so unlike ShowTitle below, a customization can
            // clear a crossing flag set earlier.
            chart.VerticalAxisCrossesSpecified = chartCustomization.VerticalAxisCrossesSpecified;

            double horizontalAxisCrossesValue;
            if(TryParseDoubleInvariant(chartCustomization.HorizontalAxisCrossesValue, out horizontalAxisCrossesValue))
                chart.HorizontalAxisCrossesValue = horizontalAxisCrossesValue;
            chart.HorizontalAxisCrosses = (AxisCrosses)chartCustomization.HorizontalAxisCrosses;
            chart.HorizontalAxisCrossesSpecified = chartCustomization.HorizontalAxisCrossesSpecified;
            

            // Height and width strings are copied verbatim without checking units, e.g. "200pt"
            // becomes the chart height as written.
            if(!string.IsNullOrEmpty(chartCustomization.ChartHeight))
                chart.Height = chartCustomization.ChartHeight;
            if(!string.IsNullOrEmpty(chartCustomization.ChartWidth))
                chart.Width = chartCustomization.ChartWidth;

            // A flag that is not specified leaves ShowTitle and its flag untouched, so this step
            // never clears a title flag.
            if(chartCustomization.ShowTitleSpecified) {
                chart.ShowTitle = chartCustomization.ShowTitle;
                chart.ShowTitleSpecified = true;
            }
            
            if(chartCustomization.ShowLegendsSpecified) {
                chart.ShowLegendsSpecified = true;
                chart.ShowLegends = chartCustomization.ShowLegends;
            } else if (chart.CustomizableChartType == CustomizableChartType.Histogram) {
                chart.ShowLegendsSpecified = true;
                chart.ShowLegends = false;
            }

            // Inside this branch the copied flag is always true.
            if(chartCustomization.ShowBorderSpecified) {
                chart.ShowBorder = chartCustomization.ShowBorder;
                chart.ShowBorderSpecified = chartCustomization.ShowBorderSpecified;
            }
        }

        /// <summary>
        /// Unit values must parse and be greater than zero, so "0" or "-1" are ignored. Range min
        /// and max accept any parsed number, including min greater than max.
        /// </summary>
        public static void ApplyCustomizationToAxis(this IReportChartAxis result, ChartCustomization chartCustomization, CustomizableChartType? customizableChartType, bool isVertical) {
            double majorUnits;
            // For example, "0.5" sets 0.5 and marks it specified, while "0" passes the parse but
            // fails the > 0 test, so the earlier value stays.
            if(TryParseDoubleInvariant(isVertical ? chartCustomization.YAxisMajorUnits : chartCustomization.XAxisMajorUnits, out majorUnits)
               && majorUnits > 0) {
                result.MajorUnits = majorUnits;
                result.MajorUnitsSpecified = true;
            }

            double minorUnits;
            if (TryParseDoubleInvariant(isVertical ? chartCustomization.YAxisMinorUnits : chartCustomization.XAxisMinorUnits, out minorUnits)
               && minorUnits > 0) {
                result.MinorUnits = minorUnits;
                result.MinorUnitsSpecified = true;
            }

            // The same ternary picks the Y or X format twice, once for the test and once for the
            // value.
            if(!string.IsNullOrEmpty(isVertical ? chartCustomization.YAxisNumberFormat : chartCustomization.XAxisNumberFormat))
                result.NumberFormat = isVertical ? chartCustomization.YAxisNumberFormat : chartCustomization.XAxisNumberFormat;

            if(isVertical ? chartCustomization.ShowYAxisTitleSpecified : chartCustomization.ShowXAxisTitleSpecified) {
                result.ShowTitle = isVertical ? chartCustomization.ShowYAxisTitle : chartCustomization.ShowXAxisTitle;
                result.ShowTitleSpecified = true;
            }

            if(isVertical ? chartCustomization.ShowYAxisScaleSpecified : chartCustomization.ShowXAxisScaleSpecified) {
                result.ShowScale = isVertical ? chartCustomization.ShowYAxisScale : chartCustomization.ShowXAxisScale;
                result.ShowScaleSpecified = true;
            }

            // Gridlines that belong to the vertical axis run horizontally, so the vertical axis
            // reads the Horizontal flags and the horizontal axis reads the Vertical ones.
            if (isVertical ? chartCustomization.ShowHorizontalGridLinesMajorSpecified : chartCustomization.ShowVerticalGridLinesMajorSpecified) {
                result.ShowGridLinesMajor = isVertical ? chartCustomization.ShowHorizontalGridLinesMajor : chartCustomization.ShowVerticalGridLinesMajor;
                result.ShowGridLinesMajorSpecified = true;
            } else if (!isVertical && (customizableChartType == CustomizableChartType.XYPlot || customizableChartType == CustomizableChartType.Histogram)) {
                result.ShowGridLinesMajor = false;
                result.ShowGridLinesMajorSpecified = true;
            }

            if (isVertical ? chartCustomization.ShowHorizontalGridLinesMinorSpecified : chartCustomization.ShowVerticalGridLinesMinorSpecified) {
                result.ShowGridLinesMinor = isVertical ? chartCustomization.ShowHorizontalGridLinesMinor : chartCustomization.ShowVerticalGridLinesMinor;
                result.ShowGridLinesMinorSpecified = true;
            } else if (!isVertical && (customizableChartType == CustomizableChartType.XYPlot || customizableChartType == CustomizableChartType.Histogram)) {
                result.ShowGridLinesMinor = false;
                result.ShowGridLinesMinorSpecified = true;
            }

            double min;
            // Min and max are parsed separately, so supplying only one of them changes only that
            // bound.
            if(TryParseDoubleInvariant(isVertical ? chartCustomization.YAxisRangeMin : chartCustomization.XAxisRangeMin, out min)) {
                result.CustomizationMin = min;
                result.CustomizationMinSpecified = true;
            }
            double max;
            if (TryParseDoubleInvariant(isVertical ? chartCustomization.YAxisRangeMax : chartCustomization.XAxisRangeMax, out max)) {
                result.CustomizationMax = max;
                result.CustomizationMaxSpecified = true;
            }
        }

        /// <summary>
        /// Uses the invariant culture, so "1.5" parses while "1,5" fails in every locale; thousands
        /// separators are not allowed.
        /// </summary>
        static bool TryParseDoubleInvariant (string d, out double result) {
            // NumberStyles.Float accepts surrounding whitespace, a leading sign, a decimal point
            // and an exponent, so " -2.5 " gives -2.5 and "1e3" gives 1000.
            return double.TryParse (d, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);
        }
    }
}
