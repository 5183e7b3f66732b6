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
        /// folder means the user's temporary folder. The folder is made if missing (the sandbox's callers write to a
        /// path generated in a subfolder straight away).
        /// </summary>
        public static string Generate(string extension, string directory)
        {
            var folder = string.IsNullOrEmpty(directory) ? Path.GetTempPath() : directory;
            Directory.CreateDirectory(folder);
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

        /// <summary>
        /// Whether the path is a full one (a drive or share root and the path under it), not one
        /// relative to the working folder or to the current drive.
        /// </summary>
        public static bool IsFull(string path)
        {
            if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
                return false;

            var root = Path.GetPathRoot(path);
            return root.Length > 0 && (root[root.Length - 1] == Path.DirectorySeparatorChar || root[root.Length - 1] == Path.AltDirectorySeparatorChar
                                       || root.StartsWith(@"\\", StringComparison.Ordinal));
        }

        /// <summary>
        /// Whether the path lies on a network share: a UNC path or a drive mapped to a share.
        /// </summary>
        public static bool IsNetwork(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            if (path.StartsWith(@"\\", StringComparison.Ordinal) || path.StartsWith("//", StringComparison.Ordinal))
                return true;

            if (!IsFull(path))
                return false;

            try
            {
                return new DriveInfo(Path.GetPathRoot(path)).DriveType == DriveType.Network;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The path in one form, so that two spellings of one folder compare equal: full, with the
        /// platform's separators and, with trimEndSeparator, without a trailing separator.
        /// </summary>
        public static string Normalize(string path, bool trimEndSeparator)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            var result = Path.GetFullPath(path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
            if (trimEndSeparator && result.Length > Path.GetPathRoot(result).Length)
                result = result.TrimEnd(Path.DirectorySeparatorChar);

            return result;
        }

        /// <summary>
        /// The text made usable as a file or key name: the characters a file name may not hold
        /// (as the "\" of DOMAIN\user) become "_".
        /// </summary>
        public static string Escape(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            var invalid = Path.GetInvalidFileNameChars();
            var chars = name.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0 || chars[i] == '\\' || chars[i] == '/')
                    chars[i] = '_';
            }

            return new string(chars);
        }

        /// <summary>
        /// Whether the path can name a file, with the reason when not (the common path check).
        /// </summary>
        public static bool TryValidate(string path, bool relativePathAllowed, bool networkPathAllowed, out string errorMessage)
        {
            return NormeRex.Common.FilePathHelper.TryValidateFilePath(path, relativePathAllowed, networkPathAllowed, out errorMessage);
        }

        /// <summary>
        /// The files in the folder whose names match any of the patterns ("*.dll", ...), each once.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> EnumerateFiles(string folder, string[] searchPatterns, SearchOption searchOption)
        {
            return System.Linq.Enumerable.Distinct(System.Linq.Enumerable.SelectMany(searchPatterns, pattern => Directory.EnumerateFiles(folder, pattern, searchOption)));
        }

        /// <summary>
        /// A stored path split into its folder and file name (at the last separator, as the macros
        /// (&lt;Name&gt;) it may hold are not path characters); whether it holds a macro, to be resolved first.
        /// </summary>
        public static bool ParseDynamicPath(string path, out string folder, out string fileName)
        {
            var value = path ?? string.Empty;
            var separator = value.LastIndexOfAny(new[] { '\\', '/' });
            folder = separator < 0 ? string.Empty : value.Substring(0, separator);
            fileName = value.Substring(separator + 1);
            return System.Text.RegularExpressions.Regex.IsMatch(value, @"<\w+>");
        }

        /// <summary>
        /// The dynamic path of a folder and a file name (macros kept), which <see cref="ParseDynamicPath"/> splits again.
        /// </summary>
        public static string CombineDynamicPath(string folder, string fileName)
        {
            return string.IsNullOrEmpty(folder) ? fileName : folder.TrimEnd('\\', '/') + "\\" + fileName;
        }
    }
}
