/*
 * Serves as the shared base for chart generators over a transform context, each producing an
 * analysis control and report content through the two abstract Generate methods.
 * GenerateReportChart builds a ChartContent from the axis data and the lazily computed X-axis
 * bounds. It then sets log bases on logarithmic axes, after checking that each one parses and is
 * at least 2. ResolveChartCustomization fetches the customization through the overridable
 * GetCustomizationData and then validates crossing values and axis unit steps against the log
 * bases. Configuration problems are raised as InvalidTransformConfigurationException, carrying the
 * transform name and a 1-based transform number.
 */
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
  internal abstract class ChartContentGenerator<T> : IReportContentGenerator, IAnalysisChartGenerator
  {
    protected const int Decimals = 7;
    protected const string DefaultChartAppearanceColor = "Blue";
    /// <summary>
    /// Filled on first use of XAxisBounds, so GetXAxisBounds runs at most once per generator.
    /// </summary>
    private readonly Lazy<Bounds> _xAxisBounds;

    protected abstract CustomizableChartType ChartType { get; }

    protected TransformReportGeneratorContext<T> Context { get; }

    /// <summary>
    /// True when either the X or the Y fit transform is anything other than none.
    /// </summary>
    protected bool XyAxisTransformIsLog
    {
      get
      {
        return this.Context.FitSettings.XTransform != CurveFitLogType.none || this.Context.FitSettings.YTransform != CurveFitLogType.none;
      }
    }

    protected int ZContainerIndex { get; }

    protected ChartAxisData ChartAxisData { get; }

    protected bool IsXAxisLog => this.ChartAxisData.XAxisType == ChartAxisType.log;

    protected Bounds XAxisBounds => this._xAxisBounds.Value;

    protected ChartContentGenerator(
      TransformReportGeneratorContext<T> context,
      int zContainerIndex,
      ChartAxisData chartAxisData)
    {
      this.Context = context;
      this.ZContainerIndex = zContainerIndex;
      this.ChartAxisData = chartAxisData;
      // The abstract GetXAxisBounds is not called here. It runs only on first access, after the
      // derived constructor body has completed.
      this._xAxisBounds = new Lazy<Bounds>(new Func<Bounds>(this.GetXAxisBounds));
    }

    protected abstract Bounds GetXAxisBounds();

    protected ChartContent GenerateReportChart(string id)
    {
      ChartContent reportChart = new ChartContent()
      {
        ID = id,
        ChartTitle = this.ChartAxisData.ChartTitle,
        XAxisType = this.ChartAxisData.XAxisType,
        YAxisType = this.ChartAxisData.YAxisType,
        XMax = this.XAxisBounds.Max,
        XMin = this.XAxisBounds.Min,
        XAxisTitle = this.ChartAxisData.XAxisTitle,
        YAxisTitle = this.ChartAxisData.YAxisTitle,
        CalcYMin = true,
        CustomizableChartType = this.ChartType
      };
      // Sets log bases only for axes whose type is log, so linear axes keep the ChartContent
      // default.
      this.SetTransformChartAxisLogValues(reportChart);
      return reportChart;
    }

    private void SetTransformChartAxisLogValues(ChartContent chart)
    {
      if (this.ChartAxisData.XAxisType == ChartAxisType.log)
        chart.XAxisLogBase = this.ParseAsRestrictedNumericValue(this.Context.ChartSettings.XAxisLogBase, "X Axis Log Base");
      if (this.ChartAxisData.YAxisType != ChartAxisType.log)
        return;
      chart.YAxisLogBase = this.ParseAsRestrictedNumericValue(this.Context.ChartSettings.YAxisLogBase, "Y Axis Log Base");
    }

    /// <summary>
    /// Null or empty text returns 0.0 without error. Otherwise the text must parse as a double of
    /// at least 2: "10" returns 10.0, while "1.5" and "abc" throw.
    /// </summary>
    private double ParseAsRestrictedNumericValue(string value, string valueName)
    {
      double result = 0.0;
      // Parsing uses InvariantCulture, so "2.5" is read with a dot decimal separator whatever the
      // current culture.
      if (!string.IsNullOrEmpty(value) && !double.TryParse(value, NumberStyles.Float, (IFormatProvider) CultureInfo.InvariantCulture, out result))
        throw new InvalidTransformConfigurationException(string.Format("{0} have incorrect format. Only double or integer values accepted.", (object) valueName), this.Context.TransformName, this.Context.ZTransformIndex + 1);
      if (!string.IsNullOrEmpty(value) && result < 2.0)
        throw new InvalidTransformConfigurationException(string.Format("{0} have incorrect format. Value should be {1}", (object) valueName, (object) "equal or greater than 2."), this.Context.TransformName, this.Context.ZTransformIndex + 1);
      return result;
    }

    protected ChartCustomization ResolveChartCustomization()
    {
      ChartCustomization chartCustomization = this.GetCustomizationData();
      this.ValidateAsTransformCustomization(chartCustomization);
      return chartCustomization;
    }

    protected virtual ChartCustomization GetCustomizationData()
    {
      return CurveFitHelper.UpdateCustomization(this.Context.ChartSettings.ChartCustomization, this.Context.Transform, this.Context.ProcessorData);
    }

    /// <summary>
    /// Does nothing when the customization is null. Otherwise each unit step is checked against its
    /// axis log base.
    /// </summary>
    private void ValidateAsTransformCustomization(ChartCustomization chartCustomization)
    {
      int transformNumber = this.Context.ZTransformIndex + 1;
      if (chartCustomization == null)
        return;
      // Crossing values are checked only when crossing is set to a value, and the returned number
      // is discarded.
      if (chartCustomization.VerticalAxisCrosses == CurveFitAxisCrosses.value)
        CurveFitHelper.TryParseTransformValue(chartCustomization.VerticalAxisCrossesValue, this.Context.TransformName, transformNumber, "'Y Crosses X at Value'");
      if (chartCustomization.HorizontalAxisCrosses == CurveFitAxisCrosses.value)
        CurveFitHelper.TryParseTransformValue(chartCustomization.HorizontalAxisCrossesValue, this.Context.TransformName, transformNumber, "'X Crosses Y at Value'");
      double xAxisMajorUnits = CurveFitHelper.TryParseTransformValue(chartCustomization.XAxisMajorUnits, this.Context.TransformName, transformNumber, "'X Axis Major Units'");
      double xAxisLogBase = CurveFitHelper.TryParseTransformValue(this.Context.ChartSettings.XAxisLogBase, this.Context.TransformName, transformNumber, "'X Axis Log Base'");
      // A NaN log base falls back to 10.0. The axis type comes from ChartAxisData, while the base
      // comes from ChartSettings.
      this.ValidateAxisUnits(xAxisMajorUnits, double.IsNaN(xAxisLogBase) ? 10.0 : xAxisLogBase, this.ChartAxisData.XAxisType, this.Context.TransformName, transformNumber, "'X Axis Major Units'", true);
      double xAxisMinorUnits = CurveFitHelper.TryParseTransformValue(chartCustomization.XAxisMinorUnits, this.Context.TransformName, transformNumber, "'X Axis Minor Units'");
      this.ValidateAxisUnits(xAxisMinorUnits, double.IsNaN(xAxisLogBase) ? 10.0 : xAxisLogBase, this.ChartAxisData.XAxisType, this.Context.TransformName, transformNumber, "'X Axis Minor Units'", true);
      double yAxisMajorUnits = CurveFitHelper.TryParseTransformValue(chartCustomization.YAxisMajorUnits, this.Context.TransformName, transformNumber, "'Y Axis Major Units'");
      double yAxisLogBase = CurveFitHelper.TryParseTransformValue(this.Context.ChartSettings.YAxisLogBase, this.Context.TransformName, transformNumber, "'Y Axis Log Base'");
      this.ValidateAxisUnits(yAxisMajorUnits, double.IsNaN(yAxisLogBase) ? 10.0 : yAxisLogBase, this.ChartAxisData.YAxisType, this.Context.TransformName, transformNumber, "'Y Axis Major Units'", false);
      double yAxisMinorUnits = CurveFitHelper.TryParseTransformValue(chartCustomization.YAxisMinorUnits, this.Context.TransformName, transformNumber, "'Y Axis Minor Units'");
      this.ValidateAxisUnits(yAxisMinorUnits, double.IsNaN(yAxisLogBase) ? 10.0 : yAxisLogBase, this.ChartAxisData.YAxisType, this.Context.TransformName, transformNumber, "'Y Axis Minor Units'", false);
    }

    /// <summary>
    /// Throws only when the axis is logarithmic, both numbers are non-NaN, and the step is below
    /// the base. With base 10, a step of 5 throws while 10 or 100 passes, and a linear axis never
    /// throws. isX only selects the base name shown in the message.
    /// </summary>
    private void ValidateAxisUnits(
      double axisStepDistance,
      double axisLogBaseValue,
      ChartAxisType axisType,
      string transformName,
      int transformNumber,
      string valueName,
      bool isX)
    {
      if (double.IsNaN(axisStepDistance) || double.IsNaN(axisLogBaseValue) || (axisType != ChartAxisType.log || axisStepDistance >= axisLogBaseValue))
        return;
      throw new InvalidTransformConfigurationException(string.Format("{0} for logarithmic axis should be greater or equal to {1} value.", (object) valueName, (object) (isX ? "X Axis Log Base" : "Y Axis Log Base")), transformName, transformNumber);
    }

    public abstract AnalysisControl Generate(
      ICalculationLoggerBase logger,
      string id);

    public abstract IEnumerable<IReportContent> Generate(
      ICalculationLoggerBase logger,
      TransformContentItem contentItem);
  }
}
