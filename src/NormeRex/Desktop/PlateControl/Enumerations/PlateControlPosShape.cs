/*
 * Shape drawn for each plate position: circle or square.
 */
namespace NormeRex.Desktop.PlateControl.Enumerations
{
    public enum PlateControlPosShape
    {
        Circle, Square
    }
}
