namespace NormeRex.Data
{
    /// <summary>
    /// Known names for parameters used in pre-defined report tables.
    /// </summary>
    public static class KnownTableParameters
    {
        /// <summary>
        /// The sample ids
        /// </summary>
        public const string SampleIds = "EEF40E99-7651-4941-BB2E-142EA39CE1E6";
    }
}
