namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// The position shapes.
    /// </summary>
    public enum PlateControlPosShape
    {
        /// <summary>
        /// The circle.
        /// </summary>
        Circle, 

        /// <summary>
        /// The square.
        /// </summary>
        Square
    }
}
