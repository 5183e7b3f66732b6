/*
 * Names eight cursor shapes the plate control can show.
 */
namespace NormeRex.Desktop.PlateControl.Enumerations
{
    public enum Cursor
    {
        Arrow, Eraser, Hand, IBeam, SizeNS, SizeWE, Stylus, Wait
    }
}
