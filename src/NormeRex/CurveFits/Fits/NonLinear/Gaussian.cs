/*
 * Sets up NonLinearFitBase with the data, optional weights and a GaussianCurve built from the same
 * data; parameter confidence intervals are unsupported.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public class Gaussian : NonLinearFitBase
    {
        public Gaussian(CurveFitData data, Weights weights = null) : base(data, new GaussianCurve(data), weights)
        { }

        protected override bool IsParameterConfidenceIntervalSupported
        {
            get { return false; }
        }
    }
}
