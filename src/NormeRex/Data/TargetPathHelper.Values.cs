using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
    public static partial class TargetPathHelper
    {
        /// <summary>
        /// The same path, with the macros given by their values (as the desktop's macros manager
        /// collects them) and the folder created as the current user.
        /// </summary>
        public static string GetUniqueFilePath(this FilePath targetPathConfig, string extension,
                                               Dictionary<string, string> macrosCollection,
                                               KeyValuePair<string, string> folderMacros,
                                               bool allowNonIndexedFileName = false)
        {
            return GetUniqueFilePath(targetPathConfig, extension, ToMacroFunctions(macrosCollection),
                ToMacroFunction(folderMacros), null, allowNonIndexedFileName);
        }

        /// <summary>
        /// The same folder and file name, with the macros given by their values.
        /// </summary>
        public static void GenerateCleanFilePath(this FilePath targetPathConfig,
                                       Dictionary<string, string> macrosCollection,
                                       KeyValuePair<string, string> folderMacros,
                                       out string resolvedFolder, out string resolvedFileName)
        {
            GenerateCleanFilePath(targetPathConfig, ToMacroFunctions(macrosCollection), ToMacroFunction(folderMacros), null,
                out resolvedFolder, out resolvedFileName);
        }

        private static Dictionary<string, Func<string>> ToMacroFunctions(Dictionary<string, string> macros)
        {
            return macros.ToDictionary(macro => macro.Key, macro => ToMacroFunction(macro).Value);
        }

        private static KeyValuePair<string, Func<string>> ToMacroFunction(KeyValuePair<string, string> macro)
        {
            var value = macro.Value;
            return new KeyValuePair<string, Func<string>>(macro.Key, () => value);
        }
    }
}
