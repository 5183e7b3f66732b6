namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// The selecting modes.
    /// </summary>
    public enum SelectingMode
    {
        /// <summary>
        /// The none.
        /// </summary>
        None, 

        /// <summary>
        /// The grid.
        /// </summary>
        Grid, 

        /// <summary>
        /// The row.
        /// </summary>
        Row, 

        /// <summary>
        /// The col.
        /// </summary>
        Col, 

        /// <summary>
        /// The single.
        /// </summary>
        Single, 

        /// <summary>
        /// The first and last.
        /// </summary>
        FirstAndLast
    }
}
