namespace NormeRex.Desktop.Controls.LayoutEditor.UndoRedo
{
    using static NormeRex.Data.Layout.LayoutDetails;

    /// <summary>
    /// Undo is meant to receive the same layout that Do changed, so the two calls reverse each
    /// other.
    /// </summary>
    public interface ICommand<in T>
    {
        /// <summary>
        /// Executes the command (provide a new layout) or the command on the given layout (do not provide a new layout).
        /// </summary>
        void Do(T layout);

        /// <summary>
        /// Undoes the command on the given layout.
        /// </summary>
        void Undo(T layout);
    }
}
