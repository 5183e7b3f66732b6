/*
 * Builds the coefficients table with one row per fit parameter of TransformCurveFit.FittedResult.
 * It always shows the parameter name and value, adds an error column when any error is finite, and
 * adds a confidence-interval column when any interval was computed. The column checks and
 * EnumerateResults read FittedResult.FitParameters without null checks, so they assume what
 * IsInputDataValid tests: that the parameters exist and are non-empty.
 */
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits.Data;
using NormeRex.PlugIns.Fitting;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal class CoefficientsFitTableContentGenerator : FitTableContentGeneratorBase<FitParameter>
    {
        protected override string TableHeader => "Coefficients";

        public CoefficientsFitTableContentGenerator(ITransformCurveFit transformCurveFit) 
            : base(transformCurveFit)
        {
        }

        protected override bool IsInputDataValid()
        {
            return TransformCurveFit.FittedResult?.FitParameters != null
                   && TransformCurveFit.FittedResult.FitParameters.Any();
        }

        protected override IEnumerable<IFitTableColumn<FitParameter>> EnumerateColumns()
        {
            yield return new CoefficientFitTableStringColumn();
            yield return new CoefficientValueFitTableColumn();

            if (GetIsErrorColumnIncluded())
            {
                yield return new ErrorValueFitTableColumn();
            }
            
            if (GetIsConfidenceIntervalColumnIncluded())
            {
                yield return new ConfidenceIntervalFitTableColumn(TransformCurveFit.FitInfo.FitParameterConfidenceInterval);
            }
        }

        private bool GetIsErrorColumnIncluded()
        {
            // One finite error is enough to add the column. The other rows then show their NaN or
            // infinite values as they are.
            return TransformCurveFit.FittedResult.FitParameters
                .Any(x => !double.IsNaN(x.ErrorValue) && !double.IsInfinity(x.ErrorValue));
        }

        private bool GetIsConfidenceIntervalColumnIncluded()
        {
            // As with the error column, a single computed interval adds the column for every row.
            return TransformCurveFit.FittedResult.FitParameters
                .Any(x => x.ConfidenceInterval.IsComputed);
        }

        protected override IEnumerable<FitParameter> EnumerateResults()
        {
            return TransformCurveFit.FittedResult.FitParameters;
        }

        private class CoefficientFitTableStringColumn : FitTableStringColumnBase<FitParameter>
        {
            private const string CoefficientColumnHeader = "Coefficient";

            public override string Header => CoefficientColumnHeader;

            protected override string GetData(FitParameter fitParameter)
            {
                return fitParameter.Parameter;
            }
        }

        private class CoefficientValueFitTableColumn : FitTableDoubleColumnBase<FitParameter>
        {
            public override string Header => "Value";

            protected override double GetData(FitParameter fitParameter)
            {
                return fitParameter.Value;
            }
        }

        private class ErrorValueFitTableColumn : FitTableDoubleColumnBase<FitParameter>
        {
            public override string Header => "+/- Error";

            protected override double GetData(FitParameter fitParameter)
            {
                return fitParameter.ErrorValue;
            }
        }

        private class ConfidenceIntervalFitTableColumn : FitTableDoubleColumnBase<FitParameter>
        {
            public override string Header { get; }

            public ConfidenceIntervalFitTableColumn(double confidenceInterval)
            {
                // The "%" format multiplies by 100, so 0.95 gives "+/- CI (95%)" and 0.975 gives
                // "+/- CI (97.5%)".
                Header = $"+/- CI ({confidenceInterval:#0.##%})";
            }

            protected override double GetData(FitParameter fitParameter)
            {
                // Shows the upper half-width: with a center of 2.0 and an upper bound of 2.3, the
                // cell holds 0.3.
                return fitParameter.ConfidenceInterval.UpperBound - fitParameter.ConfidenceInterval.Center;
            }
        }
    }
}
