/*
 * Turns fit names into configured CurveFitBase instances. Create optionally sorts the data by X,
 * builds the fit through CreateFit and sets WeightMethod only when a weight string is given.
 * CreateAll sorts once and builds one fit per name from GetAllUniqueCurveFitNames without sorting
 * again. CreateFit recognises names starting with "{userdefined:", whose whole text goes to the
 * JSON expression factory, and the fixed names in the constants below, several of which are
 * aliases for the same fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CurveFits.Data;
using CurveFits.Fits.NonLinear;

namespace CurveFits
{
    public class CurveFitFactory
    {
        /// <summary>
        /// Names accepted by CreateFit. Where a fit has two or three constants, each is an alias
        /// that builds the same fit.
        /// </summary>
        const string LinearRegression = "Linear Regression";
        const string CubicSpline1 = "Cubic Spline";
        const string CubicSpline2 = "Natural Cubic Spline";
        const string PointToPoint1 = "PointToPoint";
        const string PointToPoint2 = "Point-to-Point";
        const string AutoSmoothedSpline1 = "AutoSmoothedSpline";
        const string AutoSmoothedSpline2 = "Auto Smoothed Spline";
        const string AkimaCubicSpline = "Akima Cubic Spline";
        const string SmoothedCubicSpline = "Smoothed Cubic Spline";
        const string SmoothingCubicSpline = "Smoothing Cubic Spline";
        const string FourPl = "4PL";
        const string FivePl = "5PL";
        const string Power = "Power";
        const string PowerCurveWithIntercept = "PowerCurveWithIntercept";
        const string BoilingCurve = "BoilingCurve";
        const string Quadraticregression1 = "QuadraticRegression";
        const string Quadraticregression2 = "Quadratic Regression";
        const string CubicRegression1 = "CubicRegression";
        const string CubicRegression2 = "Cubic Regression";
        const string PolynomialOrder4Regression = "PolynomialOrder4Regression";
        const string PolynomialOrder5Regression = "PolynomialOrder5Regression";
        const string QuarticRegression1 = "QuarticRegression";
        const string QuarticRegression2 = "Quartic Regression";
        const string QuinticRegression1 = "QuinticRegression";
        const string QuinticRegression2 = "Quintic Regression";
        const string MichaelisMenten1 = "MichaelisMenten";
        const string MichaelisMenten2 = "Michaelis-Menten";
        const string ExponentialDecay1 = "ExponentialDecay";
        const string ExponentialDecay2 = "FallingExponential";
        const string ExponentialHalfLife = "ExponentialHalfLife";
        const string ExponentialBasic = "ExponentialBasic";
        const string Exponential = "Exponential";
        const string LangmuirAdsorptionIsotherm = "LangmuirAdsorptionIsotherm";
        const string Gaussian = "Gaussian";
        

        public static IEnumerable<CurveFitBase> CreateAll(string weight, CurveFitData data)
        {
            //CAUTION! make sure data is sorted
            data = data.SortByX();
            
            // CreateAll is not an iterator, so sorting happens at the call. The Select is
            // deferred, though, so each enumeration of the result constructs a new set of fit
            // objects from the one sorted copy, which is why per-fit sorting is turned off.
            return GetAllUniqueCurveFitNames().Select(fitName => Create(fitName, weight, data, false));
        }

        public static CurveFitBase Create(string fitName, string weight, CurveFitData data, bool sortData = true)
        {
            // SortByX returns a new list, so the caller's data is not reordered. Pass sortData
            // false only when the points are already in ascending X.
            if(sortData) data = data.SortByX();
            
            var fit = CreateFit(fitName, data);

            // A null or empty weight leaves WeightMethod as construction left it.
            if (!string.IsNullOrEmpty(weight))
            {
                fit.WeightMethod = weight;
            }
            return fit;
        }

        static CurveFitBase CreateFit(string fitName, CurveFitData data)
        {
            CurveFitBase fit;

            // StartsWith here is culture-sensitive and nothing is trimmed, so a user-defined name
            // must begin with exactly this prefix. The full string, prefix included, is what
            // reaches the JSON parser.
            if(fitName.StartsWith("{userdefined:"))
            {
                fit = new UserDefined(data, UserDefinedExpressionFactory.CreateFromJson(fitName));
            }
            else
            {
                // A switch on a string compares ordinally and case-sensitively, so "linear
                // regression" does not match and falls through to the default.
                switch (fitName)
                {
                    case LinearRegression:
                        fit = new LinearRegression(data);
                        break;
                    case CubicSpline1:
                    case CubicSpline2:
                        fit = new Fits.CubicSpline.CubicSplineNatural(data);
                        break;
                    case PointToPoint1:
                    case PointToPoint2:
                        fit = new PointToPoint(data);
                        break;
                    case AutoSmoothedSpline1:
                    case AutoSmoothedSpline2:
                        fit = new Fits.CubicSpline.AutoSmoothed.AutoSmoothedSpline(data);
                        break;
                    case AkimaCubicSpline:
                        fit = new Fits.CubicSpline.CubicSplineAkima(data);
                        break;
                    case SmoothedCubicSpline:
                        // The Smoothed and Smoothing names build the same smoothing spline with
                        // the same 0.9 argument.
                        fit = new Fits.CubicSpline.CubicSplineSmoothing(data, 0.9);
                        break;
                    case SmoothingCubicSpline:
                        fit = new Fits.CubicSpline.CubicSplineSmoothing(data, 0.9);
                        break;
                    case FourPl:
                        fit = new Fits.NonLinear.FourParameterLogistic(data);
                        break;
                    case FivePl:
                        fit = new FiveParameterLogistic(data);
                        break;
                    case Power:
                        fit = new PowerCurve(data);
                        break;
                    case PowerCurveWithIntercept:
                        fit = new PowerCurveWithIntercept(data);
                        break;
                    case BoilingCurve:
                        fit = new BoilingCurve(data);
                        break;
                    case Quadraticregression1:
                    case Quadraticregression2:
                        fit = new QuadraticRegression(data);
                        break;
                    case CubicRegression1:
                    case CubicRegression2:
                        fit = new CubicRegression(data);
                        break;
                    case PolynomialOrder4Regression:
                    case QuarticRegression1:
                    case QuarticRegression2:
                        // The quartic and quintic names share PolynomialRegression and differ only
                        // in the order argument, 4 or 5.
                        fit = new PolynomialRegression(data, 4);
                        break;
                    case PolynomialOrder5Regression:
                    case QuinticRegression1:
                    case QuinticRegression2:
                        fit = new PolynomialRegression(data, 5);
                        break;
                    case MichaelisMenten1:
                    case MichaelisMenten2:
                        fit = new MichaelisMenten(data);
                        break;
                    case ExponentialDecay1 :
                    case ExponentialDecay2:
                        fit = new ExponentialDecay(data);
                        break;
                    case ExponentialHalfLife:
                        fit = new ExponentialHalfLife(data);
                        break;
                    case ExponentialBasic:
                        fit = new ExponentialBasic(data);
                        break;
                    case Exponential :
                        fit = new Exponential(data);
                        break;
                    case LangmuirAdsorptionIsotherm:
                        fit = new LangmuirAdsorptionIsotherm(data);
                        break;
                    case Gaussian:
                        fit = new Fits.NonLinear.Gaussian(data);
                        break;
                    default:
                        // A null name never gets here because StartsWith throws
                        // NullReferenceException first; any other unmatched name, including a
                        // wrong-case alias, lands here.
                        throw new NotImplementedException();
                }
            }

            return fit;
        }


        public static IEnumerable<string> GetAllUniqueCurveFitNames()
        {
            // Yields 23 names, one per case branch of CreateFit, each chosen from its alias group;
            // CreateAll builds exactly these fits in this order.
            yield return LinearRegression;
            yield return CubicSpline1;
            yield return PointToPoint1;
            yield return AutoSmoothedSpline1;
            yield return AkimaCubicSpline;
            yield return SmoothedCubicSpline;
            yield return SmoothingCubicSpline;
            yield return FourPl;
            yield return FivePl;
            yield return Power;
            yield return PowerCurveWithIntercept;
            yield return BoilingCurve;
            yield return Quadraticregression1;
            yield return CubicRegression1;
            yield return PolynomialOrder4Regression;
            yield return PolynomialOrder5Regression;
            yield return MichaelisMenten1;
            yield return ExponentialDecay1;
            yield return ExponentialHalfLife;
            yield return ExponentialBasic;
            yield return Exponential;
            yield return LangmuirAdsorptionIsotherm;
            yield return Gaussian;
        }

        public static IEnumerable<string> GetAllCurveFitsOnMyCurveFit()
        {
            // Yields 24 names in a different order from GetAllUniqueCurveFitNames and mixes in
            // alias constants. QuarticRegression1 and QuinticRegression1 stand for the order 4 and
            // 5 polynomial fits. ExponentialDecay1 and ExponentialDecay2 both resolve to
            // ExponentialDecay.
            yield return LinearRegression;
            yield return Quadraticregression1;
            yield return CubicRegression1;
            yield return FourPl;
            yield return FivePl;
            yield return MichaelisMenten1;
            yield return ExponentialBasic;
            yield return ExponentialHalfLife;
            yield return ExponentialDecay2;
            yield return CubicSpline1;
            yield return PointToPoint1;
            yield return AutoSmoothedSpline1;
            yield return AkimaCubicSpline;
            yield return SmoothedCubicSpline;
            yield return SmoothingCubicSpline;
            yield return Power;
            yield return PowerCurveWithIntercept;
            yield return BoilingCurve;
            yield return QuarticRegression1;
            yield return QuinticRegression1;
            yield return ExponentialDecay1;
            yield return Exponential;
            yield return LangmuirAdsorptionIsotherm;
            yield return Gaussian;
        }
    }
}
