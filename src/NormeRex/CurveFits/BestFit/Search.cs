/*
 * Runs a best-fit search. For every method in the settings, and for every weight set when a weight
 * list is given, it builds and fits a curve, scores it, and returns only the successful fits,
 * highest score first. A score comes either from a built-in goodness measure or from a user
 * expression evaluated by the Syncfusion calculation engine. For expressions, the fit being scored
 * is stored in currentFit, and the engine calls back into the Diff and Accuracy functions, which
 * read that field. The returned sequence is deferred, so no fitting runs until it is enumerated,
 * and each enumeration fits again.
 */
namespace NormeRex.CurveFits.BestFit
{
  using NormeRex.CurveFits.Data;
  using NormeRex.CurveFits.Utility;
  using NormeRex.ExpressionCompiler;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Threading;
  using Syncfusion.Calculate;
  using CurveFitSupport;

  public class Search
  {
    private readonly BestFitSearch bestFitSearch;
    private readonly ScoreMethod scoreMethod;
    /// <summary>
    /// Holds the fit being scored while an expression is evaluated, and is cleared to null once
    /// evaluation returns. The functions registered with the engine read it, so they only work
    /// during GetExpressionScore.
    /// </summary>
    private CurveFitBase currentFit;
    private bool isExpressionInvariant;

    public Search(BestFitSearch bestFitSearch, ScoreMethod scoreMethod)
    {
      this.IsExpressionInvariant = true;
      this.bestFitSearch = bestFitSearch;
      this.scoreMethod = scoreMethod;
    }

    /// <summary>
    /// UpdateScoring writes through the bestFitSearch field, so that field must be assigned first,
    /// as it is on the line above.
    /// </summary>
    public Search(BestFitSearch bestFitSearch)
    {
      this.IsExpressionInvariant = true;
      this.bestFitSearch = bestFitSearch;
      this.scoreMethod = UpdateScoring(bestFitSearch);
    }

    // Returns the search settings, including Methods to iterate, and any weighting to be applied, if any
    public BestFitSearch Settings { get { return this.bestFitSearch; } }

    // Returns the ScoreMethod name trying the set method by name, and if not, from the given ScoreMethod 
    public string ScoreMethodName
    {
      get
      {
        // A non-empty name in the settings wins. With the single-argument constructor and an empty
        // ScoreMethod, the settings name has already been set to the RSquared name.
        return string.IsNullOrEmpty(bestFitSearch.ScoreMethodName) ? scoreMethod.ScoreMethodName : bestFitSearch.ScoreMethodName;
      }
    }

    /// <summary>
    /// An empty setting defaults to RSquared and records that name back into the settings. A string
    /// that exactly matches a measure name selects that measure. Any other string is treated as a
    /// score expression.
    /// </summary>
    private ScoreMethod UpdateScoring(BestFitSearch search)
    {
      if (string.IsNullOrEmpty(search.ScoreMethod))
      {
        var gmType = GoodnessMeasureType.RSquared;
        bestFitSearch.ScoreMethodName = GoodnessMeasure.TypeToString(gmType);
        return new ScoreMethod(gmType);
      }

      if (ParseScoreMethodTypeFromString(search.ScoreMethod, out GoodnessMeasureType gmt))
      {
        return new ScoreMethod(gmt);
      }

      return new ScoreMethod(search.ScoreMethod); // Expression
    }

    /// <summary>
    /// Compares against each enum value's string form with case-sensitive ordinal equality. When
    /// nothing matches, the out value is RSquared, but the false result tells the caller to ignore
    /// it.
    /// </summary>
    private static bool ParseScoreMethodTypeFromString(string s, out GoodnessMeasureType gmt)
    {
      foreach (var v in Enum.GetValues(typeof(GoodnessMeasureType)))
      {
        GoodnessMeasureType measure = (GoodnessMeasureType)v;
        if (s.Equals(GoodnessMeasure.TypeToString(measure)))
        {
          gmt = measure;
          return true;
        }
      }

      gmt = GoodnessMeasureType.RSquared;
      return false;
    }

