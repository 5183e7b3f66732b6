namespace CellFormatters
{
    /// <summary>
    /// The cast the position evaluators read a matrix with: a three-dimensional (scan) matrix of doubles, or null for
    /// any other matrix.
    /// </summary>
    internal sealed class Matrix3DCast
    {
        internal static NormeRex.Data.Pmc.Matrix3D<double> AsMatrix3D(object value) => value as NormeRex.Data.Pmc.Matrix3D<double>;
    }
}
