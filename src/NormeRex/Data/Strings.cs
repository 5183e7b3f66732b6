namespace NormeRex.Data
{
    /// <summary>
    /// Texts of this part that are shown to the user.
    /// </summary>
    internal static class Strings
    {
        internal static string Compression_Error_Serialize => "The data could not be serialized.";
    }
}
