/*
 * Sets up NonLinearFitBase with the data, optional weights and an ExponentialDecayCurve built from
 * the same data; parameter confidence intervals are unsupported.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public class ExponentialDecay : NonLinearFitBase
    {
        public ExponentialDecay(CurveFitData data, Weights weights = null) : base(data, new ExponentialDecayCurve(data), weights)
        { }

        protected override bool IsParameterConfidenceIntervalSupported
        {
            get { return false; }
        }
    }
}
