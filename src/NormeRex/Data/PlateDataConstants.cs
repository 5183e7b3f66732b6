namespace NormeRex.Data
{
    /// <summary>
    /// Constants of plate data shared by import targets.
    /// </summary>
    public static class PlateDataConstants
    {
        /// <summary>
        /// The measurements of an import target that holds no plate data (a parameter table): no matrices and no
        /// wells.
        /// </summary>
        public static SupportedMeasurements SupportedMeasurements => SupportedMeasurements.None;
    }
}
