namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// The angle positions.
    /// </summary>
    internal enum AnglePositions
    {
        /// <summary>
        /// The down.
        /// </summary>
        Down = 0, 

        /// <summary>
        /// The left.
        /// </summary>
        Left = 1, 

        /// <summary>
        /// The top.
        /// </summary>
        Top = 2, 

        /// <summary>
        /// The right.
        /// </summary>
        Right = 3, 
    }
}
