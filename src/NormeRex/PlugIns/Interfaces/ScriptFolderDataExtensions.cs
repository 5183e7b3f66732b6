/*
 * Extension methods on IScriptFolderData that find files. One group lists assembly files in the
 * local assemblies folder. Another looks up a script file by name in either the local or the
 * global list of script paths. EventExists builds on the name lookups to answer whether a script
 * exists in one of the two lists or in either.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data.Roslyn;
using NormeRex.Data.Xml.Script;
using NormeRex.PlugIns.Exceptions;

namespace NormeRex.PlugIns.Interfaces
{
    public static class ScriptFolderDataExtensions
    {
        /// <summary>
        /// Compared case-insensitively against Path.GetExtension, which includes the dot, so
        /// "Lib.DLL" matches but "lib.dll.bak" does not because its extension is ".bak".
        /// </summary>
        private static readonly string[] AssemblyExtensions = new string[5]
        {
            ".dll", ".exe", ".tlb", ".olb", ".ocx"
        };

        /// <summary>
        /// A missing folder gives an empty array instead of an exception. Only files directly in
        /// the folder are listed, since EnumerateFiles with a pattern and no SearchOption does not
        /// recurse. Each entry is the full path built from the folder location.
        /// </summary>
        public static string[] GetLocalAssemblies(this IScriptFolderData folderData)
        {
            var location = folderData.LocalAssembliesFolder;
            return Directory.Exists(location)
                ? Directory.EnumerateFiles(location, "*").Where(x => AssemblyExtensions.Any(extension => string.Equals(Path.GetExtension(x), extension, StringComparison.OrdinalIgnoreCase))).ToArray()
                : Array.Empty<string>();
        }

        /// <summary>
        /// The file list is read once, right away. The Select runs lazily, so each new enumeration
        /// creates new ScriptAssembly objects, and Name holds the full path, not just the file
        /// name.
        /// </summary>
        public static IEnumerable<ScriptAssembly> GetLocalScriptAssemblies(this IScriptFolderData folderData)
        {
            var assemblies = GetLocalAssemblies(folderData);
            return assemblies.Select(a => new ScriptAssembly{ Name = a });
        }

        public static string GetLocalScriptFileLocation(this IScriptFolderData folderData, string fileName)
        {
            return GetScriptFileLocation(folderData.ScriptFilePaths, fileName);
        }

        public static string GetGlobalScriptFileLocation(this IScriptFolderData folderData, string fileName)
        {
            return GetScriptFileLocation(folderData.GlobalScriptFilePaths, fileName);
        }

        /// <summary>
        /// Only the file-name part of each path is compared, ignoring case, and the first match
        /// wins. For example, "C:\s\Init.cs" matches "init.cs". A null list or no match gives null.
        /// </summary>
        public static string GetScriptFileLocation(IEnumerable<string> filePaths, string fileName)
        {
            return filePaths?.FirstOrDefault(x => string.Equals(Path.GetFileName(x), fileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets whether an event with the given name exists in the folder.
        /// </summary>
        /// <param name="folderData">The folder data to search.</param>
        /// <param name="fileName">The name of the event to search for.</param>
        /// <param name="destinationType">The type of event to search for. Set to null to search both types.</param>
        /// <returns>True if the event exists, false otherwise</returns>
        public static bool EventExists(this IScriptFolderData folderData, string fileName, EventDestinationType? destinationType = null)
        {
            string location;
            if (destinationType.HasValue)
            {
                switch (destinationType.Value)
                {
                  case EventDestinationType.Local:
                    location = GetLocalScriptFileLocation(folderData, fileName);
                    break;
                  case EventDestinationType.Global:
                    location = GetGlobalScriptFileLocation(folderData, fileName);
                    break;
                  default:
                    // Reached only for an enum value that is neither Local nor Global, such as one
                    // made by a cast.
                    throw new ArgumentOutOfRangeException("destinationType", destinationType, ValidationException.GeneralMessage);
                }
            }
            else
            {
                // With no destination given, the local list is searched first, and the global list
                // only when the local lookup returns null.
                location = GetLocalScriptFileLocation(folderData, fileName) ?? GetGlobalScriptFileLocation(folderData, fileName);
            }

            // An empty string counts as not found, the same as null.
            return !string.IsNullOrEmpty(location);
        }
    }
}
