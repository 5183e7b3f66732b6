using System;
using System.Collections.Generic;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.CurveFits.Fits.Compiled;
using NormeRex.CurveFits.Fits.Legacy;

namespace NormeRex.CurveFits;

/// <summary>
/// Maps fit names to fit types. Several names are aliases for the same type, so spaced and unspaced
/// forms both resolve. Keys are case-sensitive.
/// </summary>
public static class CurveFitFactory {
    private static readonly Dictionary<string, Type> CurveFits =
        new() {
            { "Linear Regression" , typeof(LinearRegressionCompiled) },
            { "LinearRegression" , typeof(LinearRegressionCompiled) },
            
            { "Cubic Spline", typeof(CubicSplineNaturalCompiled)},
            { "Natural Cubic Spline" , typeof(CubicSplineNaturalCompiled)},
            
            { "PointToPoint", typeof(PointToPointInterpolatorCompiled) },
            { "Point-to-Point", typeof(PointToPointInterpolatorCompiled) },
            
            { "AutoSmoothedSpline", typeof(AutoSmoothedCubicSplineCompiled) },
            { "Auto Smoothed Spline", typeof(AutoSmoothedCubicSplineCompiled) },
            
            { "Akima Cubic Spline", typeof(CubicSplineAkimaCompiled)},
            { "Smoothed Cubic Spline", typeof(CubicSplineSmoothedCompiled)},
            { "Smoothing Cubic Spline", typeof(CubicSplineSmoothedCompiled)},
            { "4PL", typeof(FourPL)},
            { "5PL", typeof(FivePL)},
            { "Power", typeof(PowerCompiled)},
            { "PowerCurveWithIntercept", typeof(PowerCurveWithIntercept)},
            { "BoilingCurve", typeof(BoilingCurveCompiled)},
            { "QuadraticRegression", typeof(QuadraticRegressionCompiled)},
            { "Quadratic Regression", typeof(QuadraticRegressionCompiled)},
            { "CubicRegression", typeof(CubicRegressionCompiled)},
            { "Cubic Regression", typeof(CubicRegressionCompiled)},
            { "PolynomialOrder4Regression", typeof(PolynomialOrder4RegressionCompiled)},
            { "QuarticRegression", typeof(PolynomialOrder4RegressionCompiled)},
            { "Quartic Regression", typeof(PolynomialOrder4RegressionCompiled)},
            { "PolynomialOrder5Regression", typeof(PolynomialOrder5RegressionCompiled)},
            { "QuinticRegression", typeof(PolynomialOrder5RegressionCompiled)},
            { "Quintic Regression", typeof(PolynomialOrder5RegressionCompiled)},
            { "MichaelisMenten", typeof(MichaelisMentenCompiled)},
            { "Michaelis-Menten", typeof(MichaelisMentenCompiled)},
            { "ExponentialDecay", typeof(ExponentialDecayCompiled)},
            { "FallingExponential", typeof(ExponentialDecayCompiled)},
            { "ExponentialHalfLife", typeof(ExponentialHalfLife)},
            { "ExponentialBasic", typeof(ExponentialBasic)},
            { "Exponential", typeof(ExponentialCompiled)},
            { "LangmuirAdsorptionIsotherm", typeof(LangmuirCompiled)},
            { "Gaussian", typeof(GaussianCompiled)}
        };

    /// <summary>
    /// An empty or null weight string means the fit uses default Weights.
    /// </summary>
    public static CurveFitBase Create(string fitName, string weight, CurveFitData data, bool sortData = true, string equationInverse = null) {
        var weights = string.IsNullOrEmpty(weight) ? null : new Weights(weight, InfinityWeightResolution.None, 1.0);
        return Create(fitName, weights, data, sortData, equationInverse);
    }

    public static CurveFitBase Create(string fitName, Weights weights, CurveFitData data, bool sortData = true, string equationInverse = null) {
        // Sorting is on by default. Pass false only when the data is already in x order.
        if (sortData) {
            data = data.SortByX();
        }
        return InternalCreate(fitName, data, weights, equationInverse);
    }

    private static CurveFitBase InternalCreate(string fitName, CurveFitData data, Weights weights, string equationInverse = null) {
        // A name in this JSON form builds a user-defined fit; equationInverse is used only on this
        // path and ignored for named fits.
        if (fitName.StartsWith("{userdefined:")) {
            var expressions = UserDefinedExpressionFactory.CreateFromJson(fitName);
            return new UserDefinedCompiled(data, expressions, true, weights, equationInverse);
        }

        // Unknown names throw NotImplementedException whose message is just the parameter name,
        // not the value.
        if (!CurveFits.ContainsKey(fitName)) {
            throw new NotImplementedException(nameof(fitName));
        }

        var type = CurveFits[fitName];
        // Every mapped type needs a public constructor taking (CurveFitData, Weights), or creation
        // fails at runtime.
        return (CurveFitBase)Activator.CreateInstance(type, data, weights);
    }
}