    // Fits every method, keeps the successful fits and orders them by descending score.
    public IOrderedEnumerable<ScoredFitResult> Go(CurveFitData data, LogTransform.LogType xTransform = LogTransform.LogType.None, LogTransform.LogType yTransform = LogTransform.LogType.None)
    {
      IEnumerable<ScoredFitResult> col;

      // Fitting is weighted only when the weight list is non-empty.
      if (string.IsNullOrEmpty(bestFitSearch.WeightCSV))
      {
        col = Execute(data, xTransform, yTransform);
      }
      else
      {
        col = ExecuteWeighted(data, xTransform, yTransform);
      }

      // Failed fits are dropped before sorting. The sort is stable, so equal scores keep method
      // order: scores 0.9, 0.95 and 0.9 come out as 0.95, then the two 0.9 results in their
      // original order.
      return col.Where(c => c.FitResult.Success).OrderByDescending(c => c.Score);
    }

    private IEnumerable<ScoredFitResult> ExecuteWeighted(CurveFitData data, LogTransform.LogType xTransform, LogTransform.LogType yTransform)
    {
      // Each comma-separated entry is passed whole as the weights string for every method. For
      // example, "a,b" with three methods yields six results. Empty entries such as those in
      // "a,,b" are kept and passed as empty strings.
      foreach (var v in bestFitSearch.WeightCSV.Split(new char[] { ',' }))
      {
        foreach (var r in Execute(data, xTransform, yTransform, v))
        {
          yield return r;
        }
      }
    }

    private IEnumerable<ScoredFitResult> Execute(CurveFitData data, LogTransform.LogType xTransform, LogTransform.LogType yTransform, string weights = null)
    {
      // One result per method. The weights argument is null for an unweighted run.
      return bestFitSearch.Method
                .Select(method => CreateFit(method, data, xTransform, yTransform, weights));
    }

    private ScoredFitResult CreateFit(Method method, CurveFitData data, LogTransform.LogType xTransform, LogTransform.LogType yTransform, string weights = null)
    {
      // The expression-invariance flag also reaches the builder, so it affects how the fit is
      // created, not just how it is scored.
      FitResult currentResult = CurveFitBuilder.CreateCurveFit(method, data, this.IsExpressionInvariant, weights).Fit(xTransform, yTransform);
      double currentScore = CalculateScore(currentResult);

      return new ScoredFitResult(currentResult, currentScore, method);
    }

    private double CalculateScore(FitResult result)
    {
      switch (scoreMethod.Type)
      {
        case ScoreMethod.ScoreMethodType.GoodnessMeasure:
          return this.GetGoodnessMeasureScore(result.Fit);

        case ScoreMethod.ScoreMethodType.Expression:
          return this.GetExpressionScore(result.Fit);
      }

      // Reached only for a score method type that neither case handles.
      throw new NotSupportedException("Unsupported score method type.");
    }

    private double GetGoodnessMeasureScore(CurveFitBase currentResult)
    {
      // If the fit has no goodness measures, the null-conditional yields null, which scores 0.
      var gm = currentResult.GoodnessMeasures?.ByMeasure(this.scoreMethod.GoodnessMeasure);

      if (gm == null)
      {
        return 0;
      }

      // NaN and infinite values also score 0, so they sort as ordinary numbers instead of
      // disturbing the descending order.
      if (double.IsNaN(gm.Value) || double.IsInfinity(gm.Value))
      {
        return 0;
      }

      return gm.Value;
    }

