/*
 * Lists the two tab layouts; Vertical, declared first, is the default value.
 */
namespace NormeRex.MatrixTransform.EditorControl
{
    public enum TabOrientation
    {
        Vertical, // default
        Horizontal,
    }
}
