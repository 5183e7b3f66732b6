/*
 * Builds the best-fit results table: one row per scored fit result, in the order the fit info
 * holds them, with rank, score, an optional R² column, fit method and an optional weight column.
 * Both private properties read through TransformCurveFit.FitInfo on every access, so each call
 * sees its current state. EnumerateColumns decides the optional columns from the search settings
 * and the results themselves, and EnumerateResults hands the same list to the base class as rows.
 * The nested column classes each map one ScoredFitResult to a single cell value.
 */
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits.BestFit;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Fitting;
using System;
using System.Collections.Generic;
using System.Linq;

using BestFitSearch = NormeRex.Data.Xml.BestFitSearch;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal class BestFitResultsFitTableContentGenerator : FitTableContentGeneratorBase<ScoredFitResult>
    {
        private BestFitSearch BestFitSearch => TransformCurveFit.FitInfo.BestFitSearch;
        private IReadOnlyList<ScoredFitResult> BestFitResults => TransformCurveFit.FitInfo.BestFitResults;

        protected override bool IsFirstRowBold => true;

        public BestFitResultsFitTableContentGenerator(ITransformCurveFit transformCurveFit)
            : base(transformCurveFit)
        {
        }

        protected override bool IsInputDataValid()
        {
            // A null list and an empty list both count as invalid input.
            return BestFitResults != null && BestFitResults.Count > 0;
        }

        /// <summary>
        /// The type wins over ScoreMethod only when it is set and not "Custom". A null type makes
        /// the `?.Equals` yield null, which is not false, so ScoreMethod is kept; "Custom" also
        /// keeps ScoreMethod.
        /// </summary>
        private string ResolveScoreMethod()
        {
            var scoreMethod = BestFitSearch.ScoreMethod;
            if (BestFitSearch.ScoreMethodType?.Equals("Custom") == false)
            {
                scoreMethod = BestFitSearch.ScoreMethodType;
            }

            return scoreMethod;
        }

        private bool GetIsWeightMethodColumnIncluded()
        {
            // The column appears if at least one result has a weight other than "None". A null
            // Weight also differs from "None" and so includes the column.
            return BestFitResults.Any(x => x.Weight != "None");
        }

        private bool GetIsRSquaredColumnIncluded()
        {
            // The R² column is left out only when the resolved score method is exactly "R²".
            return ResolveScoreMethod() != "R²";
        }

        protected override IEnumerable<IFitTableColumn<ScoredFitResult>> EnumerateColumns()
        {
            // The array is taken here, before any rows are read, and rank is computed from
            // positions in it.
            yield return new PositionColumn(BestFitResults.ToArray());
            yield return new ScoreColumn(BestFitSearch);
            if (GetIsRSquaredColumnIncluded())
            {
                yield return new RSquaredColumn();
            }

            yield return new FitMethodColumn();
            if (GetIsWeightMethodColumnIncluded())
            {
                yield return new WeightColumn();
            }
        }

        protected override IEnumerable<ScoredFitResult> EnumerateResults()
        {
            return BestFitResults;
        }

        private class PositionColumn : FitTableDoubleColumnBase<ScoredFitResult>
        {
            private ScoredFitResult[] BestFitResults { get; }

            public PositionColumn(ScoredFitResult[] bestFitResults)
            {
                BestFitResults = bestFitResults ?? throw new ArgumentNullException(nameof(bestFitResults));
            }

            public override string Header => "Rank";

            protected override double GetData(ScoredFitResult scoredFitResult)
            {
                // IndexOf uses Equals, so results that compare equal all get the rank of the first
                // match, and a result not in the array gets -1 + 1 = 0. For example, the third
                // result is at index 2 and gets rank 3. Each lookup scans the array.
                return Array.IndexOf(BestFitResults, scoredFitResult) + 1;
            }
        }

        private class RSquaredColumn : FitTableDoubleColumnBase<ScoredFitResult>
        {
            private const string R2ColumnName = "R²";

            public override string Header => R2ColumnName;

            protected override double GetData(ScoredFitResult scoredFitResult)
            {
                // Reads the Pearson goodness measure. If the fit has no measures or no Pearson
                // entry, the cell shows 0.0 rather than being empty.
                return scoredFitResult.FitResult.Fit.GoodnessMeasures?
                    .ByMeasure(GoodnessMeasureType.Pearson)?.Value ?? 0.0;
            }
        }

        private class ScoreColumn : FitTableDoubleColumnBase<ScoredFitResult>
        {
            private const string DefaultScoreColumnName = "Score";

            private BestFitSearch BestFitSearch { get; }

            public override string Header { get; }

            public ScoreColumn(BestFitSearch bestFitSearch)
            {
                BestFitSearch = bestFitSearch;
                // The header is fixed at construction. This dereferences bestFitSearch right away,
                // so a null search fails here and not when rows are read.
                Header = ResolveScoreColumnName();
            }

            protected override double GetData(ScoredFitResult scoredFitResult)
            {
                return scoredFitResult.Score;
            }

            private string ResolveScoreColumnName()
            {
                var scoreMethodName = ResolveScoreMethodName();
                if (!string.IsNullOrEmpty(scoreMethodName))
                {
                    // The header spans two lines, for example "Score", a newline, then "[name]".
                    // An empty or null name gives just "Score".
                    return DefaultScoreColumnName + Environment.NewLine + $"[{scoreMethodName}]";
                }

                return DefaultScoreColumnName;
            }

            private string ResolveScoreMethodName()
            {
                if (!string.IsNullOrEmpty(BestFitSearch.ScoreMethodName))
                {
                    return BestFitSearch.ScoreMethodName;
                }

                // Unlike ResolveScoreMethod, a "Custom" type is passed on as is here. ScoreMethod
                // is used only when the type is null.
                return BestFitScoreMethods.GetNameFromMethod(BestFitSearch.ScoreMethodType ?? BestFitSearch.ScoreMethod);
            }
        }

        private class FitMethodColumn : FitTableStringColumnBase<ScoredFitResult>
        {
            private const string FitMethodColumnName = "Fit Method";

            public override string Header => FitMethodColumnName;

            protected override string GetData(ScoredFitResult scoredFitResult)
            {
                return scoredFitResult.MethodDisplayName;
            }
        }

        private class WeightColumn : FitTableStringColumnBase<ScoredFitResult>
        {
            private const string WeightMethodColumnName = "Weight Method";

            public override string Header => WeightMethodColumnName;

            protected override string GetData(ScoredFitResult scoredFitResult)
            {
                // The raw weight is shown for every row once the column exists, including rows
                // whose weight is "None".
                return scoredFitResult.Weight;
            }
        }
    }
}
