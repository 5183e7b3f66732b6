/*
 * Nonlinear fit built on PowerCurveCurve; fitting, bounds and prediction all come from
 * NonLinearFitBase, and parameter confidence intervals are reported as empty.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public class PowerCurve : NonLinearFitBase
    {
        public PowerCurve(CurveFitData data, Weights weights = null) : base(data, new PowerCurveCurve(), weights) { }

        protected override bool IsParameterConfidenceIntervalSupported => false;
    }
}
