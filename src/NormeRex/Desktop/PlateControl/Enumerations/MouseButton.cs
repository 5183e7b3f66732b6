/*
 * Mouse button kinds, with Other for any unlisted button.
 */
namespace NormeRex.Desktop.PlateControl.Enumerations
{
    public enum MouseButton
    {
        Other, Left, Right, Middle
    }

}
