namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// The plate control data types.
    /// </summary>
    public enum PlateControlDataType
    {
        /// <summary>
        /// The numeric.
        /// </summary>
        Numeric, 

        /// <summary>
        /// The textual.
        /// </summary>
        Textual, 

        /// <summary>
        /// The XY list.
        /// </summary>
        XYList, 

        /// <summary>
        /// The XYZ list.
        /// </summary>
        XYZList
    }
}
