/*
 * Builds a ranked table of best-fit search results for a curve fit report, one row per scored
 * result in list order. GetColumns picks the columns from the search settings and the results.
 * Rank, score and fit method always appear, R² appears unless the scoring method is itself R², and
 * weight method appears only when some result carries a weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits.BestFit;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Fitting;
using BestFitSearch = NormeRex.Data.Xml.BestFitSearch;

namespace Charting
{
  class BestFitTable : CurveFitTableReport<ScoredFitResult>
  {
    public BestFitTable(ITransformCurveFit transformCurveFit)
      : base(transformCurveFit)
    {
    }

    private BestFitSearch BestFitSearch
    {
      get { return TransformCurveFit.FitInfo.BestFitSearch; }
    }

    private IReadOnlyList<ScoredFitResult> BestFitResults
    {
      get { return TransformCurveFit.FitInfo.BestFitResults; }
    }

    protected override bool IsReportEnabled()
    {
      // The report is shown only when there is at least one scored result, so a null list and an
      // empty list both disable it.
      return BestFitResults != null && BestFitResults.Count > 0;
    }

    private string GetScoringMethodName()
    {
      // The built-in method type is preferred as the name, and ScoreMethod is used only when the
      // type is null or equals "Custom".
      string scoringMethodName = BestFitSearch.ScoreMethod;

      if (BestFitSearch.ScoreMethodType != null && !BestFitSearch.ScoreMethodType.Equals("Custom"))
      {
        scoringMethodName = BestFitSearch.ScoreMethodType;
      }

      return scoringMethodName;
    }

    private bool HasAnyFitWeights()
    {
      // This is true as soon as one result has a weight other than the literal "None", and an
      // empty list gives false.
      return BestFitResults.Any(r => r.Weight != "None");
    }

    private bool ShowRSquared()
    {
      // When the score column already shows R², the separate R² column is hidden so the same
      // figure is not printed twice.
      return GetScoringMethodName() != "R²";
    }

    protected override bool IsFirstRowBold
    {
      get { return true; }
    }

    protected override IEnumerable<IFitTableColumn<ScoredFitResult>> GetColumns()
    {
      // ToArray takes a snapshot of the same list that GetItems returns, so each row's rank
      // matches its position in that list.
      yield return new RankColumn(BestFitResults.ToArray());
      yield return new ScoreColumn(BestFitSearch);

      if (ShowRSquared())
      {
        yield return new RSquaredColumn();
      }

      yield return new FitMethodColumn();

      if (HasAnyFitWeights())
      {
        yield return new WeightMethodColumn();
      }
    }

    protected override IEnumerable<ScoredFitResult> GetItems()
    {
      return BestFitResults;
    }

    private class RankColumn : FitTableDoubleColumnBase<ScoredFitResult>
    {
      private readonly ScoredFitResult[] _bestFitResults;

      public RankColumn(ScoredFitResult[] bestFitResults)
      {
        if (bestFitResults == null)
        {
          throw new System.ArgumentNullException("bestFitResults");
        }

        _bestFitResults = bestFitResults;
      }

      private ScoredFitResult[] BestFitResults
      {
        get { return _bestFitResults; }
      }

      public override string Header
      {
        get { return "Rank"; }
      }

      protected override double GetData(ScoredFitResult scoredFitResult)
      {
        // Rank is the 1-based position found by an equality search, so the third result gives
        // IndexOf 2 and rank 3. A result missing from the array gives -1 + 1 = 0.
        return System.Array.IndexOf(BestFitResults, scoredFitResult) + 1;
      }
    }


    private class RSquaredColumn : FitTableDoubleColumnBase<ScoredFitResult>
    {
      private const string RSQ = "R²";

      public override string Header
      {
        get { return RSQ; }
      }

      protected override double GetData(ScoredFitResult scoredFitResult)
      {
        // This falls back to 0.0 when the fit has no goodness measures or no R² entry among them.
        return scoredFitResult.FitResult.Fit.GoodnessMeasures?.ByMeasure(GoodnessMeasureType.RSquared)?.Value ?? 0.0;
      }
    }


    private class ScoreColumn : FitTableDoubleColumnBase<ScoredFitResult>
    {
      private const string SCORE = "Score";

      private readonly BestFitSearch _bestFitSearch;
      private readonly string _header;

      public ScoreColumn(BestFitSearch bestFitSearch)
      {
        _bestFitSearch = bestFitSearch;
        // The header is computed once here, and only after _bestFitSearch is set, because
        // GetScoreHeader reads it through BestFitSearch.
        _header = GetScoreHeader();
      }

      private BestFitSearch BestFitSearch
      {
        get { return _bestFitSearch; }
      }

      public override string Header
      {
        get { return _header; }
      }

      protected override double GetData(ScoredFitResult scoredFitResult)
      {
        return scoredFitResult.Score;
      }

      private string GetScoreHeader()
      {
        string scoreHeader = GetScoreMethodName();

        if (!string.IsNullOrEmpty(scoreHeader))
        {
          return string.Concat(SCORE, Environment.NewLine, "[", scoreHeader, "]");
        }

        return SCORE;
      }

      private string GetScoreMethodName()
      {
        // The lookup order is an explicit ScoreMethodName, then the name for ScoreMethodType, then
        // the name for ScoreMethod. An empty result leaves the header as plain "Score".
        if (!string.IsNullOrEmpty(BestFitSearch.ScoreMethodName))
        {
          return BestFitSearch.ScoreMethodName;
        }

        if (BestFitSearch.ScoreMethodType != null)
        {
          return BestFitScoreMethods.GetNameFromMethod(BestFitSearch.ScoreMethodType);
        }

        return BestFitScoreMethods.GetNameFromMethod(BestFitSearch.ScoreMethod);
      }
    }


    private class FitMethodColumn : FitTableStringColumnBase<ScoredFitResult>
    {
      private const string FIT_METHOD = "Fit Method";

      public override string Header
      {
        get { return FIT_METHOD; }
      }

      protected override string GetData(ScoredFitResult scoredFitResult)
      {
        return scoredFitResult.MethodDisplayName;
      }
    }


    private class WeightMethodColumn : FitTableStringColumnBase<ScoredFitResult>
    {
      private const string WEIGHT_METHOD = "Weight Method";

      public override string Header
      {
        get { return WEIGHT_METHOD; }
      }

      protected override string GetData(ScoredFitResult scoredFitResult)
      {
        return scoredFitResult.Weight;
      }
    }
  }
}
