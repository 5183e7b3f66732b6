/*
 * Builds the coefficients table of a curve fit report, one row per fitted parameter. Name and
 * value columns always appear. An error column is added when any parameter has a finite error, and
 * a confidence-interval column is added when any parameter's interval was computed.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits.Data;
using NormeRex.PlugIns.Fitting;

namespace Charting
{
  class CoefficientTable : CurveFitTableReport<FitParameter>
  {
    public CoefficientTable(ITransformCurveFit transformCurveFit)
      : base(transformCurveFit)
    {
    }

    protected override string TableHeader
    {
      get { return "Coefficients"; }
    }

    protected override bool IsReportEnabled()
    {
      // The report is enabled only when a fitted result exists, its parameter list is non-null and
      // the list has at least one entry.
      TransformCurveFitResult fittedResult = TransformCurveFit.FittedResult;
      if (fittedResult?.FitParameters != null)
      {
        return TransformCurveFit.FittedResult.FitParameters.Any();
      }

      return false;
    }


    protected override IEnumerable<IFitTableColumn<FitParameter>> GetColumns()
    {
      yield return new CoefficientNameColumn();
      yield return new ValueColumn();

      //If has error values
      if (HasErrorValues())
      {
        yield return new ErrorColumn();
      }

      //If has confidence intervals
      if (HasConfidenceIntervals())
      {
        yield return new ConfidenceIntervalColumn(TransformCurveFit.FitInfo.FitParameterConfidenceInterval);
      }
    }

    /// <summary>
    /// These helpers and GetItems need FittedResult and its FitParameters to be non-null, which are
    /// the same conditions that IsReportEnabled checks.
    /// </summary>
    private bool HasErrorValues()
    {
      // NaN and infinities count as missing errors. One finite value is enough to show the column,
      // and the other parameters' cells still show their raw values.
      return TransformCurveFit.FittedResult.FitParameters.Any(fp => !double.IsNaN(fp.ErrorValue) && !double.IsInfinity(fp.ErrorValue));
    }

    private bool HasConfidenceIntervals()
    {
      return TransformCurveFit.FittedResult.FitParameters.Any(fp => fp.ConfidenceInterval.IsComputed);
    }

    protected override IEnumerable<FitParameter> GetItems()
    {
      return TransformCurveFit.FittedResult.FitParameters;
    }

    private class CoefficientNameColumn : FitTableStringColumnBase<FitParameter>
    {
      private const string PARAMETER = "Coefficient";

      public override string Header
      {
        get { return PARAMETER; }
      }

      protected override string GetData(FitParameter fitParameter)
      {
        return fitParameter.Parameter;
      }
    }

    private class ValueColumn : FitTableDoubleColumnBase<FitParameter>
    {
      public override string Header
      {
        get { return "Value"; }
      }

      protected override double GetData(FitParameter fitParameter)
      {
        return fitParameter.Value;
      }
    }

    private class ErrorColumn : FitTableDoubleColumnBase<FitParameter>
    {
      public override string Header
      {
        get { return "+/- Error"; }
      }

      protected override double GetData(FitParameter fitParameter)
      {
        return fitParameter.ErrorValue;
      }
    }

    private class ConfidenceIntervalColumn : FitTableDoubleColumnBase<FitParameter>
    {
      private readonly string _header;

      public ConfidenceIntervalColumn(double ciPercentage)
      {
        // The percent format scales the fraction by 100 and keeps up to two decimals, so 0.95
        // gives "+/- CI (95%)" and 0.975 gives "+/- CI (97.5%)".
        _header = $"+/- CI ({ciPercentage:#0.##%})";
      }

      public override string Header
      {
        get { return _header; }
      }

      protected override double GetData(FitParameter fitParameter)
      {
        // The cell shows the half-width of the interval as the upper bound minus the center, so a
        // center of 2.0 and an upper bound of 2.3 give 0.3.
        return fitParameter.ConfidenceInterval.UpperBound - fitParameter.ConfidenceInterval.Center;
      }
    }
  }
}
