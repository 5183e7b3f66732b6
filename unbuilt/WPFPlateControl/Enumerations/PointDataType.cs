namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// The type of point .
    /// </summary>
    public enum PointDataType
    {
        /// <summary>
        /// The x.
        /// </summary>
        X, 

        /// <summary>
        /// The y.
        /// </summary>
        Y, 

        /// <summary>
        /// The z.
        /// </summary>
        Z
    }
}
