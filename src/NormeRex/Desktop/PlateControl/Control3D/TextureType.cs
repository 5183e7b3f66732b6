/*
 * Lists the texture kinds: none, an image or a drawing.
 */
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    public enum TextureType { None, Image, Drawing }
}
