namespace NormeRex.Data.Layout
{
    /// <summary>
    /// Well Positions sample type IDs correspond to the settings (int) values for the Sample Type combo box in the 
    /// Calc. Layout tab in the Flexi-Protocols editor. This enum is not applicable to the Studies Assay (MmStudy).
    /// </summary>
    /// <remarks>
    /// The values must match the corresponding SampleTypeId values used in the .mprot XML
    /// </remarks>
    public static class KnownSampleTypes
    {
        /// <summary>
        /// The position contains no sample or unsued in the measurements
        /// </summary>
        public const int Unused = 1;

        /// <summary>
        /// The position contains standard
        /// </summary>
        public const int Standard = 2;

        /// <summary>
        /// The position contains blanks
        /// </summary>
        public const int Blank = 3;

        /// <summary>
        /// The position contains control samples
        /// </summary>
        public const int Control = 4;

        /// <summary>
        /// The position contains unknown samples e.g "Samples"
        /// </summary>
        public const int Unknown = 5;
    }
}
