namespace NormeRex.Data
{
    /// <summary>
    /// Used to indicate whether the PlateRelative kinetic scaling should be set to position or plate.
    /// </summary>
    public enum KineticScalingType
    {
        /// <summary>
        /// Scaling should be read from each position.
        /// </summary>
        Position = 0,

        /// <summary>
        /// Scaling should be the average of the valid kinetic values across the plate.
        /// </summary>
        Plate = 1,
    }
}
