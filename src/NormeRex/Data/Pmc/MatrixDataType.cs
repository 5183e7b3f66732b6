namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Specifies the type of data contained in a matrix or output matrix.
    /// </summary>
    public enum MatrixDataType
    {
        /// <summary>
        /// Independent (x-values) values only with no associated <see cref="Position1D{T}"/>.
        /// </summary>
        X = 0,

        /// <summary>
        /// Independent/dependent (x-y) pair values with associated <see cref="Position1D{T}"/>.
        /// </summary>
        XY = 1,

        /// <summary>
        /// Independent/dependent (x-y) pair values with associated <see cref="Position2D{T}"/>.
        /// </summary>
        XYZ = 2,
    }    
}
