// Stand-in for the outside numerics library (Extreme.Mathematics.LinearAlgebra), handing the numerical work on to MathNet.Numerics.
namespace Extreme.Mathematics.LinearAlgebra
{
    /// <summary>
    /// A vector whose elements are all stored, in an array.
    /// </summary>
    public class DenseVector<T> : Vector<T>
    {
        private readonly T[] _values;

        internal DenseVector(T[] values)
        {
            _values = values;
        }

        public override int Count => _values.Length;

        public override T this[int index]
        {
            get => _values[index];
            set => _values[index] = value;
        }
    }

    /// <summary>
    /// A dense vector of real numbers.
    /// </summary>
    public class DenseVector : Vector
    {
        internal DenseVector(double[] values) : base(values)
        {
        }
    }
}
