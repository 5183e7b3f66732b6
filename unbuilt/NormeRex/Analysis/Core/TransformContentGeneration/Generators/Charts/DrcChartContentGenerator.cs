/*
 * Builds dose-response charts from the session's DrcTransformData, in two forms: an
 * AnalysisControl chart, and report ChartContent that is either one combined chart or one chart
 * per sample. Both paths group or walk the samples and emit the same kinds of series. Each sample
 * gets a fitted curve line and its input points. When PlotResponseForDose holds, each plate also
 * gets a horizontal line at its titer. Which data is used depends on PlotSingleChart: in that mode
 * only the first active container generates anything, and it plots the data of every container at
 * once. On a log X axis, points with X at or below zero are dropped before bounds and report
 * series are computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NormeRex.Analysis.Core.Fitting;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.TransformDataCaching;
using TransformSettings = NormeRex.Data.Xml.DoseResponseCurvesSettings;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
	internal class DrcChartContentGenerator : CurveChartContentGenerator<TransformSettings>
	{
		#region Properties and fields

		/// <summary>
		/// Base label for the response line; GetTiterName adds a plate suffix to it when one chart
		/// mixes several plates.
		/// </summary>
		private const string TiterName = "Dose";

		protected override string DefaultFitEvaluationTableName => null;
		protected override CustomizableChartType ChartType => CustomizableChartType.KDose;
		/// <summary>
		/// All three settings must agree: the flag must be specified, it must be set, and the
		/// matrix output must be PassFail. If any one fails, no titer line is produced by either
		/// path.
		/// </summary>
		private bool PlotResponseForDose => Context.TransformSettings.PlotResponseForDoseCalculationSpecified && Context.TransformSettings.MatrixOutput == DoseResponseCurvesMatrixOutput.PassFail && Context.TransformSettings.PlotResponseForDoseCalculation;

		#endregion

		#region Constructor

		public DrcChartContentGenerator(TransformReportGeneratorContext<TransformSettings> context, int zContainerIndex, ChartAxisData chartAxisData) : base(context, zContainerIndex, chartAxisData)
		{ }

		#endregion

		protected override Bounds GetXAxisBounds()
		{ return new Bounds(); }

		/// <summary>
		/// In single-chart mode every generator sees the whole session, so the chart can overlay
		/// all plates; otherwise only the items for this generator's container are used.
		/// </summary>
		protected override IReadOnlyList<ITransformData> GetTransformData()
		{ return Context.TransformSettings.PlotSingleChart ? Context.TransformSessionData.ToArray() : Context.TransformSessionData.Where(x => x.ZContainerIndex == ZContainerIndex).ToArray(); }

		public override AnalysisControl Generate(ICalculationLoggerBase logger, string id)
		{
			// Every container's generator sees the full data set in single-chart mode, so only the
			// first active one emits the chart; the others return null to avoid duplicate charts.
			if (Context.TransformSettings.PlotSingleChart && !IsFirstActiveContainer())
			{ return null; }

			id = GetAnalysisChartId(id);

			ICalculationLoggerBase subLogger = logger.Write("Analysis control " + id + " generation", CalculationLogLevel.Info);

			CloneableList<ChartTypeDataSeries> chartDataSeries = new CloneableList<ChartTypeDataSeries>();

			// Groups by plate so that the titer line is emitted once per plate, using the first
			// item's Titer, before that plate's sample curves.
			foreach (IGrouping<int, DrcTransformData> grouping in TransformData.OfType<DrcTransformData>().GroupBy(x => x.ZContainerIndex))
			{
				chartDataSeries.AddRange(CreateChartPlotResponseSeries(grouping.First(), grouping.Key));

				foreach (DrcTransformData drcData in grouping)
				{
					// Samples whose X values do not span enough range to draw are skipped, leaving
					// the other samples on the chart.
					if (!CanRenderSeries(drcData.TransformCurveFit.InputData))
						continue;

					string sampleName = GetSampleName(drcData.SampleData[0].Sample, drcData.ZContainerIndex);
					string sampleColor = Context.SampleColorCollection.GetChartColor(drcData.SampleData[0].Sample);

					chartDataSeries.AddRange(CreateChartFitLineSeries(drcData.TransformCurveFit, sampleName, sampleColor));
					// Each rendered sample adds two series in order: the fit line, then a hidden
					// line series of its raw input points in the same colour.
					chartDataSeries.AddRange(CreateChartInputPointSeries(drcData, sampleName, sampleColor));
				}
			}

			// Null rather than an empty chart when no titer line or sample produced a series, for
			// example when every sample was skipped at the render check.
			if (!chartDataSeries.Any())
			{ return null; }

			ChartType chart = GenerateAnalysisChart(id, Position.Top, chartDataSeries);

			subLogger.Write("Analysis control " + id + " generated", CalculationLogLevel.Info);

			return new AnalysisControl { Chart = chart };
		}

		private string GetAnalysisChartId(string id)
		{
			if (Context.TransformSettings.PlotSingleChart)
				return id;

			// Only multi-plate runs that are not using plex containers get a plate prefix,
			// numbered from one; for example, ZContainerIndex 1 of three plates turns "Curves"
			// into "Plate 2: Curves".
			if (Context.Containers.Count > 1 && !Context.Measurements.UsePlexContainers)
				id = string.Format("Plate {0}: {1}", ZContainerIndex + 1, id);

			return id;
		}

		private IEnumerable<ChartTypeDataSeries> CreateChartPlotResponseSeries(DrcTransformData transformData, int zContainerIndex)
		{
			if (!PlotResponseForDose)
				yield break;

			string lineName = GetTiterName(zContainerIndex);

			yield return GenerateChartHorizontalLine(transformData.Titer, lineName);
		}

		private string GetTiterName(int zContainerIndex)
		{
			// Counts the distinct plates in the data in use; for example, single-chart data from
			// plates 0 and 2 gives two indices, so plate 2's line is named "Dose (Plate 3)".
			int[] containerIndices = TransformData.Select(x => x.ZContainerIndex).Distinct().ToArray();
			return Context.TransformSettings.PlotSingleChart && containerIndices.Length > 1 ? string.Format("{0} (Plate {1})", TiterName, zContainerIndex + 1) : TiterName;
		}

		private IEnumerable<ChartTypeDataSeries> CreateChartFitLineSeries(ITransformCurveFit tcf, string sampleName, string sampleColor)
		{
			FitLineFactory factory = CreateFitLineFactory(tcf);
			yield return factory.CreateAnalysisChartSeries(tcf, sampleName, sampleColor);
		}

		private FitLineFactory CreateFitLineFactory(ITransformCurveFit tcf)
		{
			var fitInfo = new FitProperties(tcf.FitInfo, XyAxisTransformIsLog);
			// The fit line is built with default bounds, so its X range is not clipped to the data
			// bounds computed for the report chart.
			return new FitLineFactory(fitInfo, new Bounds(), ChartAxisData);
		}

		private IEnumerable<ChartTypeDataSeries> CreateChartInputPointSeries(ITransformData transformData, string sampleName, string sampleColor)
		{
			// Points are sorted by X so the line series connects them left to right; the name is
			// URL-decoded and a null name becomes empty.
			yield return new ChartTypeDataSeries
			{
				Name = HttpUtility.UrlDecode(sampleName ?? string.Empty),
				Type = ChartTypeDataSeriesType.Line,
				Hidden = true,
				HiddenSpecified = true,
				AllowFlagging = false,
				AllowFlaggingSpecified = true,
				Point = transformData.TransformCurveFit.InputData
									  .OrderBy(x => x.X)
									  .Select(point => new ChartTypeDataSeriesPoint
									  {
										  X = point.X,
										  Y = point.Y
									  }).ToArray(),
				Appearance = new ChartTypeDataSeriesAppearance
				{
					LineColour = sampleColor,
					MarkerColour = sampleColor
				}
			};
		}

		public override IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem)
		{
			if (Context.TransformSettings.PlotSingleChart && !IsFirstActiveContainer())
			{ yield break; }

			// Report path: same single-chart rule as the analysis path, then the chart's
			// customization, Y handling and series are filled in.
			ChartContent chart = GenerateReportChart(contentItem.Id);
			ConfigureReportChart(chart);

			yield return chart;
		}

		private void ConfigureReportChart(ChartContent chart)
		{
			chart.ChartCustomization = ResolveChartCustomization();
			// Disables automatic Y minimum calculation on the chart content.
			chart.CalcYMin = false;
			chart.PlotSeparateCharts = Context.TransformSettings.PlotSeparateCharts;
			ConfigureReportChartSeries(chart);
		}

		private void ConfigureReportChartSeries(ChartContent chart)
		{
			DrcTransformData[] drcData = TransformData.OfType<DrcTransformData>().ToArray();
			// X limits come from the input data of all samples together, so in the combined chart
			// every titer line spans the full shared range.
			Bounds xAxisBounds = GetBounds(drcData);

			chart.XMin = xAxisBounds.Min;
			chart.XMax = xAxisBounds.Max;

			if (chart.PlotSeparateCharts)
			{
				// Exactly one of SeparateChartSeries or Series is filled, chosen by
				// PlotSeparateCharts.
				chart.SeparateChartSeries = EnumerateSeparateReportChartSeries(drcData).ToArray();
			}
			else
			{
				chart.Series = EnumerateCombinedReportChartSeries(drcData, xAxisBounds).ToList();
			}
		}

		private IEnumerable<ReportChartSeries> EnumerateCombinedReportChartSeries(IReadOnlyList<DrcTransformData> drcData, Bounds xAxisBounds)
		{
			// Curve series come first and the titer lines are appended after them, one per plate,
			// using each plate's first item.
			IEnumerable<ReportChartSeries> curveSeries = drcData.SelectMany(GenerateReportChartSeriesForSample);

			if (!PlotResponseForDose)
				return curveSeries;

			IEnumerable<ReportChartSeries> responseSeries = drcData.GroupBy(d => d.ZContainerIndex).Select(g => CreateReportPlotResponseSeries(g.First(), xAxisBounds));
			return curveSeries.Concat(responseSeries);
		}

		private string GetSampleName(DrcTransformData data)
		{ return GetSampleName(data.SampleData[0].Sample, data.ZContainerIndex); }

		private IEnumerable<ChartContent.SeparateChartSeriesModel> EnumerateSeparateReportChartSeries(DrcTransformData[] drcData)
		{ return drcData.Select(CreateReportChartSeparateSeries); }

		private Bounds GetBounds(params DrcTransformData[] drcData)
		{
			double xMin = double.PositiveInfinity;
			double xMax = double.NegativeInfinity;

			// On a log axis, X values at or below zero are ignored because they cannot be placed;
			// for example, X values 0, 0.1 and 10 give bounds 0.1 to 10 on a log axis and 0 to 10
			// on a linear one.
			foreach (double x in drcData.SelectMany(d => d.TransformCurveFit.InputData.X).Where(x => !IsXAxisLog || x > 0))
			{
				if (xMin > x)
					xMin = x;

				if (xMax < x)
					xMax = x;
			}

			return new Bounds(xMin, xMax);
		}

		private ChartContent.SeparateChartSeriesModel CreateReportChartSeparateSeries(DrcTransformData data)
		{
			IEnumerable<ReportChartSeries> curveSeries = GenerateReportChartSeriesForSample(data);

			// In separate charts the titer line spans only this sample's own X range, not the
			// shared range used by the combined chart.
			ReportChartSeries[] responseSeries = PlotResponseForDose
				? CreateReportPlotResponseSeries(data, GetBounds(data)).AsArray()
				: Array.Empty<ReportChartSeries>();

			return new ChartContent.SeparateChartSeriesModel(GetSampleName(data), curveSeries.Concat(responseSeries));
		}

		private IEnumerable<ReportChartSeries> GenerateReportChartSeriesForSample(DrcTransformData data)
		{
			SampleInfo sampleInfo = data.SampleData[0].Sample;
			string sampleName = GetSampleName(data);
			string sampleColor = Context.SampleColorCollection.GetChartColor(sampleInfo);

			// Materialised at once so the series are built a single time, even if the sequence is
			// enumerated more than once later.
			return GenerateSeries(data.TransformCurveFit, sampleName, sampleColor).ToArray();
		}

		private ReportChartSeries CreateReportPlotResponseSeries(DrcTransformData transformData, Bounds xAxisBounds)
		{ return GenerateReportHorizontalLine(transformData.Titer, GetTiterName(transformData.ZContainerIndex), xAxisBounds); }

		private IEnumerable<ReportChartSeries> GenerateSeries(ITransformCurveFit transformCurveFit, string sampleName, string sampleColor)
		{
			// The points are filtered before the render check, so on a log axis a sample whose X
			// values are all zero or negative leaves an empty array, which is skipped here.
			CurveFitData.CurveFitDataPoint[] pointsToPlot = GetPointsToPlot(transformCurveFit);

			// The length check comes first so the render check never runs on an empty array.
			if (pointsToPlot.Length == 0 || !CanRenderSeries(pointsToPlot))
				yield break;

			// Output order is fit line, then the calibrator series chosen by PlotCalibrators, then
			// the optional error bars.
			yield return GenerateFitLine(transformCurveFit, sampleName, sampleColor);

			switch (Context.TransformSettings.PlotCalibrators)
			{
				case PlotCalibrators.Replicates:
					yield return GenerateReplicatesSeries(pointsToPlot, sampleColor, sampleName);
					break;

				case PlotCalibrators.Average:
					yield return GenerateAverageSeries(pointsToPlot, sampleColor, sampleName);
					break;

				case PlotCalibrators.Both:
					yield return GenerateReplicatesSeries(pointsToPlot, sampleColor, sampleName);
					yield return GenerateAverageSeries(pointsToPlot, sampleColor, sampleName);
					break;

				case PlotCalibrators.None:
					break;

				default:
					// Any PlotCalibrators value besides the four handled ones throws instead of
					// silently plotting nothing.
					throw new ArgumentOutOfRangeException();
			}

			ReportChartSeries errorBarsSeries = GenerateErrorBarsSeries(pointsToPlot);

			if (errorBarsSeries != null)
			{ yield return errorBarsSeries; }
		}

		private CurveFitData.CurveFitDataPoint[] GetPointsToPlot(ITransformCurveFit curveFit)
		{ return (IsXAxisLog ? curveFit.InputData.Where(p => p.X > 0) : curveFit.InputData).ToArray(); }

		private ReportChartSeries GenerateFitLine(ITransformCurveFit transformCurveFit, string sampleName, string sampleColor)
		{
			FitLineFactory factory = CreateFitLineFactory(transformCurveFit);
			return factory.CreateReportSeries(transformCurveFit, sampleName, sampleColor);
		}

		private ReportChartSeries GenerateReplicatesSeries(CurveFitData.CurveFitDataPoint[] points, string sampleColor, string sampleName)
		{
			ReportChartSeries series = new ReportChartSeries
			                           {
				                           Type = ReportChartSeriesType.Scatter,
				                           Hidden = true,
				                           HiddenSpecified = true,
				                           Name = (sampleName ?? string.Empty).UnescapeDataString(),
				                           Appearance = new ReportChartSeriesAppearance
				                                        {
					                                        MarkerColour = sampleColor
				                                        },
				                           Point = points
				                                   .OrderBy(x => x.X)
				                                   .Select(point => new ReportChartSeriesPoint
				                                                    {
					                                                    X = point.X.SignificantFigures(7),
					                                                    Y = Math.Round(point.Y, 7)
				                                                    }).ToArray()
			                           };

			return series;
		}

		private ReportChartSeries GenerateAverageSeries(CurveFitData.CurveFitDataPoint[] points, string sampleColor, string sampleName)
		{
			// Replicates at the same X are averaged, in first-seen order; for example, (1, 2), (1,
			// 4) and (10, 6) become (1, 3) and (10, 6).
			CurveFitData.CurveFitDataPoint[] avePoints = points.GroupBy(s => s.X)
															   .Select(point2D => new CurveFitData.CurveFitDataPoint(point2D.Key, point2D.Average(p => p.Y)))
															   .ToArray();

			ReportChartSeries series = new ReportChartSeries
			                           {
				                           Type = ReportChartSeriesType.Scatter,
				                           Hidden = true,
				                           HiddenSpecified = true,
				                           Name = "Average(" + sampleName + ")",
				                           Appearance = new ReportChartSeriesAppearance
				                           			    {
					                           			    MarkerColour = sampleColor,
															Marker = ReportChartSeriesAppearanceMarker.asterisk,
															MarkerSpecified = true
				                           			    },
				                           Point = avePoints
				                                   .Select(point => new ReportChartSeriesPoint
				                                                    {
					                                                    X = point.X.SignificantFigures(7),
					                                                    Y = Math.Round(point.Y, 7)
				                                                    }).ToArray()
			                           };

			return series;
		}

		private ReportChartSeries GenerateErrorBarsSeries(CurveFitData.CurveFitDataPoint[] points)
		{
			// Error bars are added only for separate charts with an error bar type other than
			// None; otherwise null, and GenerateSeries skips it.
			if (!Context.TransformSettings.PlotSeparateCharts || Context.TransformSettings.ErrorBars == ErrorBarsType.None)
				return null;

			// One error bar point per distinct X: its Y is the mean of that X's replicates, and
			// all their Y values are passed on to compute the bar.
			IEnumerable<IGrouping<double, CurveFitData.CurveFitDataPoint>> seriesByXValue = points.GroupBy(s => s.X);

			return new ReportChartSeries
			{
				Name = string.Format("{0}ErrorBar", Context.TransformSettings.ErrorBars),
				Type = ReportChartSeriesType.Scatter,
				Hidden = true,
				HiddenSpecified = true,
				ShowLegend = false,
				ShowLegendSpecified = true,
				Appearance = new ReportChartSeriesAppearance
							 {
								 Marker = ReportChartSeriesAppearanceMarker.none,
								 MarkerSpecified = true
							 },
				Point = seriesByXValue.Select(group =>
											 {
												 ReportChartSeriesPoint point = new ReportChartSeriesPoint
																				{
																					X = group.Key.SignificantFigures(7),
																					Y = Math.Round(group.Average(p => p.Y), 7)
																				};

												 PlugIns.CurveFitHelper.AddPointErrorBars(Context.TransformSettings.ErrorBars,
																						  point,
																						  group.Select(p => p.Y).ToList());


												 return point;
											 }).ToArray()
			};
		}

		private ChartTypeDataSeries GenerateChartHorizontalLine(double y, string lineName)
		{
			// Analysis chart path: this line is defined by an equation rather than by points, so
			// it needs no X bounds.
			ChartTypeDataSeries line = new ChartTypeDataSeries
			                           {
				                           Name = lineName,
				                           Type = ChartTypeDataSeriesType.Scatter,
				                           Hidden = false,
				                           HiddenSpecified = true
			                           };

			line.Equation = new ChartTypeDataSeriesEquation
			                {
				                Type = "Linear Regression"
			                };
			line.Appearance = new ChartTypeDataSeriesAppearance
			                  {
				                  LineColour = "Black"
			                  };

			// The titer value and a zero are stored on the series through its equation setters.
			line.SetC(y);
			line.SetM(0);

			return line;
		}

		private ReportChartSeries GenerateReportHorizontalLine(double y, string lineName, Bounds xAxisBounds)
		{
			// Report path: the line is drawn as two points at height y, at the left and right X
			// bounds passed in.
			List<Point2D<double>> points = new List<Point2D<double>>
			         {
				         new Point2D<double>(xAxisBounds.Min, y, false),
				         new Point2D<double>(xAxisBounds.Max, y, false)
			         };

			return new ReportChartSeries
			       {
				       Type = ReportChartSeriesType.Line,
				       Name = lineName,
				       Hidden = true,
				       HiddenSpecified = true,
				       Point = points.Select(point => new ReportChartSeriesPoint
				                                      {
					                                      X = point.X.SignificantFigures(7),
					                                      Y = Math.Round(point.Y, 7)
				                                      }).ToArray()
			       };
		}

		private bool CanRenderSeries(IEnumerable<CurveFitData.CurveFitDataPoint> points)
		{
			double[] xValues = points.Select(p => p.X).ToArray();

			double min = xValues.Min();
			double max = xValues.Max();

			double tolerance = xValues.GetTolerance();

			// True only when the spread of X values is at least the tolerance from GetTolerance;
			// the callers use this to skip curves with no usable dose range.
			return !(Math.Abs(max - min) < tolerance);
		}
	}
}
