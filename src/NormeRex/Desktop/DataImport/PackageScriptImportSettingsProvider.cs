/*
 * Script import settings provider that builds its event script configuration from
 * IScriptFolderData. Security and log go to the base class; this class adds the folder data.
 * GetScriptConfig creates an EventConfig for the requested destination type from the script log
 * file, the global and local event script folders, and the local assemblies folder.
 */
using System;
using NormeRex.Data.Import;
using NormeRex.Data.Roslyn;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.DataImport
{
    public class PackageScriptImportSettingsProvider : ScriptImportSettingsProviderBase
    {
        private readonly IScriptFolderData scriptFolderData;

        public PackageScriptImportSettingsProvider(
            IAuthorizedOperations security,
            IScriptFolderData scriptFolderData,
            ILog log)
            : base(security, log)
        {
            // Null folder data throws ArgumentNullException.
            if (scriptFolderData == null)
            {
                throw new ArgumentNullException(nameof(scriptFolderData));
            }

            this.scriptFolderData = scriptFolderData;
        }

        private IScriptFolderData ScriptFolderData => scriptFolderData;

        /// <summary>
        /// The paths are read from ScriptFolderData on each call rather than cached, and a new
        /// EventConfig is created each time.
        /// </summary>
        protected override EventConfig GetScriptConfig(EventDestinationType type)
        {
            return ScriptFolderData == null ? null : 
                new EventConfig(
                    type, 
                    ScriptFolderData.ScriptLogsFile, 
                    ScriptFolderData.GlobalEventScriptsFolder, 
                    ScriptFolderData.LocalEventScriptsFolder, 
                    ScriptFolderData.LocalAssembliesFolder);
        }
    }
}
