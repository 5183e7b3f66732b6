namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// A summary of all the positions relative to the control itself.
    /// C =Center
    /// L = Left
    /// R = Right
    /// T = Top
    /// B = Bottom
    /// </summary>
    public enum Positions
    {
        /// <summary>
        /// The center bottom.
        /// </summary>
        CenterBottom, 

        /// <summary>
        /// The left bottom.
        /// </summary>
        LeftBottom, 

        /// <summary>
        /// The left center.
        /// </summary>
        LeftCenter, 

        /// <summary>
        /// The left top.
        /// </summary>
        LeftTop, 

        /// <summary>
        /// The center top.
        /// </summary>
        CenterTop, 

        /// <summary>
        /// The right top.
        /// </summary>
        RightTop, 

        /// <summary>
        /// The right center.
        /// </summary>
        RightCenter, 

        /// <summary>
        /// The right bottom.
        /// </summary>
        RightBottom, 

        /// <summary>
        /// the outside the control.
        /// </summary>
        None
    }
}
