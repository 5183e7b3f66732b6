namespace NormeRex
{
    using System;
    using System.IO;

    /// <summary>
    /// Builds file paths that no other caller will be given.
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// A new file name (a GUID) with the given extension in the given folder; a null or empty
        /// folder means the user's temporary folder.
        /// </summary>
        public static string Generate(string extension, string directory)
        {
            var folder = string.IsNullOrEmpty(directory) ? Path.GetTempPath() : directory;
            return Path.Combine(folder, Guid.NewGuid().ToString("N") + extension);
        }
    }
}
