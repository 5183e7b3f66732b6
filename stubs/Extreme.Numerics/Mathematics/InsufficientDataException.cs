// Stand-in for the outside numerics library (Extreme.Mathematics), handing the numerical work on to MathNet.Numerics.
using System;

namespace Extreme.Mathematics
{
    /// <summary>
    /// Thrown when there are fewer observations than a model or fit needs.
    /// </summary>
    [Serializable]
    public class InsufficientDataException : Exception
    {
        public InsufficientDataException(string message) : base(message)
        {
        }
    }
}
