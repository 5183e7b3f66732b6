namespace App.PackageSignatures
{
    /// <summary>
    /// The source named before the message of the start-up log entries.
    /// </summary>
    internal static class Category
    {
        public const string Startup = "Startup";
    }
}
