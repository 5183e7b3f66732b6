/*
 * Wraps an array of vector variables; Vectors returns that same array instance rather than a copy.
 */
using NormeRex.Data.MatrixTransform;

namespace Charts
{
    internal class VectorSet
    {
        private readonly VectorVariable[] _vectors;

        public VectorSet(VectorVariable[] vectors)
        {
            _vectors = vectors;
        }

        public VectorVariable[] Vectors => _vectors;
    }
}
