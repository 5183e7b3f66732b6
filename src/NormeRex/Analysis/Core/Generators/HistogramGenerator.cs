/*
 * Builds a column chart for a histogram report, with one bar per layout sample group whose type is
 * selected. Each bar's height is the mean of that group's well values in one matrix.
 * GeneratePrivate validates the input matrix and resolves the selected sample types. It then feeds
 * the one-dimensional matrix through GenerateHistogramData, which collects each group's values,
 * and GenerateHistogramBars, which sets the mean, colour and error bars, before wrapping the
 * points in a single series. ZContainerNum is set at the start of GeneratePrivate and read later
 * while bars are built, so bar generation depends on that call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Charting;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Generators
{
	/// <summary>
	/// Every chart it yields takes its matrix, sample types, error bars and customization from the
	/// report element passed to the constructor.
	/// </summary>
	public class HistogramGenerator : ChartGeneratorBase
	{
		/// <summary>
		/// This string is passed to customization validation; chart creation uses the
		/// CustomizableChartType enum value instead.
		/// </summary>
		private const string CustomizableChartType = "Histogram";

		private readonly HistogramReport _reportHistogram;

		public HistogramGenerator(IGeneratorContext generatorContext, HistogramReport reportHistogram)
			: base(generatorContext, reportHistogram, false)
		{
			if (reportHistogram == null)
			{
				throw new ArgumentNullException("reportHistogram");
			}

			_reportHistogram = reportHistogram;
		}

		/// <summary>
		/// This is an iterator, so none of it runs until the caller enumerates. An invalid matrix
		/// yields exactly one invalid-config element and stops. Selected types that match no sample
		/// group fall back to the base class's empty output.
		/// </summary>
		protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
		{
			// Stored in the shared property because GenerateHistogramBars has no container
			// parameter and reads it to resolve sample names.
			ZContainerNum = zContainerNum;

			string errorMessage;
			if (!ValidateReportElementInputEndpointMatrix(_reportHistogram.MatrixId, out errorMessage))
			{
				LogError(errorMessage);
				yield return ReportHelpers.CreateInvalidConfigElement(_reportHistogram.Id, errorMessage);
				yield break;
			}

			var sampleTypes = GeneratorContext.GetLayout().ResolveSampleTypes(_reportHistogram.Types);
			// Reuses the resolver's result when it is already an array; Contains is then called
			// against it once per sample group.
			var sampleTypesIds = sampleTypes as int[] ?? sampleTypes.ToArray();

			// sample type filter does not have to be defined but if there are some samples and they don't match any then it doesn't make sense to generate anything
			var containerNumber = GeneratorContext.GetLayout().GetContainerIndexByPlateIndex(zContainerNum);
			// Layout lookups use the container index derived from the plate number, while matrix
			// data and the title below use the plate number itself.
			if (sampleTypesIds.Length != 0 && GeneratorContext.GetLayout().SampleGroups(containerNumber).Any(c => sampleTypesIds.Contains(c.TypeId)))
			{
				var matrixFacade = GeneratorContext.GetMatrices()[_reportHistogram.MatrixId];
				var data = GeneratorContext.GetProcessorData().GetMatrix(matrixFacade, zContainerNum);

				var matrix = data.As1D();

				var errorBars = GetErrorBars();

				LogSettings(matrixFacade, errorBars, sampleTypesIds);

				// Materialised so the bar generator receives a fixed list of per-group values.
				var sampleAvg = GenerateHistogramData(containerNumber, sampleTypesIds, matrix).ToArray();
				var barData = GenerateHistogramBars(sampleAvg, errorBars);
				
				var customization = CurveFitHelper.UpdateCustomization(_reportHistogram.ChartCustomization, null);
				var title = matrixFacade.GetTitle(zContainerNum);
				var reportHistogram = CreateChartData(_reportHistogram, zContainerNum, NormeRex.Data.CustomizableChartType.Histogram, string.Empty, title);

				// barData is lazy, so this ToArray is what actually computes the bars and writes
				// their detailed log lines, after the chart data already exists.
				reportHistogram.ChartSeries = CreateSeries(barData.ToArray());
				CurveFitHelper.ValidateAsReportCustomization(customization, CustomizableChartType, _reportHistogram.Id);
				reportHistogram.ChartCustomization = customization;
				yield return reportHistogram;
			}
			else
			{
				foreach (var pt in GenerateEmptyPrivate(zContainerNum))
				{
					yield return pt;
				}
			}
		}

		private ErrorBarsType GetErrorBars()
		{
			// When ErrorBarsSpecified is false, error bars are None whatever ErrorBars holds.
			if (!_reportHistogram.ErrorBarsSpecified)
			{
				return ErrorBarsType.None;
			}
			
			return _reportHistogram.ErrorBars;
		}

		private IEnumerable<ReportChartSeriesPoint> GenerateHistogramBars(IReadOnlyList<HistogramData> transposedAvgs, ErrorBarsType transposedErrorBars)
		{
			var calculationLogger = LogDetailed("Generation of bars started");

			foreach (var transposedAvg in transposedAvgs)
			{
				// Values is never empty here because GenerateHistogramData skips groups without
				// wells, so Average cannot throw. For example, wells 2, 4 and 6 give a bar height
				// of 4.
				var average = transposedAvg.Values.Average();
				var sampleName = ReportHelpers.GetSampleName(GeneratorContext, transposedAvg.Sample, ZContainerNum);

				var point = new ReportChartSeriesPoint
				{
					Colour = GeneratorContext.GetLayout().GetSampleColor(transposedAvg.Sample),
					X = sampleName,
					Y = average
				};

				calculationLogger.Write(string.Format("Generated bar '{0}' with value '{1}'", sampleName, average), CalculationLogLevel.Detailed);
				// Error bars are derived from the same raw well values as the mean, not from the
				// mean alone.
				CurveFitHelper.AddPointErrorBars(transposedErrorBars, point, transposedAvg.Values);

				yield return point;
			}
		}

		/// <summary>
		/// Pairs one sample group with its well values. Values must not be null; the sample is not
		/// checked.
		/// </summary>
		private class HistogramData
		{
			private readonly SampleInfo _sample;
			private readonly IReadOnlyList<double> _values;

			public HistogramData(SampleInfo sample, IReadOnlyList<double> values)
			{
				_sample = sample;

				if (values == null)
				{
					throw new ArgumentNullException("values");
				}

				_values = values;
			}

			public SampleInfo Sample { get { return _sample; } }

			public IReadOnlyList<double> Values { get { return _values; } }
		}

		/// <summary>
		/// Called with the container index computed in GeneratePrivate, not the plate number.
		/// Groups are filtered again by type and emitted in layout order.
		/// </summary>
		private IEnumerable<HistogramData> GenerateHistogramData(int zContainerNum, IReadOnlyList<int> sampleTypes, Matrix1D<double> matrix)
		{
			var layout = GeneratorContext.GetLayout();

			var sampleGroups = layout.SampleGroups(zContainerNum).Where(x => sampleTypes.Contains(x.TypeId));

			foreach (var sample in sampleGroups)
			{
				var positions = GeneratorContext.GetLayout().Positions(zContainerNum, sample);
				var wells = matrix.GetValuesByPositions(positions).ToList();
				if (wells.Count == 0)
				{
					// dont generate bar if there is no data
					continue;
				}

				yield return new HistogramData(sample, wells);
			}
		}

		private void LogSettings(IMatrixFacade matrix, ErrorBarsType errorBars, int[] sampleTypes)
		{
			var calculationLogger = LogSummary("Histogram Settings");
			foreach (var info in GenerateLogSettings(matrix, errorBars, sampleTypes))
			{
				calculationLogger.Write(info);
			}

		}

		private IEnumerable<string> GenerateLogSettings(IMatrixFacade matrix, ErrorBarsType errorBars, int[] sampleTypes)
		{
			yield return "Input matrix: " + matrix.Name;
			yield return string.Format("Error Bars: {0}", errorBars);
			// Type ids are written as their layout sample names in comma-separated text.
			yield return "Sample Types: " + sampleTypes.Select(x => GeneratorContext.GetLayout().SampleName(x)).ConvertToCsv();
		}

		/// <summary>
		/// Wraps all points in one column series without a legend; a null list becomes an empty
		/// point array.
		/// </summary>
		private List<ReportChartSeries> CreateSeries(IReadOnlyList<ReportChartSeriesPoint> seriesPoints)
		{
			var seriesAll = new List<ReportChartSeries>
							{
								new ReportChartSeries
								{
									Hidden = true,
									HiddenSpecified = true,
									Type = ReportChartSeriesType.Column,
									ShowLegend = false,
									ShowLegendSpecified = true,
									Name = string.Empty,
									Point = seriesPoints == null ? new ReportChartSeriesPoint[0] : seriesPoints.ToArray()
								}
							};
			;

			return seriesAll;
		}
	}
}
