// Stand-in for the outside numerics library (Extreme.Mathematics), handing the numerical work on to MathNet.Numerics.
namespace Extreme.Mathematics
{
    /// <summary>
    /// A closed interval of real numbers.
    /// </summary>
    public struct Interval
    {
        public Interval(double lowerBound, double upperBound)
        {
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        public double LowerBound { get; }

        public double UpperBound { get; }

        public double Center => (LowerBound + UpperBound) / 2;
    }
}
