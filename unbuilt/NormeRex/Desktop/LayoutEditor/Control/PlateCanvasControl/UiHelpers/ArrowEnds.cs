namespace NormeRex.Desktop.LayoutEditor.Control.PlateCanvasControl.UiHelpers
{
    /// <summary>
    /// The ends of a connector line that carry an arrow head.
    /// </summary>
    internal enum ArrowEnds
    {
        None = 0,
        Start = 1,
        End = 2,
        /// <summary>
        /// Both is the bitwise union of Start and End, so code testing one end with a mask also
        /// matches Both.
        /// </summary>
        Both = 3
    }
}
