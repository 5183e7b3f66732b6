/*
 * Approximates the definite integral of a fitted logistic curve with the trapezoidal rule. The
 * constructor orders the bounds and picks a 4PL or 5PL function, closed over the coefficients,
 * according to the fit name. Compute then splits the range into equal intervals and sums the
 * trapezium under each one. An unknown fit name or a wrong coefficient count fails in the
 * constructor rather than in Compute.
 */
#region

using System;

#endregion

namespace NormeRex.Analysis.Expressions.Maths
{
    public class AreaUnderCurve
    {
        private readonly double xMin;
        private readonly double xMax;
        private readonly int trapeziumCount;
        private readonly CurveFunction fit;

        /// <summary>
        /// Area under curve
        /// </summary>
        public AreaUnderCurve(string fitName, double[] fitCoefficients, double xMin, double xMax, int trapeziumCount)
        {
            // Reversed bounds are swapped, so (5, 1) integrates from 1 to 5 and the result does
            // not depend on argument order.
            this.xMin = Math.Min(val1: xMin, val2: xMax);
            this.xMax = Math.Max(val1: xMin, val2: xMax);

            this.trapeziumCount = trapeziumCount;
            fit = this.SetFit(fitName, fitCoefficients);
        }

        //
        // Public Methods
        //

        public double Compute()
        {
            // For bounds 0 and 2 with 2 trapeziums the width is 1, and the curve is sampled at 0,
            // 1 and 2. A count of zero or less skips the loop and returns 0.
            var intervalSize = (xMax - xMin) / trapeziumCount;
            var area = 0.0;
            var x1 = xMin;

            for (var i = 0; i < trapeziumCount; i++)
            {
                var x2 = x1 + intervalSize;

                var y1 = fit(x1);
                var y2 = fit(x2);

                var trapeziumArea = CalculateTrapeziumArea(x1, y1, x2, y2);

                area += trapeziumArea;
                // Each interval starts where the previous one ended, so the shared end point is
                // evaluated again as the next start.
                x1 += intervalSize;
            }
            return area;
        }

        public static double CalculateTrapeziumArea(double x1, double y1, double x2, double y2)
        {
            // Width times mean height. The width is taken as absolute, but the heights keep their
            // sign, so parts of the curve below zero subtract from the area.
            return Math.Abs(x2 - x1) * ((y1 + y2) / 2);
        }

        //
        // private methods
        //

        private CurveFunction SetFit(string fitName, double[] fitCoefficients)
        {
            // Upper-casing makes the match case-insensitive, so "4pl" selects the 4PL fit. A null
            // name throws NullReferenceException.
            var name = fitName.ToUpperInvariant();

            switch (name)
            {
                case "4PL":
                    {
                        return FourParameters();
                    }

                case "5PL":
                    {
                        return FiveParameters();
                    }
                default:
                    {
                        throw new ArgumentException(message: $"Fit: {fitName} not recognized.");
                    }
            }

            // Local functions read fitCoefficients captured from SetFit and check its length
            // before unpacking it.
            CurveFunction FourParameters()
            {
                if (fitCoefficients.Length != 4)
                {
                    throw new ArgumentException(message: "4PL requires 4 coefficients.");
                }

                var a = fitCoefficients[0];
                var b = fitCoefficients[1];
                var c = fitCoefficients[2];
                // At x = c the power term is 1, so y is the midpoint d + (a - d) / 2. At x = 0
                // with a positive b, y is a.
                var d = fitCoefficients[3];

                //  y = d + (a - d) / (1 + pow(x/c, b))

                return x => d + ((a - d) / (1 + Math.Pow(x / c, b)));
            }

            CurveFunction FiveParameters()
            {
                if (fitCoefficients.Length != 5)
                {
                    throw new ArgumentException(message: "5PL requires 5 coefficients.");
                }

                var a = fitCoefficients[0];
                var b = fitCoefficients[1];
                var c = fitCoefficients[2];
                var d = fitCoefficients[3];
                // With n = 1 this reduces to the 4PL curve.
                var n = fitCoefficients[4];

                //  y = d + (a - d) / pow(1 + pow(x/c, b), n)

                return x => d + ((a - d) / Math.Pow(1 + Math.Pow(x / c, b), n));
            }
        }

        /// <summary>
        /// The fitted curve, evaluated at a single x by Compute.
        /// </summary>
        private delegate double CurveFunction(double x);
    }
}
