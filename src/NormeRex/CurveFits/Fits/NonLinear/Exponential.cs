/*
 * Sets up NonLinearFitBase with the data, a new ExponentialCurve and optional weights, and reports
 * parameter confidence intervals as unsupported.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public class Exponential : NonLinearFitBase
    {
        public Exponential(CurveFitData data, Weights weights = null) : base(data, new ExponentialCurve(), weights)
        { }

        protected override bool IsParameterConfidenceIntervalSupported
        {
            get { return false; }
        }
    }
}
