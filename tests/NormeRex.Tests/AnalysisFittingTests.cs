namespace NormeRex.Tests
{
    using System;
    using System.Linq;
    using NormeRex.Analysis.Fitting;
    using NormeRex.CurveFits.Data;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Fitting;
    using Xunit;

    public class AnalysisFittingTests
    {
        private static double FourPL(double x)
        {
            return 0.1 + (2.0 - 0.1) / (1 + Math.Pow(x / 50.0, -1.2));
        }

        private static CurveFitData Data(Func<double, double> curve, params double[] xs)
        {
            return new CurveFitData(xs.Select(x => new CurveFitData.CurveFitDataPoint(x, curve(x))));
        }

        // A transform's curve fit as TransformCurveFitFactory builds it: fit information for a built-in method named as
        // FitHelper names it, the step's settings, then fit and interpolate an unknown's concentration.
        [Fact]
        public void FitsTransformCurveFromFitInfoAndInterpolates()
        {
            var fitInfo = new FitInfo
            {
                FitMethodString = FitHelper.GetFitBaseQualifiedName(FitMethod.Item4PL),
                UsedFitMethod = FitMethod.Item4PL,
                WeightMethodStr = FitHelper.GetWeightMethodString(CurveFitWeightMethod.None),
                FitParameterConfidenceInterval = 0.95
            };
            var fit = new TransformCurveFit(Data(FourPL, 1, 3, 10, 30, 100, 300, 1000), fitInfo, new GeneralCurveFitSettings());

            fit.Fit();

            Assert.True(fit.FittedResult.IsSuccess, fit.FittedResult.ErrorMessage);
            Assert.True(fit.IsConstraintsSupported());
            Assert.Equal(70.0, fit.CalculateX(FourPL(70)).Result, 2);
        }

        // Coefficient constraints are for nonlinear fits only: a linear regression refuses them.
        [Fact]
        public void LinearFitRefusesConstraints()
        {
            var fit = new TransformCurveFit(Data(x => 2 * x + 1, 1, 2, 3, 4, 5), FitHelper.GetFitBaseQualifiedName(FitMethod.LinearRegression));

            Assert.False(fit.IsConstraintsSupported());
            Assert.Throws<NotSupportedException>(() => fit.SetFixedConstraint("a", 1));
        }
    }
}
