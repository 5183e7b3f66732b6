using FillSettingsEditorHost;

namespace NormeRex.Desktop.Controls.LayoutEditor
{
    // The kinds of undo step the editor tells apart after an undo or redo (LayoutEditorViewModel); each uses "as", so
    // a command of another kind gives null.

    /// <summary>
    /// A plate's calibration curve choice changed: the plate list is rebuilt.
    /// </summary>
    internal sealed class ObjectToTargetCast
    {
        internal static CurveTypeChangeCommand TryCast(object value)
        {
            return value as CurveTypeChangeCommand;
        }
    }

    /// <summary>
    /// A plate was dragged to another place in the list: the plate list is rebuilt.
    /// </summary>
    internal sealed class DragStateTryCast
    {
        internal static ContainerMoveCommand TryCast(object value)
        {
            return value as ContainerMoveCommand;
        }
    }

    /// <summary>
    /// A plate was added: the curves (one a plate) and the plate list are rebuilt.
    /// </summary>
    internal sealed class PlateSelectionTryCastB
    {
        internal static InsertContainerCommand TryCast(object value)
        {
            return value as InsertContainerCommand;
        }
    }

    /// <summary>
    /// A plate was removed: the curves (one a plate) and the plate list are rebuilt.
    /// </summary>
    internal sealed class TrackerTryCast
    {
        internal static RemoveContainerCommand TryCast(object value)
        {
            return value as RemoveContainerCommand;
        }
    }
}
