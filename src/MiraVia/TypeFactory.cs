namespace MiraVia
{
    /// <summary>
    /// The names of the sample types every sample type list holds, as the plate control maker looks them up ("Unknown",
    /// "Unused"), as GSTL uses them (the older library holding it is not in the repo).
    /// </summary>
    public static class TypeFactory
    {
        public const string UNKNOWN_NAME = "Unknown";

        public const string UNUSED_NAME = "Unused";
    }
}
