/*
 * Extends the Do/Undo command contract with an integer container index.
 */
using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;

namespace FillSettingsEditorHost
{
    internal interface IContainerCommand<in T> : ICommand<T>
    {
        int ContainerIndex { get; }
    }
}
