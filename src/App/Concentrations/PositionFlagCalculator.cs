/*
 * Produces one result per layout position of a sample, either a failure carrying the output flag
 * label or a value predicted through the curve fit. EvaluateSample reads the sample's positions
 * from the shared context and keeps as data positions those whose input state is NotFlagged. Every
 * other position gets the same failure result. The data positions are predicted either one by one
 * from their own first input value, or together from the average of their values. Each value
 * passes through the out-of-range evaluator, then the curve fit, then the custom flag label
 * evaluator.
 */
namespace App.Concentrations
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using NormeRex;
  using NormeRex.Data;
  using NormeRex.Data.Helpers;
  using NormeRex.Data.Layout;
  using NormeRex.Data.Pmc;
  using NormeRex.Data.Xml;
  using NormeRex.PlugIns.CalculationLogging;
  using NormeRex.CurveFits.Data;
  using NormeRex.Analysis.Transforms;

  internal class PositionFlagCalculator
  {
    #region Constructors
    /// <summary>
    /// Requires all three collaborators; any null argument throws ArgumentNullException before any
    /// field is set.
    /// </summary>
    public PositionFlagCalculator(ICustomFlagEvaluator outOfRangeEvaluator, ICustomFlagLabelsEvaluator customFlagLabelEvaluator, ICurveFitInputs context)
    {

      if (outOfRangeEvaluator == null)
      {
        throw new ArgumentNullException("outOfRangeEvaluator");
      }
      this.OutOfRangeEvaluator = outOfRangeEvaluator;
      this.CustomFlagLabelEvaluator = customFlagLabelEvaluator ?? throw new ArgumentNullException("customFlagLabelEvaluator");
      this.Context = context ?? throw new ArgumentNullException("context");
    }

    #endregion Constructors

    #region Public Methods

    public IEnumerable<IndexedItem<ComputeResult>> EvaluateSample(LayoutDetails.SampleInfo sample, ICalculationLoggerBase logger)
    {
      if (logger == null)
      {
        throw new ArgumentNullException("logger");
      }

      var positions = this.GetPositionIndexes(sample);

      // A sample with no positions yields an empty result without writing anything to the logger.
      if (positions == null || !positions.Any())
      {
        return Enumerable.Empty<IndexedItem<ComputeResult>>();
      }

      var positionsWithData = this.GetPositionIndexesWithData(positions, logger);

      var results = new List<IndexedItem<ComputeResult>>();

      // Materialised so it can be counted and added without repeating the set difference.
      var positionsWithNoData = this.CalculateResults(positions, positionsWithData).ToArray();

      // When no position has data, the failures are returned directly and the curve fit is never
      // touched; for example three positions all flagged give three failures.
      if (positionsWithNoData.Count() == positions.Count)
      {
        return positionsWithNoData;
      }

      results.AddRange(positionsWithNoData);

      // Results are not in layout order: failures come first, then the predicted positions, whose
      // lazy sequence is enumerated here.
      results.AddRange(this.CalculateResultsForPositionsWithData(positionsWithData, logger));

      var x = logger.Write("Sample evaluated");
      return results;
    }

    #endregion Public Methods

    #region Private Properties

    private ICustomFlagEvaluator OutOfRangeEvaluator { get; }

    private ICustomFlagLabelsEvaluator CustomFlagLabelEvaluator { get; }

    private ICurveFitInputs Context { get; }

    #endregion Private Properties

    #region Private Methods

    private IReadOnlyList<int> GetPositionIndexes(LayoutDetails.SampleInfo sample) => this.Context.Layout.Positions(this.Context.ZContainerIndex, sample).ToList();

    private IReadOnlyList<int> GetPositionIndexesWithData(IReadOnlyList<int> positions, ICalculationLoggerBase logger)
    {
      // Only the NotFlagged state counts as usable data; any other state sends the position to the
      // failure path.
      var positionsWithData = positions.Where(index => this.Context.InputMatrix[index].GetPositionDataState()
          == PositionDataState.NotFlagged).ToArray();

      this.LogPositions(positionsWithData, logger);

      return positionsWithData;
    }

    private void LogPositions(IReadOnlyList<int> positionsWithData, ICalculationLoggerBase logger)
    {
      var positionCallouts = positionsWithData.Select(index => this.Context.Layout.GetPositionId(index)).ToList();
      var positionCalloutString = string.Join(", ", positionCallouts);
      var notNullPositions = !string.IsNullOrEmpty(positionCalloutString);
      // An empty join means no position had data, so "N/A" is logged instead of a blank list.
      _ = logger.Write("Positions: " + (notNullPositions ? positionCalloutString : "N/A"));
    }

    private IEnumerable<IndexedItem<ComputeResult>> CalculateResults(IReadOnlyList<int> positions, IReadOnlyList<int> positionsWithData)
    {
      // Except is a set difference, so the result holds distinct indexes present in positions but
      // absent from the data list.
      var positionsWithoutData = positions.Except(positionsWithData).ToList();

      if (!positionsWithoutData.Any())
      {
        return Enumerable.Empty<IndexedItem<ComputeResult>>();
      }

      var result = ExpressionHelper.TranslateFromCurrentToInvariant(this.Context.OutputMatrix.FlagLabel);

      // One failure instance, built from the invariant form of the output flag label, is shared by
      // every position without data.
      var r = ComputeResult.Failure(result);

      return positionsWithoutData.Select(index => new IndexedItem<ComputeResult>(index, r));
    }

    private IEnumerable<IndexedItem<ComputeResult>> CalculateResultsForPositionsWithData(IReadOnlyList<int> positionsWithData, ICalculationLoggerBase logger)
    {
      // Only the Average setting pools values across positions; every other setting predicts each
      // position separately.
      if (this.Context.CalculateFrom == CurveFitCalculateFrom.Average)
      {
        return this.CalculateResultsForPositionsWithDataFromValues(positionsWithData, logger);
      }
      return this.CalculateResultsForPositionsWithDataFromZValues(positionsWithData, logger);
    }

    private IEnumerable<IndexedItem<ComputeResult>> CalculateResultsForPositionsWithDataFromZValues(IReadOnlyList<int> positionsWithData, ICalculationLoggerBase logger)
    {
      foreach (var index in positionsWithData)
      {
        // Uses just the first input value of the position, and First throws if that position holds
        // no values.
        var zValue = this.Context.InputMatrix[index].First().Value;
        yield return new IndexedItem<ComputeResult>(index, this.CalculateResult(zValue, logger));
      }
    }

    private IEnumerable<IndexedItem<ComputeResult>> CalculateResultsForPositionsWithDataFromValues(IReadOnlyList<int> positionsWithData, ICalculationLoggerBase logger)
    {
      var values = this.Context.InputMatrix.GetValuesByPositions(positionsWithData, false).ToList();
      logger.Write("Values: " + string.Join(", ", values));
      // For values 2.0 and 4.0 the average is 3.0, and every data position receives the single
      // result computed from 3.0.
      var average = values.Average();
      logger.Write($"Values average: {average}");
      var result = this.CalculateResult(average, logger);
      foreach (var index in positionsWithData)
      {
        yield return new IndexedItem<ComputeResult>(index, result);
      }
    }

    private ComputeResult CalculateResult(double value, ICalculationLoggerBase logger)
    {
      PredictResult predictResult = null;
      // A flagged value with a numeric replacement becomes a success that skips the curve fit,
      // while a non-numeric flag returns a failure at once and skips the custom label evaluator
      // too.
      if (this.OutOfRangeEvaluator.IsFlagged(value, logger, out EvaluationResult outOfRangeResult))
      {
        if (outOfRangeResult.IsNumericResult)
        {
          predictResult = PredictResult.CreateSuccess(outOfRangeResult.NumericResult);
        }
        else
        {
          return ComputeResult.Failure(outOfRangeResult.Result);
        }
      }

      if (predictResult == null)
      {
        predictResult = this.CalculatePrediction(value, logger);
      }
      // ReSharper disable once PossibleNullReferenceException
      //calculation value flagging
      var flagValue = this.CustomFlagLabelEvaluator.IsFlagged(value, predictResult, logger, out var customFlagLabelResult);
      // On failure the custom label takes precedence, falling back to the invariant output flag
      // label when the evaluator gave none.
      return predictResult.Success
        ? ComputeResult.Success(predictResult.Result, flagValue, customFlagLabelResult)
        : ComputeResult.Failure(customFlagLabelResult ?? ExpressionHelper.TranslateFromCurrentToInvariant(this.Context.OutputMatrix.FlagLabel));
    }

    private PredictResult CalculatePrediction(double value, ICalculationLoggerBase logger)
    {
      // Response input is mapped back through the inverse, CalculateX; any other setting evaluates
      // the curve forward with CalculateY.
      var prediction = this.Context.PredictInput == GeneralCurveFitSettingsPredictInput.Response
          ? this.Context.TransformCurveFit.CalculateX(value)
          : this.Context.TransformCurveFit.CalculateY(value);

      if (prediction.Success)
      {
        // A successful but NaN prediction is turned into a failure so that the position is flagged
        // rather than reported as a number.
        if (double.IsNaN(prediction.Result))
          prediction = PredictResult.CreateFail("The function could not be evaluated at this point.");
      }

      this.WritePredictionToLog(value, prediction, logger);

      return prediction;
    }

    private void WritePredictionToLog(double value, PredictResult prediction, ICalculationLoggerBase logger)
    {
      if (prediction.Success)
      {
        var x = logger.Write($"Input value = {value}, calculated result = {prediction.Result}");
      }
      else
      {
        // Failed predictions are logged at Error level, while successes are logged with both input
        // and result.
        logger.Write("Calculation failed. Output position is flagged", CalculationLogLevel.Error);
      }
    }

    #endregion Private Methods
  }
}
