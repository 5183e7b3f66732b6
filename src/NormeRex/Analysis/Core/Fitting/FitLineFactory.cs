/*
 * Turns a fitted curve into a chart series. It produces either a hidden report series of rounded
 * sample points or an analysis chart series. On the analysis chart, 4PL, 5PL and linear regression
 * fits without an axis log transform become a calculated series that carries the equation type and
 * the fit parameters; other fits are sampled like the report series. Sample points come from
 * FitLinePointsFactory over the x bounds when these are specified, and over the fit's transformed
 * x range otherwise. Both forms share one name built from the fit method or custom name, an
 * optional suffix and the weighting method.
 */
using System;
using System.Linq;
using System.Text;
using NormeRex.Analysis.Core.Generators.CurveOverlayGenerators;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.Analysis.Core.Fitting
{
	internal class FitLineFactory
	{
		private IFitProperties FitProperties { get; }
		private FitMethod? Method => FitProperties.FitMethod;
		private Bounds XAxisBounds { get; }
		private IChartAxisTypeSettings AxisTypeSettings { get; }
		private ChartAxisType XAxisType => AxisTypeSettings.XAxisType;
		private ChartAxisType YAxisType => AxisTypeSettings.YAxisType;
		private string FitMethodCustomName { get; }
		
		public FitLineFactory(IFitProperties fitProperties, Bounds xAxisBounds, IChartAxisTypeSettings axisTypeSettings, string fitMethodCustomName = null)
		{
			FitProperties = fitProperties ?? throw new ArgumentNullException(nameof(fitProperties));
			XAxisBounds = xAxisBounds;
			AxisTypeSettings = axisTypeSettings ?? throw new ArgumentNullException(nameof(axisTypeSettings));
			FitMethodCustomName = fitMethodCustomName;
		}

		public ReportChartSeries CreateReportSeries(ITransformCurveFit transformCurveFit,
			string nameSuffix = null,
			string color = null)
		{
			string seriesName = BuildSeriesName(nameSuffix);
			ReportChartSeries series = GetReportTypeDataSeries(transformCurveFit, seriesName);
			if (!string.IsNullOrEmpty(color))
			{
				series.Appearance = GetReportSeriesAppearance(color);
			}
			return series;
		}

		public ChartTypeDataSeries CreateAnalysisChartSeries(ITransformCurveFit transformCurveFit,
			string nameSuffix = null,
			string color = null)
		{
			string seriesName = BuildSeriesName(nameSuffix);
			ChartTypeDataSeries series;
			// The equation branch can return null when the fit result has no parameters, so this
			// method can return null to its caller.
			if (IsEquationFitLineAvailable())
			{
				series = CreateEquationSeries(transformCurveFit.FittedResult, seriesName);
			}
			else
			{
				series = GetChartTypeDataSeries(transformCurveFit, seriesName);
			}

			// The null check covers that equation case. A colour then sets both the line colour
			// and the marker colour.
			if (series != null && !string.IsNullOrEmpty(color))
			{
				series.Appearance = GetChartSeriesAppearance(color);
			}
			return series;
		}

		private string GetEquationName()
		{
			// On the path from CreateEquationSeries, Method is not null, because
			// IsEquationFitLineAvailable requires a fit method. Linear regression gets its display
			// name, and other methods get the qualified name from FitHelper.
			return Method == null 
				? string.Empty 
				: Method == FitMethod.LinearRegression 
					? LinearRegressionDisplayName 
					: FitHelper.GetFitBaseQualifiedName(Method.Value);
		}

		/// <summary>
		/// Pieces are appended in order: the base name, then the suffix in parentheses with no
		/// space, then the weighting name in parentheses after a space. For example, base "Custom",
		/// suffix "A" and weights "W" give "Custom(A) (W)", and UnescapeDataString is then applied
		/// to that whole string.
		/// </summary>
		private string BuildSeriesName(string suffix)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(GetSeriesNameBase());
			if (!string.IsNullOrEmpty(suffix))
			{
				sb.Append($"({suffix})");
			}

			string weightsMethod = WeightsParser.GetWeightsMethodFriendlyName(FitProperties.WeightMethod);
			if (!string.IsNullOrEmpty(weightsMethod))
			{
				sb.Append($" ({weightsMethod})");
			}

			return StringHelpers.UnescapeDataString(sb.ToString());
		}

		private string GetSeriesNameBase()
		{
			// A non-empty custom name replaces the method string entirely, so no capital-letter
			// spacing is applied to it.
			if (!string.IsNullOrEmpty(FitMethodCustomName))
			{
				return FitMethodCustomName;
			}
			return StringHelpers.AddSpacingBeforeCapitalLetters(FitProperties.FitMethodStr);
		}

		/// <summary>
		/// All three conditions must hold. Any axis log transform, a missing fit method, or a
		/// method outside SupportedEquationFitLineSeries falls back to sampled points.
		/// </summary>
		private bool IsEquationFitLineAvailable()
			=> !FitProperties.HasAxisLogTransform 
			&& FitProperties.FitMethod != null
			&& SupportedEquationFitLineSeries.Contains(FitProperties.FitMethod.Value);

		/// <summary>
		/// Report points are reduced in precision. X goes through SignificantFigures with Decimals,
		/// while Y is rounded to Decimals decimal places, for example 0.123456789 becomes
		/// 0.1234568.
		/// </summary>
		private ReportChartSeries GetReportTypeDataSeries(ITransformCurveFit transformCurveFit, string seriesName)
			=> new ReportChartSeries
			{
				Name = seriesName,
				Type = GetReportChartSeriesType(),
				Hidden = true,
				HiddenSpecified = true,
				Point = GeneratePoints(transformCurveFit)
					.Select(fitPoint =>
						new ReportChartSeriesPoint
						{
							X = DoubleFormattingTypes.SignificantFigures(fitPoint.X, Decimals),
							Y = Math.Round(fitPoint.Y, Decimals)
						})
					.ToArray()
			};

		/// <summary>
		/// Unlike report points, analysis points keep their full double precision.
		/// </summary>
		private ChartTypeDataSeries GetChartTypeDataSeries(ITransformCurveFit transformCurveFit, string seriesName, string color = null)
		{
			ChartTypeDataSeries series = new ChartTypeDataSeries
			{
				Name = seriesName,
				Type = GetChartSeriesLineType(),
				Point = GeneratePoints(transformCurveFit)
					.Select(p => new ChartTypeDataSeriesPoint { X = p.X, Y = p.Y })
					.ToArray()
			};
				
			if (!string.IsNullOrEmpty(color))
			{
				series.Appearance = new ChartTypeDataSeriesAppearance
				{
					LineColour = color
				};
			}

			return series;
		}

		private NormeRex.CurveFits.Point[] GeneratePoints(ITransformCurveFit tcf)
		{
			FitLinePointsFactory fitLineInfo = new FitLinePointsFactory(XAxisType, YAxisType);
				
				// Specified bounds override the fit's own data range. Without them,
				// FitLinePointsFactory derives the range from the transformed data.
				return XAxisBounds.IsSpecified 
					? fitLineInfo.Create(tcf.CurveFit, XAxisBounds.Min, XAxisBounds.Max) 
					: fitLineInfo.Create(tcf.CurveFit);
		}

		/// <summary>
		/// Only point-to-point fits are drawn as a plain line. Every other method, including a null
		/// method, is marked as a fit line.
		/// </summary>
		private ReportChartSeriesType GetReportChartSeriesType()
			=> FitProperties.FitMethod == FitMethod.PointToPoint ? ReportChartSeriesType.Line : ReportChartSeriesType.FitLine;

		private ChartTypeDataSeriesType GetChartSeriesLineType()
			=> FitProperties.FitMethod == FitMethod.PointToPoint ? ChartTypeDataSeriesType.Line : ChartTypeDataSeriesType.FitLine;

		private ChartTypeDataSeries CreateEquationSeries(TransformCurveFitResult fitResult, string seriesName)
		{
			// Without fit parameters there is no equation to draw, so no series is produced.
			if (fitResult.FitParameters == null)
			{
				return null;
			}
			ChartTypeDataSeries equationSeries = new ChartTypeDataSeries
			{
				Name = seriesName,
				Type = ChartTypeDataSeriesType.Calculated,
				Equation = new ChartTypeDataSeriesEquation
				{
					Type = GetEquationName()
				}
			};
			// Parameters are applied in the order the fit result lists them.
			foreach (FitParameter v in fitResult.FitParameters)
			{
				equationSeries.ApplySeriesEquationParameters(v);
			}
			return equationSeries;
		}

		private ReportChartSeriesAppearance GetReportSeriesAppearance(string color)
			=> new ReportChartSeriesAppearance
			{
				LineColour = color,
				MarkerColour = color
			};

		private ChartTypeDataSeriesAppearance GetChartSeriesAppearance(string color)
			=> new ChartTypeDataSeriesAppearance
			{
				LineColour = color,
				MarkerColour = color
			};

		/// <summary>
		/// Used as the significant-figures argument for report X values and as the decimal places
		/// for report Y values.
		/// </summary>
		private const int Decimals = 7;
		private const string LinearRegressionMethodName = "LinearRegression";
		private const string LinearRegressionDisplayName = "Linear Regression";
		/// <summary>
		/// Only these methods qualify for a calculated equation series in
		/// IsEquationFitLineAvailable.
		/// </summary>
		private static readonly FitMethod[] SupportedEquationFitLineSeries = {FitMethod.Item4PL, FitMethod.Item5PL, FitMethod.LinearRegression};
	}
}
