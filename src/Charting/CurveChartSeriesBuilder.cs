/*
 * Builds chart series for a fitted curve in two shapes: a report series of sampled points, and a
 * typed chart series that holds either sampled points or, for some linear fit methods on axes
 * without a log transform, an equation type with its fitted parameters. Both shapes are named from
 * the fit method (or a custom name), an optional equation string and the weighting method's
 * friendly name. Points come from a CurveSampler built from the axis types, limited to the x-axis
 * bounds when those are specified. An appearance string, when given, sets both line and marker
 * colour.
 */
using System;
using System.Linq;
using System.Text;

using NormeRex.CurveFits;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;

namespace Charting
{
  internal class CurveChartSeriesBuilder
  {
    /// <summary>
    /// Used as significant figures for X but as decimal places for Y in report points, so a Y of
    /// 0.123456789 becomes 0.1234568.
    /// </summary>
    private const int DecSigFigResults = 7;
    private const string LinearRegressionToBeSkipped0 = "LinearRegression";
    private const string LinearRegression = "Linear Regression";

    /// <summary>
    /// Fit methods whose typed series is written as an equation with parameters instead of sampled
    /// points, provided no axis log transform is in effect.
    /// </summary>
    private static readonly FitMethod[ ] GenericChartTypeMethods = { FitMethod.DoubleLinear, FitMethod.MultiLinear, FitMethod.LinearRegression };

    private readonly IFitProperties _fitProperties;
    private readonly IChartAxisTypeSettings _axisTypeSettings;
    private readonly SegmentRange _xAxisBounds;
    private readonly string _fitMethodCustomName;
    
    /// <summary>
    /// fitProperties and axisTypeSettings are required; a non-empty fitMethodCustomName replaces
    /// the fit method string at the start of every series name.
    /// </summary>
    public CurveChartSeriesBuilder( IFitProperties fitProperties, SegmentRange xAxisBounds, IChartAxisTypeSettings axisTypeSettings, string fitMethodCustomName = null )
    {
      _fitProperties = fitProperties ?? throw new ArgumentNullException( nameof( fitProperties ) );
      _xAxisBounds = xAxisBounds;
      _axisTypeSettings = axisTypeSettings ?? throw new ArgumentNullException( nameof( axisTypeSettings ) );
      _fitMethodCustomName = fitMethodCustomName;
    }

    private IFitProperties FitProperties => _fitProperties;
    private FitMethod? SelectedFitMethod => FitProperties.FitMethod;
    private SegmentRange XAxisBounds => _xAxisBounds;
    private IChartAxisTypeSettings AxisTypeSettings => _axisTypeSettings;
    private ChartAxisType XAxisType => AxisTypeSettings.XAxisType;
    private ChartAxisType YAxisType => AxisTypeSettings.YAxisType;

    private string FitMethodCustomName => _fitMethodCustomName;

    /// <summary>
    /// Always samples points, whatever the fit method, and the resulting report series starts
    /// hidden.
    /// </summary>
    public ReportChartSeries BuildSeries( ITransformCurveFit transformCurveFit, string equationString = null, string appearanceString = null )
    {
      var name = getSmoothCurveDataSeriesName( equationString );
      var dataSeries = createSeriesCurveLine( transformCurveFit, name );
      
      if( !string.IsNullOrEmpty( appearanceString ) )
        dataSeries.Appearance = createDataSeriesAppearanceLine( appearanceString );
      return dataSeries;
    }

    public ChartTypeDataSeries BuildTypedSeries( ITransformCurveFit transformCurveFit, string equationString = null, string appearanceString = null )
    {
      var name = getSmoothCurveDataSeriesName( equationString );
      // Parameter series are used only when showParameters holds; otherwise the curve is sampled.
      // createDataSeriesEquation returns null when the fit has no parameters, and no appearance
      // is then set.
      var dataSeries = showParameters() ? createDataSeriesEquation( transformCurveFit.FittedResult, name ) :
        createSingleCurveChartTypeLine( transformCurveFit, name, TextValueHolder.TextValue );
      // A given appearanceString replaces any line colour set from TextValueHolder.TextValue
      // during sampling, and also sets the marker colour.
      if( dataSeries != null && !string.IsNullOrEmpty( appearanceString ) )
        dataSeries.Appearance = createChartTypeDataSeriesAppearanceLine( appearanceString );
      return dataSeries;
    }

    /// <summary>
    /// Gives the equation type for parameter series: empty when no fit method is selected, the
    /// spaced "Linear Regression" constant for that method, and the FitHelper qualified name
    /// otherwise.
    /// </summary>
    private string getFitMethodName()
    {
      return SelectedFitMethod == null ? string.Empty
        : SelectedFitMethod == FitMethod.LinearRegression ? LinearRegression
        : NormeRex.PlugIns.Fitting.FitHelper.GetFitBaseQualifiedName( SelectedFitMethod.Value );
    }

    /// <summary>
    /// With descriptor "D", equation "a+b*x" and weights name "W", the result is "D(a+b*x) (W)": no
    /// space before the equation's parenthesis, one before the weights. The whole string then
    /// passes through UnescapeDataString.
    /// </summary>
    private string getSmoothCurveDataSeriesName( string equationString )
    {
      var name = new StringBuilder();
      name.Append( getFitMethodNameDescriptor() );
      if( !string.IsNullOrEmpty( equationString ) )
        name.Append( "(" + equationString + ")" );

      string weightsFriendlyName = WeightsParser.GetWeightsMethodFriendlyName( FitProperties.WeightMethod );

      if( !string.IsNullOrEmpty( weightsFriendlyName ) )
        name.Append( " (" + weightsFriendlyName + ")" );

      return name.ToString().UnescapeDataString();
    }

