/*
 * Builds curve fits by name. Create optionally sorts the data by x, then resolves the name either
 * to a user-defined compiled fit or to a registered type that is built by reflection. A weight
 * given as a string is first turned into a Weights object, with InfinityWeightResolution.None and
 * a factor of 1.0.
 */
using System;
using System.Collections.Generic;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.CurveFits.Fits.Compiled;
using NormeRex.CurveFits.Fits.CubicSpline;
using NormeRex.CurveFits.Fits.CubicSpline.AutoSmoothed;
using NormeRex.CurveFits.Fits.NonLinear;
using NormeRex.CurveFits.Fits.Polynomial;

namespace NormeRex.CurveFits;

public static class CurveFitFactory {
    /// <summary>
    /// Several entries map different spellings to the same type. Keys match exactly and
    /// case-sensitively. Each type is built by Activator with (data, weights), so it needs a
    /// constructor taking those two arguments.
    /// </summary>
    private static readonly Dictionary<string, Type> CurveFits =
        new() {
            { "Linear Regression" , typeof(LinearRegression) },
            { "LinearRegression" , typeof(LinearRegression) },
            
            { "Cubic Spline", typeof(CubicSplineNatural)},
            { "Natural Cubic Spline" , typeof(CubicSplineNatural)},
            
            { "PointToPoint", typeof(PointToPoint) },
            { "Point-to-Point", typeof(PointToPoint) },
            
            { "AutoSmoothedSpline", typeof(AutoSmoothedSpline) },
            { "Auto Smoothed Spline", typeof(AutoSmoothedSpline) },
            
            { "Akima Cubic Spline", typeof(CubicSplineAkima)},
            { "Smoothed Cubic Spline", typeof(CubicSplineSmoothing)},
            { "Smoothing Cubic Spline", typeof(CubicSplineSmoothing)},
            { "4PL", typeof(FourParameterLogistic)},
            { "5PL", typeof(FiveParameterLogistic)},
            { "Power", typeof(PowerCurve)},
            { "PowerCurveWithIntercept", typeof(PowerCurveWithIntercept)},
            { "BoilingCurve", typeof(BoilingCurve)},
            { "QuadraticRegression", typeof(QuadraticRegression)},
            { "Quadratic Regression", typeof(QuadraticRegression)},
            { "CubicRegression", typeof(CubicRegression)},
            { "Cubic Regression", typeof(CubicRegression)},
            { "PolynomialOrder4Regression", typeof(QuarticRegression)},
            { "QuarticRegression", typeof(QuarticRegression)},
            { "Quartic Regression", typeof(QuarticRegression)},
            { "PolynomialOrder5Regression", typeof(QuinticRegression)},
            { "QuinticRegression", typeof(QuinticRegression)},
            { "Quintic Regression", typeof(QuinticRegression)},
            { "MichaelisMenten", typeof(MichaelisMenten)},
            { "Michaelis-Menten", typeof(MichaelisMenten)},
            { "ExponentialDecay", typeof(ExponentialDecay)},
            { "FallingExponential", typeof(ExponentialDecay)},
            { "ExponentialHalfLife", typeof(ExponentialHalfLife)},
            { "ExponentialBasic", typeof(ExponentialBasic)},
            { "Exponential", typeof(Exponential)},
            { "LangmuirAdsorptionIsotherm", typeof(LangmuirAdsorptionIsotherm)},
            { "Gaussian", typeof(Gaussian)}
        };

    public static CurveFitBase Create(string fitName, string weight, CurveFitData data, bool sortData = true, string equationInverse = null) {
        // A null or empty weight string gives null weights instead of building a Weights object.
        var weights = string.IsNullOrEmpty(weight) ? null : new Weights(weight, InfinityWeightResolution.None, 1.0);
        return Create(fitName, weights, data, sortData, equationInverse);
    }

    public static CurveFitBase Create(string fitName, Weights weights, CurveFitData data, bool sortData = true, string equationInverse = null) {
        // Sorting is on by default, and the sorted result replaces the data passed to the fit.
        if (sortData) {
            data = data.SortByX();
        }
        return InternalCreate(fitName, data, weights, equationInverse);
    }

    private static CurveFitBase InternalCreate(string fitName, CurveFitData data, Weights weights, string equationInverse = null) {
        // The user-defined check comes before the table lookup, and equationInverse is used only
        // on this path. The whole fitName is parsed as JSON.
        if (fitName.StartsWith("{userdefined:")) {
            var expressions = UserDefinedExpressionFactory.CreateFromJson(fitName);
            return new UserDefinedCompiled(data, expressions, true, weights, equationInverse);
        }

        // An unknown name throws NotImplementedException whose message is the literal text
        // "fitName", not the name that was requested.
        if (!CurveFits.ContainsKey(fitName)) {
            throw new NotImplementedException(nameof(fitName));
        }

        var type = CurveFits[fitName];
        return (CurveFitBase)Activator.CreateInstance(type, data, weights);
    }
}
