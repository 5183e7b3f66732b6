namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// The various ways that numerics can be shown.
    /// </summary>
    public enum NumericFormat
    {
        /// <summary>
        /// The automatic formatting.
        /// </summary>
        Auto, 

        /// <summary>
        /// The integer display.
        /// </summary>
        Integer, 

        /// <summary>
        /// The significant figures.
        /// </summary>
        SigFigs, 

        /// <summary>
        /// The fixed width output.
        /// </summary>
        FixedWidth, 

        /// <summary>
        /// The decimal places.
        /// </summary>
        DecimalPlaces, 
    }
}
