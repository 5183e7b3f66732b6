// Stand-in for the outside numerics library (Extreme.Mathematics), handing the numerical work on to MathNet.Numerics.
using System.Collections;
using System.Collections.Generic;
using Extreme.Mathematics.LinearAlgebra;

namespace Extreme.Mathematics
{
    /// <summary>
    /// A vector of elements of type T.
    /// </summary>
    public abstract class Vector<T> : IEnumerable<T>
    {
        public abstract int Count { get; }

        public abstract T this[int index] { get; set; }

        public T[] ToArray()
        {
            var values = new T[Count];
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = this[i];
            }

            return values;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// An array can stand wherever a vector is expected; its values are copied.
        /// </summary>
        public static implicit operator Vector<T>(T[] values) => values == null ? null : new DenseVector<T>(values);
    }

    /// <summary>
    /// A vector of real numbers; also the factory for new vectors.
    /// </summary>
    public abstract class Vector : DenseVector<double>
    {
        protected Vector(double[] values) : base(values)
        {
        }

        /// <summary>
        /// Creates a dense vector holding a copy of the values.
        /// </summary>
        public static DenseVector Create(double[] values) => new DenseVector((double[])values.Clone());

        internal static DenseVector Create(int length) => new DenseVector(new double[length]);
    }
}
