// Stand-in for the outside numerics library (Extreme.Mathematics.Optimization), handing the numerical work on to MathNet.Numerics.
namespace Extreme.Mathematics.Optimization
{
    /// <summary>
    /// An optimizer over several variables.
    /// </summary>
    public abstract class MultidimensionalOptimizer
    {
        /// <summary>
        /// The most iterations the optimizer may take.
        /// </summary>
        public int MaxIterations { get; set; } = 1000;

        /// <summary>
        /// The iterations the last run took; equal to MaxIterations when it stopped at the limit.
        /// </summary>
        public int IterationsNeeded { get; protected set; }
    }
}
