/*
 * Builds a chart description for a transform report and checks the chart settings before use,
 * reporting bad input as an InvalidTransformConfigurationException. Each error carries the
 * transform's display name and a one-based transform index. Derived classes supply the chart type,
 * the X value range, the report contents and the analysis control. They call CreateChartContent to
 * get a chart filled from the axis settings and the X range, and GetChartCustomization to get
 * customization that has passed validation. The context, axis settings and lazily computed range
 * are set once in the constructor and shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Analysis;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using CustomizableChartType = NormeRex.Data.CustomizableChartType;

namespace Charting
{
    internal abstract class ChartTransformBase<TTransformContext> : IReportContentGenerator, IAnalysisControlFactory
    {
        protected const int DefaultSeriesCount = 7;
        protected const string DefaultColorName = "Blue";
        private readonly TransformReportGenerator<TTransformContext> _context;
        private readonly int _zContainerIndex;
        private readonly ChartAxisTypeSettings _chartAxisData;
        /// <summary>
        /// Lazy defers the abstract CreateValueRange until AxisValueRange is first read, so the
        /// override never runs inside this base constructor, before the derived constructor has set
        /// its own fields; later reads reuse the first result.
        /// </summary>
        private readonly Lazy<SegmentRange> _xBoundsLazy;

        protected abstract CustomizableChartType ChartType { get; }

        protected TransformReportGenerator<TTransformContext> Context
        {
            get { return _context; }
        }

        /// <summary>
        /// True when either the X or the Y fit transform is set; false only when both are None.
        /// </summary>
        protected bool IsYTransformApplicable
        {
            get { return Context.FitSettings.XTransform != CurveFitLogType.None
                        || Context.FitSettings.YTransform != CurveFitLogType.None; }
        }

        protected int ZContainerIndex
        {
            get { return _zContainerIndex; }
        }

        protected ChartAxisTypeSettings ChartAxisData
        {
            get { return _chartAxisData; }
        }

        protected bool IsXAxisLogarithmic
        {
            get { return _chartAxisData.XAxisType == ChartAxisType.Logarithmic; }
        }

        protected SegmentRange AxisValueRange
        {
            get { return _xBoundsLazy.Value; }
        }

        protected abstract SegmentRange CreateValueRange();
        public abstract AnalysisControl CreateAnalysisControl(ICalculationLoggerBase logger, string uiId);

        /// <inheritdoc />
        public abstract IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase logger, TransformContentItem tci);

        protected ChartTransformBase(TransformReportGenerator<TTransformContext> context, int zContainerIndex, ChartAxisTypeSettings chartAxisData)
        {
            _context = context;
            _zContainerIndex = zContainerIndex;
            _chartAxisData = chartAxisData;
            _xBoundsLazy = new Lazy<SegmentRange>(CreateValueRange);
        }

        protected ChartContent CreateChartContent(string uiId)
        {
            // AxisValueRange is read twice here, but the lazy range is computed at most once.
            var chart = new ChartContent
            {
                ID = uiId,
                ChartTitle = ChartAxisData.ChartTitle,
                XAxisType = ChartAxisData.XAxisType,
                YAxisType = ChartAxisData.YAxisType,
                XMax = AxisValueRange.Max,
                XMin = AxisValueRange.Min,
                XAxisTitle = ChartAxisData.XAxisTitle,
                YAxisTitle = ChartAxisData.YAxisTitle,
                CalcYMin = true,
                CustomizableChartType = ChartType
            };
            // Log bases are set only for axes whose type is Logarithmic; any other axis keeps the
            // ChartContent default.
            UpdateChartLogArithmicData(chart);
            return chart;
        }

        private void UpdateChartLogArithmicData(ChartContent chart)
        {
            if (ChartAxisData.XAxisType == ChartAxisType.Logarithmic)
            {
                chart.XAxisLogBase = TryParseXLog(Context.ChartSettings.XAxisLogBase, "X Axis Log Base");
            }

            if (ChartAxisData.YAxisType == ChartAxisType.Logarithmic)
            {
                chart.YAxisLogBase = TryParseXLog(Context.ChartSettings.YAxisLogBase, "Y Axis Log Base");
            }
        }

        /// <summary>
        /// Returns 0 for a null or empty setting and does not check it further. Otherwise the text
        /// must parse under the invariant culture and be at least 2: "10" gives 10, "1.5" throws,
        /// and "2,5" throws because NumberStyles.Float allows no thousands separators.
        /// </summary>
        private double TryParseXLog(string axisOriginalValue, string axisTitle)
        {
            double parsedValue = 0;
            if (!string.IsNullOrEmpty(axisOriginalValue))
            {
                if (!double.TryParse(axisOriginalValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
                {
                    throw new InvalidTransformConfigurationException(
                        $"{axisTitle} have incorrect format. Only double or integer values accepted.", Context.TransformDisplayName, Context.ZTransformIndex + 1);
                }
            }
            // This runs only after a successful parse, so it catches well-formed values below 2.
            if (!string.IsNullOrEmpty(axisOriginalValue) && parsedValue < 2)
            {
                throw new InvalidTransformConfigurationException(
                       $"{axisTitle} have incorrect format. Value should be {"equal or greater than 2."}", Context.TransformDisplayName, Context.ZTransformIndex + 1);
            }

            return parsedValue;
        }

        protected ChartCustomization GetChartCustomization()
        {
            // Validation runs before the customization is returned, so callers never receive
            // settings that failed a check.
            ChartCustomization chartCustomization = BuildCustomization();
            CheckCustomizations(chartCustomization);
            return chartCustomization;
        }
        /// <summary>
        /// Virtual, so derived classes can build the customization differently and still pass
        /// through CheckCustomizations.
        /// </summary>
        protected virtual ChartCustomization BuildCustomization()
        {
            return CurveFitHelper.UpdateCustomization(Context.ChartSettings.ChartCustomization, Context.CurrentTransform, Context.ProcessorData);
        }

        private void CheckCustomizations(ChartCustomization chartCustomization)
        {
            int index = Context.ZTransformIndex + 1;
            // With no customization every check is skipped, including the major and minor unit
            // checks.
            if (chartCustomization == null) return;
            // Only a crossing mode of AxisValue uses a typed value, so only then is it parsed, and
            // the parse raises an error if the text is invalid. The parsed result itself is not
            // used.
            if (chartCustomization.VerticalAxisCrosses == CurveFitAxisCrosses.AxisValue)
            {
                double cusCrossValue = CurveFitHelper.TryParseTransformValue(
                    chartCustomization.VerticalAxisCrossesValue, Context.TransformDisplayName, index,
                    "'Y Crosses X at Value'");
            }
            if (chartCustomization.HorizontalAxisCrosses == CurveFitAxisCrosses.AxisValue)
            {
                double cusCrossValue = CurveFitHelper.TryParseTransformValue(
                    chartCustomization.HorizontalAxisCrossesValue, Context.TransformDisplayName, index,
                    "'X Crosses Y at Value'");
            }
            // The X log base is parsed here a second time with the helper, separately from
            // TryParseXLog; when the helper gives NaN, 10 is used as the base for the unit check.
            double axisUnits = CurveFitHelper.TryParseTransformValue(chartCustomization.XAxisMajorUnits, Context.TransformDisplayName, index, "'X Axis Major Units'");
            var logBase = CurveFitHelper.TryParseTransformValue(Context.ChartSettings.XAxisLogBase, Context.TransformDisplayName, index, "'X Axis Log Base'");
            // Example: on a logarithmic X axis with base 10, major units of 5 throw because 5 <
            // 10, and 100 passes; on any other axis type the value is not compared with the base.
            TryValidateChartAxisMajorUnits(axisUnits, double.IsNaN(logBase) ? 10 : logBase, ChartAxisData.XAxisType, Context.TransformDisplayName, index, "'X Axis Major Units'", true);

            double axisMinorUnits = CurveFitHelper.TryParseTransformValue(chartCustomization.XAxisMinorUnits, Context.TransformDisplayName, index, "'X Axis Minor Units'");
            // Minor units go through the same validator and are held to the same lower bound as
            // major units.
            TryValidateChartAxisMajorUnits(axisMinorUnits, double.IsNaN(logBase) ? 10 : logBase, ChartAxisData.XAxisType, Context.TransformDisplayName, index,
                "'X Axis Minor Units'", true);

            double axisMajorUnits = CurveFitHelper.TryParseTransformValue(chartCustomization.YAxisMajorUnits, Context.TransformDisplayName, index, "'Y Axis Major Units'");
            var logBaseY = CurveFitHelper.TryParseTransformValue(Context.ChartSettings.YAxisLogBase, Context.TransformDisplayName, index, "'Y Axis Log Base'");
            // Y values are checked against the Y axis type and Y log base; false selects "Y Axis
            // Log Base" in the error message.
            TryValidateChartAxisMajorUnits(axisMajorUnits, double.IsNaN(logBaseY) ? 10 : logBaseY, ChartAxisData.YAxisType, Context.TransformDisplayName, index, "'Y Axis Major Units'", false);

            double axisMinorUnitsY = CurveFitHelper.TryParseTransformValue(chartCustomization.YAxisMinorUnits, Context.TransformDisplayName, index, "'Y Axis Minor Units'");
            TryValidateChartAxisMajorUnits(axisMinorUnitsY, double.IsNaN(logBaseY) ? 10 : logBaseY, ChartAxisData.YAxisType, Context.TransformDisplayName, index,
                "'Y Axis Minor Units'", false);
        }

        /// <summary>
        /// Does nothing when the value is NaN or the axis is not logarithmic. Callers in this class
        /// never pass a NaN base because they replace it with 10.
        /// </summary>
        private void TryValidateChartAxisMajorUnits(double parsedValue, double parsedLogBase, ChartAxisType xAxisType, string transformHelperInfo, int transformIndex, string axisTitle, bool isHorizontal)
        {
            if (!double.IsNaN(parsedValue))
            {
                if (!double.IsNaN(parsedLogBase) && xAxisType == ChartAxisType.Logarithmic && parsedValue < parsedLogBase)
                {
                    var message = "{0} for logarithmic axis should be greater or equal to {1} value.";
                    // The first placeholder takes the setting's title and the second takes the
                    // name of the log base setting it is compared with.
                    throw new InvalidTransformConfigurationException(string.Format(message, axisTitle, isHorizontal ? "X Axis Log Base" : "Y Axis Log Base"), transformHelperInfo, transformIndex);
                }
            }
        }
    }
}
