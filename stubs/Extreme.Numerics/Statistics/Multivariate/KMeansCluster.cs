// Stand-in for the outside numerics library (Extreme.Statistics.Multivariate), handing the numerical work on to MathNet.Numerics.
using Extreme.Mathematics;

namespace Extreme.Statistics.Multivariate
{
    /// <summary>
    /// A cluster found by k-means cluster analysis.
    /// </summary>
    public sealed class KMeansCluster
    {
        internal KMeansCluster(int index, double[] center)
        {
            Index = index;
            Center = Vector.Create(center);
        }

        /// <summary>
        /// The number that the analysis's predictions give to this cluster.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// The mean of the cluster's observations (standardized when the analysis standardizes).
        /// </summary>
        public Vector<double> Center { get; }
    }
}