    private string getFitMethodNameDescriptor()
    {
      if( !string.IsNullOrEmpty( FitMethodCustomName ) )
        return FitMethodCustomName;

      return StringHelpers.AddSpacingBeforeCapitalLetters(FitProperties.FitMethodStr);
    }

    /// <summary>
    /// True only when no axis has a log transform and the selected method is one of
    /// GenericChartTypeMethods; a null fit method gives false.
    /// </summary>
    private bool showParameters()
    {
      return !FitProperties.HasAxisLogTransform
        && FitProperties.FitMethod != null && GenericChartTypeMethods.Contains( FitProperties.FitMethod.Value );
    }

    /// <summary>
    /// HiddenSpecified is set together with Hidden.
    /// </summary>
    private ReportChartSeries createSeriesCurveLine( ITransformCurveFit transformCurveFit, string name )
    {
      var reportChartSeries = new ReportChartSeries()
      {
        Name = name, Type = getReportChartSeriesType(), Hidden = true, HiddenSpecified = true
      };

      // X is formatted to significant figures with the shared culture, while Y is only rounded.
      reportChartSeries.Point = calculatePoints( transformCurveFit )
        .Select( p => new ReportChartSeriesPoint() {
          X = DoubleFormattingTypes.SignificantFigures( p.X, DecSigFigResults, CultureHolder.Culture ), Y = Math.Round( p.Y, DecSigFigResults )
        } ).ToArray();

      return reportChartSeries;
    }

    private ChartTypeDataSeries createSingleCurveChartTypeLine( ITransformCurveFit transformCurveFit, string name, string appearanceString = null )
    {
      var chartTypeDataSeries = new ChartTypeDataSeries()
        {
          Name = name, Type = getChartTypeDataSeriesType() 
        };

      chartTypeDataSeries.Point = calculatePoints( transformCurveFit )
        .Select( p => new ChartTypeDataSeriesPoint() {
          X = p.X, Y = p.Y
        } ).ToArray();

      if( !string.IsNullOrEmpty( appearanceString ) )
        chartTypeDataSeries.Appearance = new ChartTypeDataSeriesAppearance() { LineColour = appearanceString };

      return chartTypeDataSeries;
    }

    /// <summary>
    /// Without specified bounds the sampler chooses the x range itself; otherwise sampling runs
    /// from XAxisBounds.Min to XAxisBounds.Max.
    /// </summary>
    private Point[ ] calculatePoints( ITransformCurveFit transformCurveFit )
    {
      var curveSampler = new CurveSampler( XAxisType, YAxisType );

      if( !XAxisBounds.IsSpecified )
        return curveSampler.SamplePoints( transformCurveFit.CurveFit );
      else 
        return curveSampler.SamplePoints( transformCurveFit.CurveFit, XAxisBounds.Min, XAxisBounds.Max );

    }

    /// <summary>
    /// Only Polynomial fits are marked FitLine; every other method, including none, is a plain
    /// Line.
    /// </summary>
    private ReportChartSeriesType getReportChartSeriesType()
    {
      return FitProperties.FitMethod != null && FitProperties.FitMethod == FitMethod.Polynomial 
          ? ReportChartSeriesType.FitLine 
          : ReportChartSeriesType.Line;
    }

    /// <summary>
    /// Same rule as the report series type, but the fallback is Curve.
    /// </summary>
    private ChartTypeDataSeriesType getChartTypeDataSeriesType()
    {
      return FitProperties.FitMethod != null && FitProperties.FitMethod == FitMethod.Polynomial 
          ? ChartTypeDataSeriesType.FitLine 
          : ChartTypeDataSeriesType.Curve;
    }

    private ChartTypeDataSeries createDataSeriesEquation( TransformCurveFitResult fittedResult, string name )
    {
      // No parameters means no series, which BuildTypedSeries passes on as null.
      if( fittedResult.FitParameters == null ) return null;

      var chartTypeDataSeries = new ChartTypeDataSeries()
      {
        Name = name, Type = ChartTypeDataSeriesType.Calculated, Equation = new ChartTypeDataSeriesEquation() { Type = getFitMethodName() }
      };
      // Each fitted parameter is added to the series equation in the order the result lists them.
      foreach( var param in fittedResult.FitParameters)
      {
        chartTypeDataSeries.ApplySeriesEquationParameters( param );
      }

      return chartTypeDataSeries;
    }
    /// <summary>
    /// One colour string serves both line and markers.
    /// </summary>
    private ReportChartSeriesAppearance createDataSeriesAppearanceLine( string appearanceString )
    {
      return new ReportChartSeriesAppearance() {
        LineColour = appearanceString, MarkerColour = appearanceString
      };   
    }

    private ChartTypeDataSeriesAppearance createChartTypeDataSeriesAppearanceLine( string appearanceString )
    {
      return new ChartTypeDataSeriesAppearance() {
        LineColour = appearanceString, MarkerColour = appearanceString
      };
    }
  }
}
