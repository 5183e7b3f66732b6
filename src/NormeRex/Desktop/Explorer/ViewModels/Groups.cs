namespace NormeRex.Desktop.Explorer.ViewModels
{
    /// <summary>
    /// The security groups the Explorer knows by name.
    /// </summary>
    internal static class Groups
    {
        /// <summary>
        /// The administrators' group, whose members may choose the data root folder.
        /// </summary>
        internal const string c_AdminGroupName = "Administrators";
    }
}
