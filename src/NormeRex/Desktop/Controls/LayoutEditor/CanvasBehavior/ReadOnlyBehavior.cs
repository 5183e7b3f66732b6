using System.Windows.Input;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Controls.LayoutEditor.CanvasBehavior
{
    using PlateCanvasControl;

    /// <summary>
    ///     Implements canvas behavior when the canvas is in a read-only mode, i.e. none of the
    ///     endpoints of links can be moved
    /// </summary>
    public class ReadOnlyBehavior : CanvasBehaviorBase
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="container">Container that will satisfy all dependencies in this class</param>
        public ReadOnlyBehavior(IDependencyContainer container):base(container)
        { }

        /// <summary>
        ///     Implements standardized behavior for read-only editing mode
        /// </summary>
        /// <remarks>
        ///     Sets cursor to standard arrow
        /// </remarks>
        public override void Register(PlateCanvasControl.PlateCanvas plateCanvas)
        {
            // Links cannot be edited in this mode, so the plain arrow replaces any edit cursor a
            // previous behavior set.
            plateCanvas.PlateCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Register only sets the cursor and attaches no handlers, so nothing is detached here; the
        /// next behavior's Register replaces the cursor.
        /// </summary>
        public override void UnRegister()
        {
            // Does nothing
        }
    }
}
