namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// Valid mouse button values.
    /// </summary>
    public enum MouseButton
    {
        /// <summary>
        /// Other mouse event.
        /// </summary>
        Other, 

        /// <summary>
        /// Left mouse button.
        /// </summary>
        Left, 

        /// <summary>
        /// Right mouse button.
        /// </summary>
        Right, 

        /// <summary>
        /// Middle mouse button.
        /// </summary>
        Middle, 
    }
}
