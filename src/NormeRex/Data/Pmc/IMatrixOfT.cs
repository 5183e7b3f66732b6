namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// A source matrix whose points hold values of type <typeparamref name="T"/>.
    /// The typed grids (<see cref="Matrix1D{T}"/>, <see cref="Matrix2D{T}"/>, <see cref="Matrix3D{T}"/>)
    /// implement it; their own list indexers return the concrete positions.
    /// </summary>
    /// <typeparam name="T">The value type of the points.</typeparam>
    public interface IMatrix<T> : IMatrix
    {
    }
}
