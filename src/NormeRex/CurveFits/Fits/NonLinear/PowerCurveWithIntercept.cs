/*
 * Nonlinear fit built on PowerCurveWithInterceptCurve; NonLinearFitBase does the fitting, bounding
 * and prediction, and parameter confidence intervals are always reported as empty.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public class PowerCurveWithIntercept : NonLinearFitBase
    {
        public PowerCurveWithIntercept(CurveFitData data, Weights weights = null) : base(data, new PowerCurveWithInterceptCurve(), weights) { }

        protected override bool IsParameterConfidenceIntervalSupported => false;

    }
}
