using System;
using System.Linq;

namespace AssayPlugIns.Utility.CurveFits
{
    public static class Regression
    {
        /// <summary>
        /// Least-squares fit returning (slope, intercept). Example: x={1,2,3}, y={2,4,6} gives N=3,
        /// sumx=6, sumy=12, sum2x=14, sumxy=28, so m=(84-72)/(42-36)=2 and C=(12-12)/3=0. Empty
        /// input or all-equal x divides by zero and gives NaN, not an exception.
        /// </summary>
        public static Tuple<double, double> Linear(double[] x, double[] y)
        {
            int len = x.Length;
            if (len != y.Length)
                throw new ArgumentException("Different number of x and y values");

            // y = mx + c
            // if N = Sample number, then slope m is calculated by:
            // m = [N*(sum a*b) - (sum a)*(sum b)]/[N*(sum a^2) - (sum a)^2]
            // and constant c is then calculated by:
            // c = [(sum b) - m*(sum a)]/N
            double sumx = x.AsEnumerable().Sum();
            double sumy = y.Sum();
            double sum2x = x.Select(a => a * a).Sum();
            double sumxy = x.Zip(y, (first, second) => first * second).Sum();
            double N = len;
            double m = (N * sumxy - sumx * sumy) / (N * sum2x - sumx * sumx);
            double C = (sumy - m * sumx) / N;
            return Tuple.Create(m, C);
        }
    }
}
