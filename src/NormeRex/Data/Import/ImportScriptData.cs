/*
 * Immutable description of one import script: its path, whether it is a rack script, its import
 * method and an optional display name.
 */
using System;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Import
{
    [Serializable()]
    public class ImportScriptData
    {
        public ImportScriptData(string filePath, bool isRack, ImportMethod importMethod, string displayName = "")
        {
            FilePath = filePath;
            IsRackScript = isRack;
            ImportMethod = importMethod;
            DisplayName = displayName;
        }

        public string FilePath { get; }
        public bool IsRackScript { get; }
        public ImportMethod ImportMethod { get; }
        /// <summary>
        /// Derived from ImportMethod rather than stored, so it always agrees with it.
        /// </summary>
        public bool IsCustom => ImportMethod == ImportMethod.Custom;
        public string DisplayName { get; }
    }
}
