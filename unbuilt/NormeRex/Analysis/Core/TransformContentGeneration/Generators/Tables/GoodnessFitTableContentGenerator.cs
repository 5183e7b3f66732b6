/*
 * Defines a two-column "Goodness Measures" fit table over the fitted result's goodness measures,
 * showing each measure's short name and value. Input counts as valid only when a fitted result
 * exists and has at least one goodness measure. NaN and infinite values are left out of the rows.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits.Data;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
  internal class GoodnessFitTableContentGenerator : FitTableContentGeneratorBase<GoodnessMeasure>
  {
    protected override string TableHeader => "Goodness Measures";

    public GoodnessFitTableContentGenerator(ITransformCurveFit transformCurveFit)
      : base(transformCurveFit)
    {
    }

    protected override bool IsInputDataValid()
    {
      // The null-conditional operator makes a missing FittedResult count as invalid rather than
      // throw.
      return this.TransformCurveFit.FittedResult?.GoodnessMeasures != null && this.TransformCurveFit.FittedResult.GoodnessMeasures.Any<GoodnessMeasure>();
    }

    protected override IEnumerable<IFitTableColumn<GoodnessMeasure>> EnumerateColumns()
    {
      yield return (IFitTableColumn<GoodnessMeasure>) new GoodnessFitTableContentGenerator.GoodnessMeasureFitTableColumn();
      yield return (IFitTableColumn<GoodnessMeasure>) new GoodnessFitTableContentGenerator.GoodnessValueFitTableColumn();
    }

    /// <summary>
    /// Lazily yields the measures in their stored order, skipping any whose value is NaN or
    /// positive or negative infinity.
    /// </summary>
    protected override IEnumerable<GoodnessMeasure> EnumerateResults()
    {
      foreach (GoodnessMeasure goodnessMeasure in (IEnumerable<GoodnessMeasure>) this.TransformCurveFit.FittedResult.GoodnessMeasures)
      {
        if (!double.IsNaN(goodnessMeasure.Value) && !double.IsInfinity(goodnessMeasure.Value))
          yield return goodnessMeasure;
      }
    }

    /// <summary>
    /// The text column showing each measure's short name.
    /// </summary>
    private class GoodnessMeasureFitTableColumn : FitTableStringColumnBase<GoodnessMeasure>
    {
      private const string GoodnessMeasuresHeader = "Goodness Measure";

      public override string Header => "Goodness Measure";

      protected override string GetData(GoodnessMeasure goodnessMeasure)
      {
        return goodnessMeasure.ShortName;
      }
    }

    /// <summary>
    /// The numeric column showing each measure's value.
    /// </summary>
    private class GoodnessValueFitTableColumn : FitTableDoubleColumnBase<GoodnessMeasure>
    {
      public override string Header => "Value";

      protected override double GetData(
        GoodnessMeasure goodnessMeasure)
      {
        return goodnessMeasure.Value;
      }
    }
  }
}
