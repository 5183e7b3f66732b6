namespace NormeRex
{
    using NormeRex.Common;

    /// <summary>
    /// Builds file paths that no other caller will be given.
    /// </summary>
    public static class Paths
    {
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
