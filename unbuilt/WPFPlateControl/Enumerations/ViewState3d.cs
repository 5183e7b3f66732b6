namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// The 3D view states.
    /// </summary>
    public enum ViewState3d
    {
        /// <summary>
        /// The view top whole.
        /// </summary>
        ViewTopWhole, 

        /// <summary>
        /// The view oblique projection on.
        /// </summary>
        ViewObliqueProjectionOn, 

        /// <summary>
        /// The view oblique projection off.
        /// </summary>
        ViewObliqueProjectionOff, 

        /// <summary>
        /// The view oblique projection animation.
        /// </summary>
        ViewObliqueProjectionAnimation
    }
}
