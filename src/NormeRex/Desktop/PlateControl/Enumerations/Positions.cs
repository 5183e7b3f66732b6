/*
 * Eight edge positions, clockwise from bottom centre, plus None.
 */
namespace NormeRex.Desktop.PlateControl.Enumerations
{
    public enum Positions
    {
        CenterBottom, LeftBottom, LeftCenter, LeftTop, CenterTop, RightTop, RightCenter, RightBottom, None
    }
}
