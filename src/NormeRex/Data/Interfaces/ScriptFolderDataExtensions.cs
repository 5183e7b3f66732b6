using NormeRex.Data.Xml.Script;
using System;
using NormeRex.Data.Roslyn;
using System.IO;
using System.Linq;

namespace NormeRex.Data.Interfaces
{
    /// <summary>
    /// Helpers that find assembly and script files for an IScriptFolderData.
    /// </summary>
    public static class ScriptFolderDataExtensions
    {
        /// <summary>
        /// Gets the local assemblies from file system. Ignores other file extensions, such as 'pdb' and compares only with .dll, .exe, .tlb, .olb, .ocx.
        /// </summary>
        /// <param name="folderData">The folder data.</param>
        /// <returns></returns>
        public static string[] GetLocalAssemblies(this IScriptFolderData folderData)
        {
            // A missing folder yields an empty array rather than an exception.
            var localFolder = folderData.LocalAssembliesFolder;
            if (!Directory.Exists(localFolder))
            {
                return new string[0];
            }
            // Only the top folder is searched; extensions match case-insensitively, so "A.DLL"
            // counts and "a.pdb" does not.
            return Directory.EnumerateFiles(localFolder, "*", SearchOption.TopDirectoryOnly).Where(f =>
            {
                if (Path.GetExtension(f).Equals(".dll", StringComparison.OrdinalIgnoreCase) ||
                    Path.GetExtension(f).Equals(".exe", StringComparison.OrdinalIgnoreCase) ||
                    Path.GetExtension(f).Equals(".tlb", StringComparison.OrdinalIgnoreCase) ||
                    Path.GetExtension(f).Equals(".olb", StringComparison.OrdinalIgnoreCase) ||
                    Path.GetExtension(f).Equals(".ocx", StringComparison.OrdinalIgnoreCase)) return true;
                return false;
            }).ToArray();
        }
        /// <summary>
        /// Gets the local assemblies as script assembly from file system. Ignores other file extensions, such as 'pdb' and compares only with .dll, .exe, .tlb, .olb, .ocx.
        /// </summary>
        /// <param name="folderData">The folder data.</param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<ScriptAssembly> GetLocalScriptAssemblies(this IScriptFolderData folderData)
        {
            // Name holds the full path returned by the enumeration, not just the file name.
            return folderData.GetLocalAssemblies().Select(f => new ScriptAssembly {Name = f});
        }

        /// <summary>
        /// Gets the file location <see cref="string"/>. Checks if local file location exist and first returned if not global file location is returned.
        /// </summary>
        /// <param name="folderData">The folder data.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="isLocal">if set to <c>true</c> [is local].</param>
        public static string GetScriptFileLocation(this IScriptFolderData folderData, string fileName,bool isLocal)
        {

            var files = isLocal ? folderData.ScriptFilePaths?.ToArray() : folderData.GlobalScriptFilePaths?.ToArray();

            return files?.FirstOrDefault(f => string.Equals(Path.GetFileName(f),fileName,StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// With no destination type the local scripts are tried first, then the global ones.
        /// </summary>
        public static bool EventExists(this IScriptFolderData folderData, string fileName, EventDestinationType? destinationType=null)
        {
            string path;
            if (destinationType != null)
                switch (destinationType)
                {
                    case EventDestinationType.Local:
                        path = folderData.GetScriptFileLocation(fileName, true);
                        break;
                    case EventDestinationType.Global:
                        path = folderData.GetScriptFileLocation(fileName, false);
                        break;
                    // Reached only for values outside the two known destination types, for example
                    // a cast integer.
                    default: throw new ArgumentOutOfRangeException(nameof(destinationType), destinationType, "Unknown Event Destination Type");
                }
            else
            {
                path = folderData.GetScriptFileLocation(fileName, true) ??
                       folderData.GetScriptFileLocation(fileName, false);
            }

            // A null or empty path means no script with that file name was found.
            return !string.IsNullOrEmpty(path);
        }


    }
}
