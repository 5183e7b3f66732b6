namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// The various locations to determine what might have been clicked.
    /// </summary>
    public enum LocationType
    {
        /// <summary>
        /// The value for a position in the data.
        /// </summary>
        Position, 

        /// <summary>
        /// The value is for the row headers.
        /// </summary>
        RowHeader, 

        /// <summary>
        /// The value is for the column headers.
        /// </summary>
        ColHeader, 

        /// <summary>
        /// The value is for the row/col headers.
        /// </summary>
        RowCol, 

        /// <summary>
        /// The value was not part of the plate control.
        /// </summary>
        NotOnPlate, 
    }
}
