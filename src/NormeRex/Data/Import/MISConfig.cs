/*
 * Immutable settings naming an import script path and whether the first compatible script may be
 * used.
 */
using System;
using System.Security.Permissions;

namespace NormeRex.Data.Import
{
    [Serializable()]
    public class MISConfig
    {
        private const string RackStr = "rack";

        public MISConfig(String importScriptFilePath = "", bool useFirstCompatibleScript = false)
        {
            ImportScriptFilePath = importScriptFilePath;
            UseFirstCompatibleScript = useFirstCompatibleScript;
        }

        public String ImportScriptFilePath { get; }
        public bool UseFirstCompatibleScript { get; }

        public override String ToString()
        {
            // "a.cs" with the flag set becomes "a.cs,rack"; without it the result is just "a.cs".
            string attribute = UseFirstCompatibleScript ? "," + RackStr : string.Empty;
            return $"{ImportScriptFilePath}{attribute}";
        }
    }
}
