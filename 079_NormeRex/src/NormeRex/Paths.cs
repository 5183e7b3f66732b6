namespace NormeRex
{
    using System;
    using System.IO;
    using NormeRex.Common;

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

        /// <summary>
        /// A file name in the folder that no file there has yet: "name (1).ext", "name (2).ext", ...;
        /// with allowNonIndexedFileName "name.ext" itself is tried first.
        /// </summary>
        public static string GenerateUnique(string folder, string fileNameCore, string ext, bool allowNonIndexedFileName)
        {
            return FilePathHelper.GenerateUniqueFileNameInFolder(folder, fileNameCore, ext, allowNonIndexedFileName);
        }
    }
}
