/*
 * Fits the one-parameter Langmuir form y = K·x/(1 + K·x) and supplies its analytic slope. K starts
 * at 0 unless it is passed in, which makes the starting curve 0 everywhere.
 */
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Curves.Nonlinear;
using CurveFitSupport;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class LangmuirAdsorptionIsothermCurve : NonLinearCurveBase
    {
        public LangmuirAdsorptionIsothermCurve() : base(new LangmuirModel())
        {
        }

        public LangmuirAdsorptionIsothermCurve(double kLangmuir)
            : base(new LangmuirModel
                   {
                       Parameters =
                       {
                               [0] = kLangmuir
                       }
                   })
        {
        }

        public override Coefficient[] Coefficients
        {
            get
            {
                var coefficients = CoefficientArrayFactory.CreateArray(1);
                coefficients[0] = new Coefficient("K", "K Langmuir");

                return coefficients;
            }
        }

        private class LangmuirModel : NonlinearCurve
        {
            public LangmuirModel()  : base(1)
            {
                this.Parameters[0] = 0.0;
            }

            /// <summary>
            ///     Langmuir Adsorption Isotherm
            /// </summary>
            /// <param name="x">concentration that is adsorbed</param>
            /// <returns>y surface density</returns>
            public override double ValueAt(double x)
            {
                var kX = this.Parameters[0]*x;

                // For example, K = 2 and x = 1 give 2/3. The value approaches 1 as K·x grows, and
                // K·x = −1 makes the denominator zero.
                return kX/(1 + kX);
            }

            public override double SlopeAt(double x)
            {
                var K = this.Parameters[0];
                var kX = K*x;

                // This quotient-rule form simplifies to K/(1 + K·x)²; with K = 2 and x = 1 it
                // gives 2/3 − 4/9 = 2/9.
                return K/(kX + 1) - (K*K)*x/((kX + 1)*(kX + 1));
            }
        }
    }
}
