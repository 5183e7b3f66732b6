/*
 * Lists local and global script files, event script folders, the local assemblies folder and the
 * script log file.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.Data.Interfaces {
    public interface IScriptFolderData {
        IEnumerable<String> ScriptFilePaths { get; }
        IEnumerable<String> GlobalScriptFilePaths { get; }
        String LocalEventScriptsFolder { get; }
        String GlobalEventScriptsFolder { get; }
        String LocalAssembliesFolder { get; }
        /// <summary>
        /// Signals that the paths above were updated.
        /// </summary>
        event EventHandler PathsUpdated;
        string ScriptLogsFile { get; }
    }
}
