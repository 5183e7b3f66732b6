using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using NormeRex.CurveFits;
using NormeRex.CurveFits.BestFit;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Utility;
using Xunit;

namespace NormeRex.Tests
{
    // Standard curves and unknowns through the curve-fit factory, best-fit search, and expressions through the
    // expression compiler.
    public class CurveFitTests
    {
        public CurveFitTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        private static CurveFitData Data(Func<double, double> curve, params double[] xs)
        {
            return new CurveFitData(xs.Select(x => new CurveFitData.CurveFitDataPoint(x, curve(x))));
        }

        private static double FourPL(double x)
        {
            return 0.1 + (2.0 - 0.1) / (1 + Math.Pow(x / 50.0, -1.2));
        }

        private static readonly double[] Concentrations = { 1, 3, 10, 30, 100, 300, 1000 };

        [Fact]
        public void LinearFitInterpolatesUnknowns()
        {
            var fit = CurveFitFactory.Create("Linear Regression", "", Data(x => 2 * x + 1, 1, 2, 3, 4, 5));
            Assert.True(fit.Fit().Success);
            Assert.Equal(2.0, fit.FitParameters.First(p => p.Parameter == "m").Value, 6);
            Assert.Equal(3.5, fit.CalculateX(8.0).Result, 6);
            Assert.Equal(1.0, fit.GoodnessMeasures.ByMeasure(GoodnessMeasureType.RSquared).Value, 6);
        }

        [Fact]
        public void FourParameterLogisticFitConvergesAndInvertsForUnknowns()
        {
            var fit = CurveFitFactory.Create("4PL", "", Data(FourPL, Concentrations));
            var result = fit.Fit();
            Assert.True(result.Success, result.ErrorMessage);
            Assert.Equal(50.0, fit.FitParameters.First(p => p.Parameter == "c").Value, 2);
            Assert.Equal(FourPL(70), fit.CalculateY(70).Result, 4);
            Assert.Equal(70.0, fit.CalculateX(FourPL(70)).Result, 2);
        }

        [Fact]
        public void NaturalSplinePassesThroughStandardsAndInvertsBetweenThem()
        {
            var fit = CurveFitFactory.Create("Natural Cubic Spline", "", Data(x => x * x, 1, 2, 3, 4, 5, 6));
            Assert.True(fit.Fit().Success);
            Assert.Equal(16.0, fit.CalculateY(4).Result, 6);
            Assert.Equal(4.0, fit.CalculateX(16).Result, 3);
        }

        [Fact]
        public void PointToPointInvertsASteepSegmentAtHighConcentrations()
        {
            // Near 9500 neighbouring doubles lie about 2e-12 apart, wider than the bisection's 1e-12 tolerance.
            var fit = CurveFitFactory.Create("Point-to-Point", "", Data(x => (x - 9000) * 1000, 9000, 10000));
            Assert.True(fit.Fit().Success);
            Assert.Equal(9500.0003, fit.CalculateX(500000.3).Result, 4);
        }

        [Fact]
        public void BoilingCurveFitsBothTermsOfItsExponent()
        {
            Func<double, double> curve = x => Math.Exp(-0.3 * x + 0.05 * x * x) - 1;
            var fit = CurveFitFactory.Create("BoilingCurve", "", Data(curve, 0.5, 1, 1.5, 2, 2.5, 3, 3.5, 4, 4.5, 5));
            Assert.True(fit.Fit().Success);
            Assert.Equal(curve(2), fit.CalculateY(2).Result, 4);
        }

        [Fact]
        public void UserDefinedEquationFitsFromItsEstimates()
        {
            // The equation is compiled by the expression compiler; the estimates are evaluated by the formula engine.
            var name = "{userdefined:{'Estimates':[{'Name':'a','Expression':'slope'},{'Name':'b','Expression':'intercept'}],'Expression':'a*x^2+b'}}";
            var fit = CurveFitFactory.Create(name, "", Data(x => 0.5 * x * x + 3, 1, 2, 3, 4, 5, 6));
            var result = fit.Fit();
            Assert.True(result.Success, result.ErrorMessage);
            Assert.Equal(0.5, fit.FitParameters.First(p => p.Parameter == "a").Value, 4);
            Assert.Equal(4.0, fit.CalculateX(11.0).Result, 3);
        }

        [Fact]
        public void UnknownFitNameIsRefused()
        {
            Assert.Throws<NotImplementedException>(() => CurveFitFactory.Create("NoSuchFit", "", Data(x => x, 1, 2, 3)));
        }

        [Fact]
        public void BestFitSearchRanksTheGeneratingCurveFirst()
        {
            var xml = "<BestFitSearch xmlns=\"http://www.normerex.com/bestfitsearch\">"
                + "<Method FactoryName=\"LinearRegression\" /><Method FactoryName=\"QuadraticRegression\" /><Method FactoryName=\"4PL\" />"
                + "</BestFitSearch>";
            var search = SearchFactory.CreateSearchFromXml(xml);
            var results = search.Go(Data(FourPL, Concentrations)).ToList();
            Assert.Equal(3, results.Count);
            Assert.Equal("4PL", results[0].Method.FactoryName);
            Assert.True(results[0].Score > results[1].Score);
        }

        [Fact]
        public void BestFitSearchScoresByExpressionOverGoodnessMeasures()
        {
            var search = new Search(new BestFitSearch
            {
                Method = new[] { new Method { FactoryName = "LinearRegression" }, new Method { FactoryName = "4PL" } },
                ScoreMethod = "1-R²",
            });
            var results = search.Go(Data(FourPL, Concentrations)).ToList();
            Assert.Equal("LinearRegression", results[0].Method.FactoryName);

            // Goodness measures inside parentheses are read as well.
            search = new Search(new BestFitSearch { Method = search.Settings.Method, ScoreMethod = "(R²+aR²)/2" });
            results = search.Go(Data(FourPL, Concentrations)).ToList();
            Assert.Equal("4PL", results[0].Method.FactoryName);
            Assert.True(results[0].Score > 0.99);
        }

        [Fact]
        public void ExpressionCompilerEvaluatesFunctionsAndPrecedence()
        {
            var error = UserDefinedEquation.Compile("a*x^2+sqrt(b)-max(1,2,3)", out var func, out var names);
            Assert.Null(error);
            var values = names.Select(n => n == "a" ? 2.0 : n == "x" ? 3.0 : 16.0).ToArray();
            Assert.Equal(2 * 9 + 4 - 3, func(values), 10);
        }

        [Fact]
        public void ExpressionErrorsAreReported()
        {
            Assert.NotNull(UserDefinedEquation.Compile("a*(x+1", out _, out _));
            Assert.Equal("", UserDefinedEquation.SyntaxCheck("a/(b-c)*x"));
            Assert.Equal("Missing x term.", UserDefinedEquation.SyntaxCheck("a+b"));
            Assert.Equal("Invalid expression.", UserDefinedEquation.SyntaxCheck("a*x+foo(b)"));
        }
    }
}
