/*
 * Holds an immutable pair of x and y doubles, set once in the constructor and exposed read-only.
 */
namespace NormeRex.CurveFits
{
    public class Point
    {
        private readonly double x;
        private readonly double y;

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X => x;

        public double Y => y;
    }
}
