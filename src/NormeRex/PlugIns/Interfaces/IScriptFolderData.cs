/*
 * Provides local and global script file paths, event script folders, a local assemblies folder and
 * a log file, with a PathsUpdated event for listeners.
 */
using System;

namespace NormeRex.PlugIns.Interfaces
{
    public interface IScriptFolderData
    {
        string[] ScriptFilePaths { get; }
        string[] GlobalScriptFilePaths { get; }
        string LocalEventScriptsFolder { get; }
        string GlobalEventScriptsFolder { get; }
        string LocalAssembliesFolder { get; }
        string ScriptLogsFile { get; }

        event EventHandler PathsUpdated;
    }
}
