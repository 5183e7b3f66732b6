namespace NormeRex.Data
{
    /// <summary>
    /// Defines the way a point is used or calculated.
    /// </summary>
    public enum PointType
    {
        /// <summary>
        /// Data point from the measurement file.
        /// </summary>
        Input = 0,

        /// <summary>
        /// Data point calculated based on the input data and transforms.
        /// </summary>
        Calculated = 1,

        /// <summary>
        /// Represents uninitialized point, not used in calculation, neither contains any data.
        /// </summary>
        Unused = 2,
    }
}
