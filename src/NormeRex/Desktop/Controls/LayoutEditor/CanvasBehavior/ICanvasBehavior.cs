using NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl;

namespace NormeRex.Desktop.Controls.LayoutEditor.CanvasBehavior
{
    /// <summary>
    ///     An interface that must be implemented by all locations of behavior code implemented
    ///     within the LayoutEditors apps interactions with the Canvas element.
    ///     <see href="http://code.msdn.microsoft.com/Command-Pattern-in-C-0973e9ca"/>
    /// </summary>
    public interface ICanvasBehavior
    {
        /// <summary>
        ///     Resets all the PlateCanvas Event actions to reference the behavior's PlateCanvas
        ///     event methods
        /// </summary>
        void Register(PlateCanvasControl.PlateCanvas plateCanvas);

        /// <summary>
        ///     Resets all the Plate Canvas Event Actions to null and removes all behavior code from the
        ///     PlateCanvas events
        /// </summary>
        void UnRegister();
    }
}
