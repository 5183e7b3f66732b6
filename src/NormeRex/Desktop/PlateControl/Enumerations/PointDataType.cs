/*
 * Selects one coordinate of a point: X, Y or Z.
 */
namespace NormeRex.Desktop.PlateControl.Enumerations
{
    public enum PointDataType
    {
        X, Y, Z
    }
}
