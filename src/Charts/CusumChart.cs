/*
 * Builds a CUSUM control chart from an observation set. The constructor sets a control range
 * around zero from the SD and the SD-limit setting, then runs the upper and lower cumulative sums
 * over the evaluation results once and caches them. The cached sums feed the two plotted series,
 * the axis range and the indexes reported as out of range. Limit lines are drawn only when the
 * range is finite.
 */
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Charts
{
	internal class CusumChart : ChartReportBase
	{
		private readonly CusumBounds[] bounds;

		protected internal CusumChart(ObservationSet observations)
			: base(observations)
		{
			DataRange = CalculateDataRange(0d, SD, Settings.SDLimits);
			// ToArray runs the lazy iterator once, so every later use reads the same cached sums.
			bounds = CalculateBounds(0d).ToArray();
		}

		protected override string DefaultTitle
		{
			get
			{
				return "CUSUM";
			}
		}

		public override int[] GetReportIndexes()
		{
			if (EvaluationResults.Length < 2)
			{
				return Array.Empty<int>();
			}

			return EnumerableExtensions.IndexesWhere(bounds, IsOutOfRange).ToArray();
		}

		private bool IsOutOfRange(CusumBounds point)
		{
			// A sample is flagged when either sum leaves [Min, Max]. Comparisons with NaN are
			// false, so a NaN range flags nothing.
			if (!(point.Upper > DataRange.Max) && !(point.Upper < DataRange.Min) && !(point.Lower > DataRange.Max))
			{
				return point.Lower < DataRange.Min;
			}

			return true;
		}

		protected override string ResolveYAxisTitle()
		{
			string text = "Cumulative Sum";
			if (!string.IsNullOrEmpty(Settings.Name))
			{
				text = string.Concat(text, "\n[", Settings.Name, "]");
			}

			return text;
		}

		protected override ChartAxisInfo.AxisRange ComputeDataRange()
		{
			List<double> list = new List<double>();
			list.Add(bounds.Min((CusumBounds point) => point.Upper));
			list.Add(bounds.Max((CusumBounds point) => point.Upper));
			list.Add(bounds.Min((CusumBounds point) => point.Lower));
			list.Add(bounds.Max((CusumBounds point) => point.Lower));
			List<double> list2 = list;
			// The limits join the axis extent only when finite, so the axis spans both the sums
			// and the limit lines.
			if (!DataRange.IsInfiniteOrNaN)
			{
				list2.Add(DataRange.Max);
				list2.Add(DataRange.Min);
			}

			return new ChartAxisInfo.AxisRange(list2.Min(), list2.Max());
		}

		protected override IEnumerable<ReportChartSeries> GetChartSeries()
		{
			List<ReportChartSeries> list = GetCumulativeSeries().ToList();
			list.AddRange(GetLimitSeries());
			return list;
		}

		private IEnumerable<CusumBounds> CalculateBounds(double startValue)
		{
			double mean = Mean;
			// The slack is half an SD. The upper sum collects excess above mean+slack and never
			// drops below 0; the lower sum collects shortfall below mean−slack and never rises
			// above 0. With mean 10, SD 2 and values 12 then 8, upper goes 1 then 0, and lower
			// goes 0 then −1.
			double slack = SD / 2.0;
			double upper;
			double lower;
			upper = (lower = startValue);
			double[] values = EvaluationResults;
			for (int i = 0; i < values.Length; i++)
			{
				double value = values[i];
				upper = Math.Max(0.0, upper + value - (mean + slack));
				lower = Math.Min(0.0, lower + value - (mean - slack));
				yield return new CusumBounds(upper, lower);
			}
		}

		private IEnumerable<ReportChartSeries> GetCumulativeSeries()
		{
			// X labels are 1-based sample numbers.
			yield return CreateSeries("C +", "Blue", "Blue", bounds.Select((CusumBounds point, int index) => new ReportChartSeriesPoint
			{
				X = (index + 1).ToString(),
				Y = point.Upper
			}).ToArray());
			yield return CreateSeries("C -", "Green", "Green", bounds.Select((CusumBounds point, int index) => new ReportChartSeriesPoint
			{
				X = (index + 1).ToString(),
				Y = point.Lower
			}).ToArray());
		}

		private IEnumerable<ReportChartSeries> GetLimitSeries()
		{
			// The limit lines start at sample 1 and span as many points as the cumulative series.
			int i = 1;
			int count = bounds.Length;
			ChartReportBase.SeriesStyle appearance = new ChartReportBase.SeriesStyle(RedColour, ReportChartSeriesAppearanceLineDashType.Dash, 2.25);
			return GetLimitLines(i, count, appearance);
		}

		private IEnumerable<ReportChartSeries> GetLimitLines(int startIndex, int count, ChartReportBase.SeriesStyle appearance)
		{
			if (!DataRange.IsInfiniteOrNaN)
			{
				yield return CreateLimitSeries(startIndex, count, DataRange.Max, "Upper CUSUM", appearance);
				yield return CreateLimitSeries(startIndex, count, DataRange.Min, "Lower CUSUM", appearance);
			}
		}

		/// <summary>
		/// Holds one sample's upper and lower sums.
		/// </summary>
		private class CusumBounds
		{
			private readonly double upper;

			private readonly double lower;

			public CusumBounds(double upper, double lower)
			{
				this.upper = upper;
				this.lower = lower;
			}

			public double Upper
			{
				get
				{
					return upper;
				}
			}

			public double Lower
			{
				get
				{
					return lower;
				}
			}
		}
	}
}
