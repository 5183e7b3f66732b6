// Stand-in for the outside numerics library (Extreme.DataAnalysis), handing the numerical work on to MathNet.Numerics.
using Extreme.Mathematics;

namespace Extreme.DataAnalysis
{
    /// <summary>
    /// The data of a model beyond its variables: the weights of the observations.
    /// </summary>
    public sealed class ModelData
    {
        public ModelWeights Weights { get; } = new ModelWeights();
    }

    /// <summary>
    /// The weights of a model's observations; none means all weights are 1.
    /// </summary>
    public sealed class ModelWeights
    {
        public Vector<double> Data { get; set; }
    }
}