    private double GetExpressionScore(CurveFitBase currentResult)
    {
      string expression = scoreMethod.Expression;
      double result_score;

      using (CalcQuickBase calcContext = new CalcQuickBase())
      {
        // The engine reads the argument separator from a static setting, so it is taken from the current culture.
        CalcEngine.ParseArgumentSeparator = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator[0];
        CalcEngine calc = calcContext.Engine;

        // Must be set before evaluation, because the functions registered below dereference it
        // when the engine invokes them.
        this.currentFit = currentResult;

        // Our curves and assay functions 
        var accuracyRatioResult = calc.AddFunction("accuracyratio", AccuracyRatio);
        var accuracyRatioLowResult = calc.AddFunction("accuracyratiolow", AccuracyRatioLow);
        var accuracyRatioHighResult = calc.AddFunction("accuracyratiohigh", AccuracyRatioHigh);
        var accuracyFactorResult = calc.AddFunction("accuracyfactor", AccuracyFactor);
        var accuracyFactorLowResult = calc.AddFunction("accuracyfactorlow", AccuracyFactorLow);
        var accuracyFactorHighResult = calc.AddFunction("accuracyfactorhigh", AccuracyFactorHigh);

        var diffResult = calc.AddFunction("diff", Diff);
        var diffLowResult = calc.AddFunction("difflow", DiffLow);
        var diffHighResult = calc.AddFunction("diffhigh", DiffHigh);

        if (currentResult.GoodnessMeasures != null)
        {
          foreach (var gm in currentResult.GoodnessMeasures)
          {
            // Each goodness measure becomes an engine variable named by its short name. Its value
            // is formatted in the current culture, matching the separator the engine was given.
            calcContext[gm.ShortName] = gm.Value.ToString(CultureInfo.CurrentCulture); 
          }

          // References to those short names in the expression are rewritten into square-bracketed
          // form.
          expression = UserDefinedEquation.ConvertReferencesToSquareBracketed(expression, currentResult.GoodnessMeasures.Select(c => c.ShortName));
        }

        if (IsExpressionInvariant)
        {
          // An invariant expression is translated into current-culture notation, the same culture
          // used for the engine separator and the variable values.
          expression = CultureTranslationHelpers.TranslateFromInvariantToCurrent(expression);
        }

        // A failed evaluation scores 0, and its error text is discarded. currentFit is cleared on
        // both return paths.
        if (calcContext.TryEvaluateExpression(expression, out string resultError, out result_score))
        {
          this.currentFit = null;
          return result_score;
        }

        this.currentFit = null;
        return 0;
      }
    }

    public bool IsExpressionInvariant
    {
      get
      {
        return this.isExpressionInvariant;
      }

      set
      {
        this.isExpressionInvariant = value;
      }
    }

    /// <summary>
    /// Diff, AccuracyRatio and AccuracyFactor take an x value. Their Low variants pass ascend as
    /// true and their High variants pass it as false when selecting an x by index.
    /// </summary>
    public string Diff(string args)
    {
      return IterateXAndCalculate(args, this.currentFit.CalculateDiff);
    }

    public string DiffLow(string args)
    {
      return IterateByXIndex(args, this.currentFit.CalculateDiff);
    }

    public string DiffHigh(string args)
    {
      return IterateByXIndex(args, this.currentFit.CalculateDiff, false);
    }

    public string AccuracyRatio(string args)
    {
      return IterateXAndCalculate(args, this.currentFit.CalculateAccuracyRatioNormalised);
    }

    public string AccuracyRatioLow(string args)
    {
      return IterateByXIndex(args, this.currentFit.CalculateAccuracyRatioNormalised);
    }

    public string AccuracyRatioHigh(string args)
    {
      return IterateByXIndex(args, this.currentFit.CalculateAccuracyRatioNormalised, false);
    }

    public string AccuracyFactor(string args)
    {
      return IterateXAndCalculate(args, this.currentFit.CalculateAccuracyFactor);
    }

    public string AccuracyFactorLow(string args)
    {
      return IterateByXIndex(args, this.currentFit.CalculateAccuracyFactor);
    }

    public string AccuracyFactorHigh(string args)
    {
      return IterateByXIndex(args, this.currentFit.CalculateAccuracyFactor, false);
    }

    private string IterateXAndCalculate(string args, Func<double, double> calculateFunction)
    {
      // Parses in the current culture, so in a culture with a comma decimal separator "2,5" means
      // 2.5. Text that cannot be parsed throws.
      double arg = double.Parse(args, CultureInfo.CurrentCulture);
      double result = calculateFunction(arg);
      return result.ToString(CultureInfo.CurrentCulture);
    }

    private string IterateByXIndex(string args, Func<double, double> calculateFunction, bool ascend = true)
    {
      int index = GetIndex(args);
      // The 1-based argument becomes a 0-based index, so difflow(3) evaluates the fit at
      // GetXByIndex(2, true).
      double result = calculateFunction(this.currentFit.GetXByIndex(index - 1, ascend)); //args is 1 based, but index will decrement it.
      return result.ToString(CultureInfo.CurrentCulture);
    }

    private static int GetIndex(string args)
    {
      // An empty argument selects index 1, which is passed on as 0.
      int index = 1; // For functions not explicitly passed;
      if (!string.IsNullOrEmpty(args))
      {
        // int.Parse uses the current culture. Non-integer text such as "1.5" throws rather than
        // rounding.
        index = int.Parse(args); // Does not handle non integer indices.
      }

      return index;
    }
  }
}
