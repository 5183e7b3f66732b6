using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;

namespace FillSettingsEditorHost
{
    /// <summary>
    /// Implements an <see cref="ICommand{TInput}"/> that adds a specified container to a layout pane.
    /// </summary>
    internal class InsertContainerCommand : IContainerCommand<Layout>, ICommand<Layout>
    {
        /// <summary>
        /// Specifies the container to add.
        /// </summary>
        private readonly Container containerToAdd;

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertContainerCommand"/> class.
        /// </summary>
        /// <param name="containerToAdd">The container to add.</param>
        /// <param name="containerIndex">The index of the container to add.</param>
        public InsertContainerCommand(Container containerToAdd, int containerIndex)
        {
            ContainerIndex = containerIndex;
            this.containerToAdd = containerToAdd;
        }

        /// <summary>
        /// Gets the index at which the container is inserted.
        /// </summary>
        /// <value>
        /// The index at which the container is inserted.
        /// </value>
        public int ContainerIndex { get; }

        private Container Container => containerToAdd;

        /// <summary>
        /// Inserts the container into the layout at the index specified by the <see cref="ContainerIndex"/> property.
        /// </summary>
        /// <param name="layout">The layout to update.</param>
        public void Do(Layout layout)
        {
            // ContainerIndex may equal Count to append; a larger value throws from Insert.
            layout.Containers.Insert(ContainerIndex, Container);
        }

        /// <summary>
        /// Undoes the add container operation.
        /// </summary>
        /// <param name="layout">The layout to update.</param>
        public void Undo(Layout layout)
        {
            // Removes by position, not by instance. This relies on the stack undoing later
            // commands first, so the inserted container is still at ContainerIndex.
            layout.Containers.RemoveAt(ContainerIndex);
        }
    }
}
