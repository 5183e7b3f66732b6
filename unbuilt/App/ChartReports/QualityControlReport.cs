/*
 * Builds the elements of a quality-control report from a set of evaluated runs. It yields them one
 * at a time: an optional chart, a table of successful results, a table of failed ones, and a
 * one-row outlier summary. Results are first split by IsSuccess. Outlier positions come either
 * from the chart builder or from a mean ± k·SD test, and are written onto the results' Highlight
 * flags before the tables are built. The row builders read those flags to colour rows, so that
 * marking step must come first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;

namespace App.ChartReports
{
    internal static class QualityControlReport
    {
        /// <summary>
        /// Iterator method, so nothing runs until the caller enumerates it. outLiersIndexes stays
        /// null unless there are at least two successful results and the output type is Table,
        /// TrioLineChart or List.
        /// </summary>
        internal static IEnumerable<BaseReportElement> GenerateReport(
            QualityControlObservation observation, List<EvaluationResult> runResults, bool showSpecifiedObservationOnly = false)
        {
            // An empty run list yields a single explanatory text element and ends the sequence.
            if (!runResults.Any())
            {
                yield return new ReportText
                {
                    Id = "EmptyTableTextInfo",
                    Text = new[] { "No assay results files were specified for this QC analysis." },
                    MergeColumns = 8,
                    MergeColumnsSpecified = true
                };
                yield break;
            }


			// - get raw data (value)


			SplitResultsObservation(runResults, out var allResults, out var filteredOutResults);

            // data keeps allResults' order, so any index computed from data addresses the same
            // entry in allResults.
            var data = allResults.Select(x => x.Result).ToArray();


			// When SDLimits is not specified the limit is 0. In the List branch this collapses the
			// range to the mean, so every value not equal to the mean is counted as an outlier.
			var sdLimits = observation.SDLimitsSpecified ? Convert.ToDouble(observation.SDLimits) : 0;

            int[] outLiersIndexes = null;


			// Charts and the SD test need at least two successful values, since a sample standard
			// deviation is undefined for one.
			if (allResults.Length >= 2)
			{
				// The Table path passes an integer limit, while the other paths use the unrounded
				// double.
				var roundedSdLimits = observation.SDLimitsSpecified ? Convert.ToInt32(observation.SDLimits) : 0;

				// Rest of the values/result trio elements

				if (observation.Output == QualityControlObservationOutput.Table)
				{
				    yield return LeveyJenningsChartBuilder.BuildChart(
	                    roundedSdLimits,
	                    observation.Name,
	                    data, 
	                    showSpecifiedObservationOnly,
	                    observation.ChartCustomization,
	                    out outLiersIndexes);
				}

	            if (observation.Output == QualityControlObservationOutput.TrioLineChart)
				{
					yield return CusumChartBuilder.CreateCusumChart(true, 0, sdLimits, observation.Name, data, showSpecifiedObservationOnly, observation.ChartCustomization, out outLiersIndexes);
				}

				// Additional indicators of 'outliers' are provided
				if (observation.Output == QualityControlObservationOutput.List)
				{
					var mean = data.Average();
					var sd = StatisticHelpers.SampleStandardDeviation(data);

					var high = mean + (sd * sdLimits);
					var low = mean - (sd * sdLimits);

					// Comparisons are strict, so boundary values count as inside. Example: data
					// 10, 12, 14 gives a mean of 12 and a sample SD of 2. With sdLimits 1 the
					// range is 10..14, and no index is returned.
					outLiersIndexes = allResults.IndexesWhere(x => x.Result > high || x.Result < low).ToArray();
				}
			}


			if (allResults.Any())
			{
				// Must precede BuildObservationsTable, because AddResultRow turns Highlight into a
				// yellow row.
				MarkOutliers(outLiersIndexes, allResults);

				yield return BuildObservationsTable(allResults, observation.Name, false, showSpecifiedObservationOnly);
			}

			if (filteredOutResults.Any())
			{
				yield return BuildObservationsTable(filteredOutResults, observation.Name, true, showSpecifiedObservationOnly);
			}

			// Outliers summary
			if (allResults.Any())
			{
				// A null index array, meaning no test was run, is reported as zero outliers.
				yield return BuildSummaryTable(observation.Name, allResults.Length, outLiersIndexes?.Length ?? 0, observation.SDLimits, showSpecifiedObservationOnly);
			}
		}

        private static void SplitResultsObservation(IEnumerable<EvaluationResult> results,
            out EvaluationResult[] allResults, out EvaluationResult[] filteredOutResults)
        {
            // Reuses the input when it is already an array; both outputs keep the input order.
            var result = results as EvaluationResult[] ?? results.ToArray();

            allResults = result.Where(x => x.IsSuccess).ToArray();
            filteredOutResults = result.Where(x => !x.IsSuccess).ToArray();
        }

		public static BaseReportElement BuildObservationsTable(EvaluationResult[] results, string name, bool excluded, bool showSpecifiedObservationOnly)
		{
			// Failed-result tables always use the header "Result". This also fixes their Id as
			// "ResultExcludedObservationsTable".
			if (string.IsNullOrEmpty(name) || excluded)
			{
				name = "Result";
			}

			var rows = new List<ReportGroupTableRow>();
			var headerColumns = new List<ReportGroupTableHeaderCol>
			{
				new ReportGroupTableHeaderCol { Value = "Observation", MergeColumns = 2, MergeColumnsSpecified = showSpecifiedObservationOnly },
				new ReportGroupTableHeaderCol { Value = string.Format("{0}", name) },
				new ReportGroupTableHeaderCol { Value = "Date" },
				new ReportGroupTableHeaderCol { Value = "File", MergeColumns = 7, MergeColumnsSpecified = showSpecifiedObservationOnly }
			};

			// Walks backwards, so rows appear in reverse input order while numbering stays 1-based
			// on the input position. Three results give rows 3, 2, 1.
			for (var index = results.Length - 1; index >= 0; index--)
			{
				if (!excluded)
				{
					AddResultRow(results[index], index + 1, rows);
				}
				else
				{
					AddErrorRow(results[index], rows);
				}
			}

			return new ReportGroupTable
			{
				Id = string.Format("{0}{1}ObservationsTable", name, excluded ? "Excluded" : "Included"),
				Row = rows.ToArray(),
				RepOrientationSpecified = true,
				RepOrientation = ReportGroupTableRepOrientation.Horizontal,
				Header = new ReportGroupTableHeader { Col = headerColumns.ToArray() },
				DisplayTableBorderSpecified = true,
				DisplayTableBorder = true,
				AutoFitSpecified = true,
				AutoFit = AutoFitBehavior.Fixed,
				AutoFitColumns = !showSpecifiedObservationOnly,
				AutoFitColumnsSpecified = !showSpecifiedObservationOnly,
				RowSpacingAfterSpecified = true,
				RowSpacingAfter = 1
			};
		}

		private static void AddResultRow(EvaluationResult result, int number, List<ReportGroupTableRow> rows)
		{
			string value;
			// Formatting types other than the two handled leave the value cell null.
			switch (result.NumericalFormatting.Type)
			{
				case QualityControlObservationNumericalFormattingType.DecimalPlaces:
					value = NormeRex.Data.NumericalFormatting.DecimalPlaces(result.Result, (int)result.NumericalFormatting.Precision, CultureInfo.InvariantCulture);
					break;
				case QualityControlObservationNumericalFormattingType.SignificantFigures:
					value = NormeRex.Data.NumericalFormatting.SignificantFigures(result.Result, (int)result.NumericalFormatting.Precision, CultureInfo.InvariantCulture);
					break;
				default:
					value = null;
					break;
			}

			var columns = new List<ReportGroupTableRowCol>
			{
				new ReportGroupTableRowCol
				{
					Text = new[] { number + (result.IsCurrent ? " (Current)" : string.Empty) },
					BoldSpecified = result.IsCurrent,
					Bold = result.IsCurrent
				},
				new ReportGroupTableRowCol
				{
					Text = new[] { value },
					BoldSpecified = result.IsCurrent,
					Bold = result.IsCurrent
				},
				new ReportGroupTableRowCol
				{
					Text = new[] { result.FileLastWriteTime.ToString("yyyy-MM-dd / HH:mm:ss") },
					BoldSpecified = result.IsCurrent,
					Bold = result.IsCurrent
				},
				new ReportGroupTableRowCol
				{
					Text = new[] { result.FileName },
					BoldSpecified = result.IsCurrent,
					Bold = result.IsCurrent
				}
			};

			// Highlight is set only by MarkOutliers.
			rows.Add(new ReportGroupTableRow { Col = columns.ToArray(), BackColour = result.Highlight ? "Yellow" : null });
		}

		private static void AddErrorRow(EvaluationResult result, List<ReportGroupTableRow> rows)
		{
			var columns = new List<ReportGroupTableRowCol>
			{
				new ReportGroupTableRowCol
				{
					// Failed results have no sequence number; "-" stands in unless the run is
					// current.
					Text = new[] { result.IsCurrent ? "(Current)" : "-" },
					BoldSpecified = result.IsCurrent,
					Bold = result.IsCurrent
				},
				new ReportGroupTableRowCol
				{
					Text = new[] { result.EvaluationErrorMessage.ToString(CultureInfo.CurrentCulture) },
					BoldSpecified = result.IsCurrent,
					Bold = result.IsCurrent
				},
				new ReportGroupTableRowCol
				{
					Text = new[] { result.FileLastWriteTime.ToString("yyyy-MM-dd / HH:mm:ss") },
					BoldSpecified = result.IsCurrent,
					Bold = result.IsCurrent
				},
				new ReportGroupTableRowCol
				{
					Text = new[] { result.FileName },
					BoldSpecified = result.IsCurrent,
					Bold = result.IsCurrent
				}
			};

			// Every failed row is highlighted regardless of the outlier test.
			rows.Add(new ReportGroupTableRow { Col = columns.ToArray(), BackColour = "Yellow" });
		}

		public static BaseReportElement BuildSummaryTable(string name, int totalCount, int outliersCount, double sdLimits, bool showSpecifiedObservationOnly)
		{
			var columns = new List<ReportGroupTableRowCol>();

			// sdLimits is formatted with string.Format and so uses the current culture, unlike the
			// invariant-culture result values.
			if (outliersCount == 0)
			{
				columns.Add(new ReportGroupTableRowCol
				{
					Text = new[] { string.Format(" All observations are within the ±{0}SD range.", sdLimits) },
					StockImageIconSpecified = true,
					StockImageIcon = StockImageType.Tick
				});
			}
			else
			{
				columns.Add(new ReportGroupTableRowCol
				{
					Text = new[] { string.Format(" {0} (of {1}) observations are outside the ±{2}SD range; these are highlighted.", outliersCount, totalCount, sdLimits) },
					StockImageIconSpecified = true,
					StockImageIcon = StockImageType.Warning
				});
			}

			// The three merge-left cells join the message across the four columns of the
			// observations table. They are omitted when the observation-only layout is requested.
			if (!showSpecifiedObservationOnly)
			{
				columns.Add(new ReportGroupTableRowCol { MergeLeftSpecified = true, MergeLeft = true });
				columns.Add(new ReportGroupTableRowCol { MergeLeftSpecified = true, MergeLeft = true });
				columns.Add(new ReportGroupTableRowCol { MergeLeftSpecified = true, MergeLeft = true });
			}

			return new ReportGroupTable
			{
				Id = string.Format("{0}ObservationsSummary", name),
				Row = new[] { new ReportGroupTableRow { Col = columns.ToArray() } },
				RepOrientationSpecified = true,
				RepOrientation = ReportGroupTableRepOrientation.Horizontal,
				AutoFitColumns = false,
				AutoFitColumnsSpecified = true,
				DisplayTableBorderSpecified = true,
				DisplayTableBorder = false
			};
		}

		/// <summary>
		/// Indexes are positions in the successful-results array. A null array means no outlier
		/// test ran, so nothing is highlighted.
		/// </summary>
		private static void MarkOutliers(int[] outLiersIndexes, EvaluationResult[] orderedRunResults)
		{
			if (outLiersIndexes == null)
			{
				return;
			}

			foreach (var outLiersIndex in outLiersIndexes)
			{
				orderedRunResults[outLiersIndex].Highlight = true;
			}
		}
	}
}
