using NormeRex.Data.Pmc;

namespace CastHelpers
{
    /// <summary>
    /// Uses "as", so a matrix of another type or null yields null instead of throwing; callers must
    /// check the result.
    /// </summary>
    internal sealed class AsMatrix3DDouble
    {
        internal static Matrix3D<double> TryCast(object value)
        {
            return value as Matrix3D<double>;
        }
    }
}
