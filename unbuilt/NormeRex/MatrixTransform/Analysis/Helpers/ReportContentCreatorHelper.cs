/*
 * Builds report table contents from curve-fit data: a ranked best-fit list, goodness measures and
 * coefficients. It also merges one chart's content into another. Each table is a
 * SimpleCurveFitTable. Its FormatParametersOrder and Headers lists are filled in the same order,
 * and its columns sit in DoublesColumns or StringColumns, keyed by column name. A builder returns
 * null instead of an empty table when there is nothing to report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.CurveFits;
using NormeRex.CurveFits.BestFit;
using NormeRex.CurveFits.Data;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    internal static class ReportContentCreatorHelper
    {
        public const string GoodnessTableDefaultId = "GoodnessTable1";
        public const string CoefficientTableDefaultId = "CoefficientTable1";
        public const string FitEquationWithValuesDefaultId = "FitEquationWithValues1";
        public const string FitEquationInverseWithValuesDefaultId = "FitEquationInverseWithValues1";
        public const string BestFitResultsTableDefaultId = "BestFitResultsTable1";

        /// <summary>
        /// Creates a tabulated results table for the provided best fit results.
        /// </summary>
        /// <param name="bestFitSearch"></param>
        /// <param name="results"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static IReportContent GetBestFitResultsTable(BestFitSearch bestFitSearch, List<ScoredFitResult> results, string id)
        {
            // Null or empty results give no table at all, rather than a table with headers and no
            // rows.
            if (results == null || results.Count == 0) return null;
            // The R² column is added only when scoring is not already by R², so the same figure is
            // not shown twice.
            var includeRSquared = bestFitSearch.ScoreMethod != "R²";

            const string rankHeader = "Rank";
            var scoreHeader = "Score";
            var scoreMethodName = ResolveScoreMethodName(bestFitSearch);
            // The method name goes on a second line of the header, for example "Score" + newline +
            // "[name]". This combined string is also the column key, so header and key stay
            // identical.
            if (!string.IsNullOrEmpty(scoreMethodName))
                scoreHeader += Environment.NewLine + "[" + scoreMethodName + "]";
            const string rSquaredHeader = "R²";
            const string fitMethodHeader = "Fit Method";
            const string weightMethodHeader = "Weight Method";
            var table = new SimpleCurveFitTable(id);

            table.FormatParametersOrder = new List<string>
                                          {
                                              rankHeader,
                                              scoreHeader,
                                              fitMethodHeader,
                                              weightMethodHeader,
                                          };
            table.Headers = new List<string>
                            {
                                rankHeader,
                                scoreHeader,
                                fitMethodHeader,
                                weightMethodHeader,
                            };

            if (includeRSquared)
            {
                // Inserting at index 2 gives the order Rank, Score, R², Fit Method, Weight Method
                // in both lists.
                table.FormatParametersOrder.Insert(2, rSquaredHeader);
                table.Headers.Insert(2, rSquaredHeader);
            }
            table.DoublesColumns.Add(rankHeader, new List<double>());
            table.DoublesColumns.Add(scoreHeader, new List<double>());
            if (includeRSquared)
            {
                table.DoublesColumns.Add(rSquaredHeader, new List<double>());
            }
            table.StringColumns.Add(fitMethodHeader, new List<string>());
            table.StringColumns.Add(weightMethodHeader, new List<string>());

            table.FirstRowIsBold = true;
            // Ranks start at 1 and follow the order of the results list as passed in. Nothing is
            // sorted here.
            var index = 1;
            foreach (var result in results)
            {
                table.DoublesColumns[rankHeader].Add(index++);
                table.DoublesColumns[scoreHeader].Add(result.Score);
                table.StringColumns[fitMethodHeader].Add(result.MethodDisplayName);
                table.StringColumns[weightMethodHeader].Add(result.Weight);
                if (includeRSquared)
                {
                    // If a fit has no goodness measures, or none of type R², the cell gets 0.
                    var measure = result.FitResult.Fit.GoodnessMeasures?.ByMeasure(GoodnessMeasureType.RSquared);
                    table.DoublesColumns[rSquaredHeader].Add(measure?.Value ?? 0);
                }
            }

            // When every row's weight is "None", the weight column is removed from the format
            // order, the headers and the string columns alike, so the three stay consistent. The
            // results list is non-empty at this point, so All is tested against real rows.
            if (table.StringColumns[weightMethodHeader].All(x => x == "None"))
            {
                table.FormatParametersOrder.Remove(weightMethodHeader);
                table.Headers.Remove(weightMethodHeader);
                table.StringColumns.Remove(weightMethodHeader);
            }

            return table;
        }

        private static string ResolveScoreMethodName(BestFitSearch bestFitSearch)
        {
            // An explicit name on the search wins. Otherwise the name is looked up from the score
            // method.
            if (!string.IsNullOrEmpty(bestFitSearch.ScoreMethodName))
                return bestFitSearch.ScoreMethodName;
            
            return BestFitScoreMethods.GetNameFromMethod(bestFitSearch.ScoreMethod);
        }

        /// <summary>
        /// Creates and returns a report body content table containing any goodness measures established for the provided fit base.
        /// </summary>
        /// <param name="fitBase">The fit base from which to collect goodness measure information.</param>
        /// <param name="id">The element ID to use for the content item.</param>
        /// <returns>The created table. null if no goodness measures are available to report.</returns>
        public static IReportContent GetGoodnessTable(CurveFitBase fitBase, string id)
        {
            // A null fit base, a null measure collection or an empty one all yield null.
            if (fitBase?.GoodnessMeasures == null || !fitBase.GoodnessMeasures.Any())
                return null;

            SimpleCurveFitTable goodnessTable = new SimpleCurveFitTable(id) {Title = "Goodness Measures"};

            goodnessTable.FormatParametersOrder = new List<string>
                                                  {
                                                      goodnessTable.GoodnessParameterName,
                                                      goodnessTable.SimpleTableValuesName
                                                  };
            goodnessTable.Headers = new List<string>
                                    {
                                        "Goodness Measure",
                                        "Value"
                                    };
            // The column keys come from the table's own name properties. This keeps them identical
            // to the entries in FormatParametersOrder.
            goodnessTable.StringColumns.Add(goodnessTable.GoodnessParameterName, new List<string>());
            goodnessTable.DoublesColumns.Add(goodnessTable.SimpleTableValuesName, new List<double>());

            bool empty = true;
            foreach (GoodnessMeasure gm in fitBase.GoodnessMeasures)
            {
                // NaN and infinite measures are skipped. For example, measures of 0.98, NaN and
                // infinity produce a single row.
                if (!double.IsNaN(gm.Value) && !double.IsInfinity(gm.Value))
                {
                    goodnessTable.StringColumns[goodnessTable.GoodnessParameterName].Add(gm.ShortName);
                    goodnessTable.DoublesColumns[goodnessTable.SimpleTableValuesName].Add(gm.Value);
                    empty = false;
                }
            }

            // If every measure was skipped, null is returned instead of a table with headers only.
            if (empty) return null;

            return goodnessTable;
        }

        /// <summary>
        /// Creates a report body content from a fit base coefficient table.
        /// </summary>
        /// <param name="fitBase">The fit base for which to create a coefficients table.</param>
        /// <param name="contentItemId">The element ID to use for the content item.</param>
        /// <returns>A content item containing a coefficients table. null if no coefficients are available.</returns>
        public static IReportContent GetCoefficientTable(CurveFitBase fitBase, string contentItemId)
        {
            // A null fit base or a missing or empty parameter collection yields null.
            if (fitBase?.FitParameters == null || !fitBase.FitParameters.Any())
                return null;

            SimpleCurveFitTable table = new SimpleCurveFitTable(contentItemId) {Title = "Coefficients"};

            table.FormatParametersOrder = new List<string>
                                          {
                                              table.CoefficientParametersName,
                                              table.SimpleTableValuesName,
                                              table.CoefficientErrorValuesName
                                          };
            table.Headers = new List<string>
                            {
                                "Coefficient",
                                "Value",
                                "+/- Error"
                            };
            table.StringColumns.Add(table.CoefficientParametersName, new List<string>());
            table.DoublesColumns.Add(table.SimpleTableValuesName, new List<double>());
            table.DoublesColumns.Add(table.CoefficientErrorValuesName, new List<double>());

            // One row is written per parameter, holding its name, value and error value in
            // parallel columns.
            foreach (FitParameter parameter in fitBase.FitParameters)
            {
                table.StringColumns[table.CoefficientParametersName].Add(parameter.Parameter);
                table.DoublesColumns[table.SimpleTableValuesName].Add(parameter.Value);
                table.DoublesColumns[table.CoefficientErrorValuesName].Add(parameter.ErrorValue);
            }

            // When no error value is finite, the "+/- Error" header, which is last, and its column
            // are both removed. A single finite error value keeps the whole column.
            if (table.DoublesColumns[table.CoefficientErrorValuesName].All(value => double.IsNaN(value) || double.IsInfinity(value)))
            {
                table.Headers.RemoveAt(table.Headers.Count - 1);
                table.DoublesColumns.Remove(table.CoefficientErrorValuesName);
            }

            if (table.StringColumns.Count == 0) return null;

            return table;
        }

        public static void MergeChartContent(this ChartContent originalContent, ChartContent mergeContent)
        {
            // The merged X range widens to cover both charts. For example, 0–10 merged with 5–20
            // becomes 0–20.
            originalContent.XMax = Math.Max(originalContent.XMax, mergeContent.XMax);
            originalContent.XMin = Math.Min(originalContent.XMin, mergeContent.XMin);

            foreach (ReportChartSeries mergeContentSeries in mergeContent.Series)
            {
                // Series are matched by name only. The first series with a matching name in the
                // original receives the points.
                ReportChartSeries series = originalContent.Series.FirstOrDefault(x => x.Name == mergeContentSeries.Name);
                if (series != null)
                {
                    // Union joins the two point arrays and drops duplicates, as judged by the
                    // equality of the point type. Points from the original come first.
                    series.Point = series.Point.Union(mergeContentSeries.Point).ToArray();
                }
                else
                {
                    // A series whose name is not yet present in the original chart is appended as
                    // is.
                    originalContent.Series.Add(mergeContentSeries);
                }
            }
        }
    }
}
