/*
 * Carries the two totals SumOfSquaresCalculator produces: replicate scatter around group averages,
 * and distance of group averages from the curve.
 */
namespace App.Concentrations
{
    internal class SumOfSquares
    {
        private readonly double sumSquaresReps;
        private readonly double sumSquaresCurve;

        public SumOfSquares(double repsSum, double curveSum)
        {
            sumSquaresReps = repsSum;
            sumSquaresCurve = curveSum;
        }

        public double SumSquaresReps
        {
            get { return sumSquaresReps; }
        }

        public double SumSquaresCurve
        {
            get { return sumSquaresCurve; }
        }
    }
}
