namespace NormeRex.Desktop.Configuration
{
    /// <summary>
    /// Texts of this part that are shown to the user.
    /// </summary>
    internal static class Strings
    {
        internal static string UnknownItemTypeId => "The item type is not known.";
    }
}
