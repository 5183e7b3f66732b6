/*
 * Sets up NonLinearFitBase with the given data, a new BoilingCurveCurve and optional weights;
 * support for parameter confidence intervals is read from a private readonly field.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public class BoilingCurve : NonLinearFitBase
    {
        private readonly bool _isParameterConfidenceIntervalSupported;

        public BoilingCurve(CurveFitData data, Weights weights = null) : base(data, new BoilingCurveCurve(), weights)
        { }

        protected override bool IsParameterConfidenceIntervalSupported
        {
            get { return _isParameterConfidenceIntervalSupported; }
        }
    }
}
