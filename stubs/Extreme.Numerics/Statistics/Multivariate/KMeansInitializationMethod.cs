// Stand-in for the outside numerics library (Extreme.Statistics.Multivariate), handing the numerical work on to MathNet.Numerics.
namespace Extreme.Statistics.Multivariate
{
    /// <summary>
    /// How k-means cluster analysis picks its starting centers.
    /// </summary>
    public enum KMeansInitializationMethod
    {
        /// <summary>
        /// k-means++: each further center is drawn with probability proportional to the squared
        /// distance from the nearest center already chosen.
        /// </summary>
        KMeansPlusPlus
    }
}
