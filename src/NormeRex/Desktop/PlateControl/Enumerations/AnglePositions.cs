/*
 * Four angle positions: down, left, top and right.
 */
namespace NormeRex.Desktop.PlateControl.Enumerations
{
    internal enum AnglePositions { Down, Left, Top, Right}
    
}
