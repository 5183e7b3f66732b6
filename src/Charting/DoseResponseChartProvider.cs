/*
 * Builds dose-response charts in two forms: an analysis-control chart made of ChartTypeDataSeries,
 * and report ChartContent made of ReportChartSeries. Both take per-sample DrcTransformData from
 * TransformData, skip samples whose X values have no spread, and can add one horizontal titer line
 * per container when ShowTiterLine holds. When PlotSingleChart is set, every container's data is
 * loaded and providers for which IsFirstContainer() is false produce nothing; otherwise each
 * provider keeps only its own container's data. Report output is either one combined series list
 * sharing a single X range, or one model per sample when PlotSeparateCharts is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NormeRex;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.TransformDataCaching;
using CurveFitDataPoint = NormeRex.CurveFits.Data.CurveFitData.CurveFitDataPoint;

namespace Charting;

internal class DoseResponseChartProvider : CurveFitChartBase<DoseResponseCurvesSettings> {
	/// <summary>
	/// Used as the name of each titer line series, with a plate suffix added when several
	/// containers share one chart.
	/// </summary>
	private const string DoseSeriesName = "Dose";
	public DoseResponseChartProvider(TransformReportGenerator<DoseResponseCurvesSettings> generator, int zContainerIndex, ChartAxisTypeSettings chartAxisSettings)
		: base(generator, zContainerIndex, chartAxisSettings) {
	}

	protected override string FitTableId => null;

	protected override CustomizableChartType ChartType => CustomizableChartType.DoseResponseCurves;

	/// <summary>
	/// True only when the flag was specified, the matrix output is Doses, and
	/// PlotResponseForDoseCalculation is true; an unspecified flag counts as false whatever its
	/// value.
	/// </summary>
	private bool ShowTiterLine {
		get {
			if (Context.TransformSettings.PlotResponseForDoseCalculationSpecified) {
				if (Context.TransformSettings.MatrixOutput == DoseResponseCurvesMatrixOutput.Doses) {
					return Context.TransformSettings.PlotResponseForDoseCalculation;
				}
			}
			return false;
		}
	}

	protected override SegmentRange CreateValueRange() {
		return new SegmentRange();
	}

	protected override IReadOnlyList<ITransformData> LoadTransformData() {
		// With PlotSingleChart off, each provider instance sees only the data whose
		// ZContainerIndex matches its own container.
		if (!Context.TransformSettings.PlotSingleChart) {
			return Context.TransformSessionData.Where(IsInCurrentContainer).ToArray();
		}
		return Context.TransformSessionData.ToArray();
	}

	/// <summary>
	/// Returns null for non-first containers in single-chart mode, or when no series were built
	/// (every sample flat and no titer line).
	/// </summary>
	public override AnalysisControl CreateAnalysisControl(ICalculationLoggerBase logger, string title) {
		if (Context.TransformSettings.PlotSingleChart && !IsFirstContainer()) {
			return null;
		}
		title = GetControlTitle(title);
		ICalculationLoggerBase controlLogger = logger.Write($"Analysis control {title} generation", CalculationLogLevel.Summary);
		CloneableList<ChartTypeDataSeries> series = new CloneableList<ChartTypeDataSeries>();
		NormeRex.Data.Xml.ChartType chartType;
		// Grouping by container lets each container's titer series be added once, taken from its
		// first item, ahead of that container's sample series.
		foreach (IGrouping<int, DrcTransformData> item in from c in TransformData.OfType<DrcTransformData>()
			group c by c.ZContainerIndex) {
			series.AddRange(CreateTiterSeries(item.First(), item.Key));
			foreach (DrcTransformData item2 in item) {
				// Unlike the report path, this check runs on all input points, without the
				// log-axis filter.
				if (HasVariation(item2.TransformCurveFit.InputData)) {
					// The first SampleData entry supplies both the name and the colour, so
					// SampleData must not be empty.
					string sampleName = GetSampleName(item2.SampleData[0].Sample, item2.ZContainerIndex);
					string text = Context.SampleColors.GetChartColor(item2.SampleData[0].Sample);
					series.AddRange(CreateFitSeries(item2.TransformCurveFit, sampleName, text));
					series.AddRange(CreateDataPointSeries(item2, sampleName, text));
				}
			}
		}
		if (!series.Any()) {
			return null;
		}
		chartType = CreateChartType(title, Position.None, series);
		controlLogger.Write($"Analysis control {title} generated", CalculationLogLevel.Summary);
		return new AnalysisControl {
			Chart = chartType
		};
	}

	private string GetControlTitle(string title) {
		if (Context.TransformSettings.PlotSingleChart) {
			return title;
		}
		// With three containers and ZContainerIndex 1, the title becomes "Plate 2: <title>"; no
		// prefix is added for one container or for plex containers.
		if (Context.Containers.Count > 1 && !Context.Measurements.UsePlexContainers) {
			title = $"Plate {base.ZContainerIndex + 1}: {title}";
		}
		return title;
	}

	private IEnumerable<ChartTypeDataSeries> CreateTiterSeries(DrcTransformData transformData, int zContainerIndex) {
		if (!ShowTiterLine)
			yield break;
		string text = GetTiterSeriesName(zContainerIndex);
		yield return CreateTiterChartSeries(transformData.Titer, text);
	}

	private string GetTiterSeriesName(int zContainerIndex) {
		// Counts the distinct containers in the loaded data; only single-chart mode with more than
		// one needs per-plate names.
		int[] source = (from t in TransformData
			select t.ZContainerIndex).Distinct().ToArray();
		if (Context.TransformSettings.PlotSingleChart && source.Length > 1) {
			// With containers 0 and 2 on one chart, the names are "Dose (Plate 1)" and "Dose
			// (Plate 3)", so their legend entries differ.
			return $"{DoseSeriesName} (Plate {zContainerIndex + 1})";
		}
		return DoseSeriesName;
	}

	private IEnumerable<ChartTypeDataSeries> CreateFitSeries(ITransformCurveFit curveFit, string sampleName, string colour) {
		yield return CreateSeriesBuilder(curveFit).BuildTypedSeries(curveFit, sampleName, colour);
	}

	private CurveChartSeriesBuilder CreateSeriesBuilder(ITransformCurveFit curveFit) {
		return new CurveChartSeriesBuilder(new CurveFitProperties(curveFit.FitInfo, IsYTransformApplicable), new SegmentRange(), ChartAxisData, TextValueHolder.TextValue);
	}

	private IEnumerable<ChartTypeDataSeries> CreateDataPointSeries(ITransformData transformData, string sampleName, string colour) {
		// Points are sorted by X so they are emitted in ascending dose order.
		List<ChartTypeDataSeriesPoint> list = transformData.TransformCurveFit.InputData.OrderBy((CurveFitDataPoint point) => point.X).Select((CurveFitDataPoint point) => new ChartTypeDataSeriesPoint {
			X = point.X,
			Y = point.Y
		}).ToList();
		yield return new ChartTypeDataSeries {
			Name = HttpUtility.UrlDecode(sampleName ?? ""),
			Type = ChartTypeDataSeriesType.InputPoints,
			Hidden = true,
			HiddenSpecified = true,
			AllowFlagging = false,
			AllowFlaggingSpecified = true,
			Point = list.ToArray(),
			Appearance = new ChartTypeDataSeriesAppearance {
				LineColour = colour,
				MarkerColour = colour
			}
		};
	}

	public override IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase logger, TransformContentItem contentItem) {
		// In single-chart mode only the first container yields a chart, which already holds every
		// container's data.
		if (Context.TransformSettings.PlotSingleChart && !IsFirstContainer())
			yield break;
		ChartContent chartContent = CreateChartContent(contentItem.Id);
		ConfigureChartContent(chartContent);
		yield return chartContent;
	}

	private void ConfigureChartContent(ChartContent chartContent) {
		chartContent.ChartCustomization = GetChartCustomization();
		chartContent.CalcYMin = false;
		chartContent.PlotSeparateCharts = Context.TransformSettings.PlotSeparateCharts;
		SetChartSeries(chartContent);
	}

	private void SetChartSeries(ChartContent chartContent) {
		// The X range is computed over all samples' plottable X values; in the combined chart the
		// same range bounds every titer line.
		DrcTransformData[] array = TransformData.OfType<DrcTransformData>().ToArray();
		SegmentRange chartAxes = GetXRange(array);
		chartContent.XMin = chartAxes.Min;
		chartContent.XMax = chartAxes.Max;
		if (chartContent.PlotSeparateCharts) {
			chartContent.SeparateChartSeries = CreateSeparateChartSeries(array).ToArray();
		} else {
			chartContent.Series = CreateReportSeries(array, chartAxes).ToList();
		}
	}

	private IEnumerable<ReportChartSeries> CreateReportSeries(IReadOnlyList<DrcTransformData> transformDataList, SegmentRange range) {
		IEnumerable<ReportChartSeries> enumerable = transformDataList.SelectMany(CreateSampleReportSeries);
		if (!ShowTiterLine) {
			return enumerable;
		}
		// One titer line per container, using the titer of the first sample in that container.
		IEnumerable<ReportChartSeries> second = from c in transformDataList
			group c by c.ZContainerIndex into containerGroup
			select CreateTiterReportSeries(containerGroup.First(), range);
		return enumerable.Concat(second);
	}

	private string GetSampleName(DrcTransformData transformData) {
		return GetSampleName(transformData.SampleData[0].Sample, transformData.ZContainerIndex);
	}

	private IEnumerable<ChartContent.SeparateChartSeriesModel> CreateSeparateChartSeries(DrcTransformData[] transformDataList) {
		return from c in transformDataList
			select CreateSeparateChartSeriesModel(c);
	}

	/// <summary>
	/// When there are no plottable X values (no data, or all values at or below zero on a log
	/// axis), the result stays at min +infinity and max -infinity.
	/// </summary>
	private SegmentRange GetXRange(params DrcTransformData[] transformDataList) {
		double min = double.PositiveInfinity;
		double max = double.NegativeInfinity;
		// Example: X values {0, 1, 10} on a log axis skip 0, giving min 1 and max 10.
		foreach (double item in transformDataList.SelectMany((DrcTransformData data) => data.TransformCurveFit.InputData.X).Where(IsPlottableX)) {
			if (min > item) {
				min = item;
			}
			if (max < item) {
				max = item;
			}
		}
		return new SegmentRange(min, max);
	}

	private ChartContent.SeparateChartSeriesModel CreateSeparateChartSeriesModel(DrcTransformData transformData) {
		IEnumerable<ReportChartSeries> first = CreateSampleReportSeries(transformData);
		// In separate charts the titer line spans only this sample's own X range.
		ReportChartSeries[] second = (ShowTiterLine ? CreateTiterReportSeries(transformData, GetXRange(transformData)).AsArray() : Array.Empty<ReportChartSeries>());
		return new ChartContent.SeparateChartSeriesModel(GetSampleName(transformData), first.Concat(second));
	}

	private IEnumerable<ReportChartSeries> CreateSampleReportSeries(DrcTransformData transformData) {
		SampleInfo sample = transformData.SampleData[0].Sample;
		string sampleName = GetSampleName(transformData);
		string colour = Context.SampleColors.GetChartColor(sample);
		// ToArray runs the iterator at this point, so an unknown PlotCalibrators value throws
		// here.
		return CreateCurveReportSeries(transformData.TransformCurveFit, sampleName, colour).ToArray();
	}

	private ReportChartSeries CreateTiterReportSeries(DrcTransformData transformData, SegmentRange range) {
		return CreateTiterLineSeries(transformData.Titer, GetTiterSeriesName(transformData.ZContainerIndex), range);
	}

	/// <summary>
	/// Yields the fit first, then the calibrator series chosen by PlotCalibrators, then an optional
	/// error bar series.
	/// </summary>
	private IEnumerable<ReportChartSeries> CreateCurveReportSeries(ITransformCurveFit curveFit, string sampleName, string colour) {
		CurveFitDataPoint[] points = GetPlottedPoints(curveFit);
		// The length check must come first because HasVariation calls Min on the X values, which
		// throws on an empty sequence.
		if (points.Length == 0 || !HasVariation(points))
			yield break;
		yield return CreateFitReportSeries(curveFit, sampleName, colour);
		switch (Context.TransformSettings.PlotCalibrators) {
		default:
			// Any value outside the four known options throws once the fit series has already been
			// yielded.
			throw new ArgumentOutOfRangeException();
		case PlotCalibrators.None:
			break;
		case PlotCalibrators.Replicates:
			yield return CreateCalibratorSeries(points, colour, sampleName);
			break;
		case PlotCalibrators.Averages:
			yield return CreateAverageCalibratorSeries(points, colour, sampleName);
			break;
		case PlotCalibrators.Both:
			yield return CreateCalibratorSeries(points, colour, sampleName);
			yield return CreateAverageCalibratorSeries(points, colour, sampleName);
			break;
		}
		ReportChartSeries reportChartSeries = CreateErrorBarSeries(points);
		if (reportChartSeries != null)
			yield return reportChartSeries;
	}

	/// <summary>
	/// On a logarithmic X axis, points with X at or below zero are dropped because they cannot be
	/// placed.
	/// </summary>
	private CurveFitDataPoint[] GetPlottedPoints(ITransformCurveFit curveFit) {
		return (from point in curveFit.InputData
			where IsPlottableX(point.X)
			select point).ToArray();
	}

	private ReportChartSeries CreateFitReportSeries(ITransformCurveFit curveFit, string sampleName, string colour) {
		return CreateSeriesBuilder(curveFit).BuildSeries(curveFit, sampleName, colour);
	}

	private ReportChartSeries CreateCalibratorSeries(CurveFitDataPoint[] points, string colour, string sampleName) {
		ReportChartSeries reportChartSeries = new ReportChartSeries {
			Type = ReportChartSeriesType.InputPoints,
			Hidden = true,
			HiddenSpecified = true,
			Name = StringHelpers.UnescapeDataString(sampleName ?? "")
		};
		reportChartSeries.Appearance = new ReportChartSeriesAppearance {
			MarkerColour = colour
		};
		// Replicates are sorted by X; X goes through SignificantFigures with 7 and the shared
		// culture, and Y is rounded to 7 decimal places.
		reportChartSeries.Point = (from point in points
			orderby point.X
			select point into orderedPoint
			select new ReportChartSeriesPoint {
				X = DoubleFormattingTypes.SignificantFigures(orderedPoint.X, 7, CultureHolder.Culture),
				Y = Math.Round(orderedPoint.Y, 7)
			}).ToArray();
		return reportChartSeries;
	}

	private ReportChartSeries CreateAverageCalibratorSeries(CurveFitDataPoint[] points, string colour, string sampleName) {
		// Replicates are averaged per distinct X: Y values 2 and 4 at X=10 give one point (10, 3);
		// groups keep first-appearance order and are not sorted.
		CurveFitDataPoint[] source = (from point in points
			group point by point.X).Select((IGrouping<double, CurveFitDataPoint> pointGroup) => new CurveFitDataPoint(pointGroup.Key, pointGroup.Average((CurveFitDataPoint point) => point.Y))).ToArray();
		return new ReportChartSeries {
			Type = ReportChartSeriesType.InputPoints,
			Hidden = true,
			HiddenSpecified = true,
			Name = $"Average({sampleName})",
			Appearance = new ReportChartSeriesAppearance {
				MarkerColour = colour,
				Marker = ReportChartSeriesAppearanceMarker.Diamond,
				MarkerSpecified = true
			},
			Point = (from averagePoint in source
				select new ReportChartSeriesPoint {
					X = DoubleFormattingTypes.SignificantFigures(averagePoint.X, 7, CultureHolder.Culture),
					Y = Math.Round(averagePoint.Y, 7)
				}).ToArray()
		};
	}

	private ReportChartSeries CreateErrorBarSeries(CurveFitDataPoint[] points) {
		// Error bars are produced only for separate charts with a bar type other than None; the
		// null return makes the caller skip the series.
		if (!Context.TransformSettings.PlotSeparateCharts || Context.TransformSettings.ErrorBars == ErrorBarsType.None) {
			return null;
		}
		IEnumerable<IGrouping<double, CurveFitDataPoint>> groupedPoints = from t in points
			group t by t.X;
		return new ReportChartSeries {
			Name = $"{Context.TransformSettings.ErrorBars}ErrorBar",
			Type = ReportChartSeriesType.InputPoints,
			Hidden = true,
			HiddenSpecified = true,
			ShowLegend = false,
			ShowLegendSpecified = true,
			Appearance = new ReportChartSeriesAppearance {
				Marker = ReportChartSeriesAppearanceMarker.None,
				MarkerSpecified = true
			},
			Point = (from pointGroup in groupedPoints
				select CreateErrorBarPoint(pointGroup)).ToArray()
		};
	}

	/// <summary>
	/// Draws the titer as a linear equation series with C set to the titer and M set to zero, so
	/// the line stays flat at the titer across the chart.
	/// </summary>
	private ChartTypeDataSeries CreateTiterChartSeries(double titer, string name) {
		ChartTypeDataSeries chartTypeDataSeries = new ChartTypeDataSeries {
			Name = name,
			Type = ChartTypeDataSeriesType.InputPoints,
			Hidden = false,
			HiddenSpecified = true
		};
		chartTypeDataSeries.Equation = new ChartTypeDataSeriesEquation {
			Type = "Linear Regression"
		};
		chartTypeDataSeries.Appearance = new ChartTypeDataSeriesAppearance {
			LineColour = "Black"
		};
		EquationParameterExtensions.SetC(chartTypeDataSeries, titer);
		EquationParameterExtensions.SetM(chartTypeDataSeries, 0.0);
		return chartTypeDataSeries;
	}

	/// <summary>
	/// A flat two-point line from range.Min to range.Max at the titer height, formatted the same
	/// way as the other report points.
	/// </summary>
	private ReportChartSeries CreateTiterLineSeries(double titer, string name, SegmentRange range) {
		return new ReportChartSeries {
			Type = ReportChartSeriesType.Line,
			Name = name,
			Hidden = true,
			HiddenSpecified = true,
			Point = new List<Point2D<double>> {
				new Point2D<double>(range.Min, titer, false),
				new Point2D<double>(range.Max, titer, false)
			}.Select((Point2D<double> point) => new ReportChartSeriesPoint {
				X = DoubleFormattingTypes.SignificantFigures(point.X, 7, CultureHolder.Culture),
				Y = Math.Round(point.Y, 7)
			}).ToArray()
		};
	}

	/// <summary>
	/// True when the X spread (max minus min) is not below the tolerance from GetTolerance; if
	/// every X is equal, the spread is zero and the sample is skipped, assuming a positive
	/// tolerance.
	/// </summary>
	private bool HasVariation(IEnumerable<CurveFitDataPoint> points) {
		double[] array = points.Select((CurveFitDataPoint point) => point.X).ToArray();
		double num = array.Min();
		double num2 = array.Max();
		double tolerance = array.GetTolerance();
		return !(Math.Abs(num2 - num) < tolerance);
	}

	private bool IsInCurrentContainer(ITransformData transformData) {
		return transformData.ZContainerIndex == base.ZContainerIndex;
	}

	private bool IsPlottableX(double x) {
		if (IsXAxisLogarithmic) {
			return x > 0.0;
		}
		return true;
	}

	/// <summary>
	/// The point sits at the mean Y of all replicates sharing one X, and AddPointErrorBars receives
	/// every replicate Y of that group to size the bars.
	/// </summary>
	private ReportChartSeriesPoint CreateErrorBarPoint(IGrouping<double, CurveFitDataPoint> pointGroup) {
		ReportChartSeriesPoint reportChartSeriesPoint = new ReportChartSeriesPoint {
			X = DoubleFormattingTypes.SignificantFigures(pointGroup.Key, 7, CultureHolder.Culture),
			Y = Math.Round(pointGroup.Average((CurveFitDataPoint point) => point.Y), 7)
		};
		CurveFitHelper.AddPointErrorBars(Context.TransformSettings.ErrorBars, reportChartSeriesPoint, pointGroup.Select((CurveFitDataPoint point) => point.Y).ToList());
		return reportChartSeriesPoint;
	}
}
