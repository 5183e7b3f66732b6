/*
 * Declares an empty abstract base on DiCustomControl that adds no members.
 */
using NormeRex.Desktop.Controls;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    public abstract class ExpressionDialogManagerControlBase : DiCustomControl
    {
    }
}
