using System;

namespace NormeRex.PlugIns
{
    // To store what to run in command-line syntax, whatever.exe <filename with path to folder> /param1 /param2
    // Passed as json string so keep it simple

    /// <summary>
    /// Data about the process to launch Whenver a file is found
    /// 
    /// Does not include FileWatcher level data, see <see cref="WatchedFolder"/>
    /// </summary>
    [Serializable]
    public class ProcessToLaunch
    {
        /// <summary>
        /// All four values are fixed here; the properties have no setters, so a changed launch
        /// needs a new instance. Nulls are stored as given, which is what None relies on.
        /// </summary>
        public ProcessToLaunch(string exePath, string filePath, string parameters, bool exit) {
            ExePath = exePath;
            FilePath = filePath;
            Parameters = parameters;
            Exit = exit;
        }

        /// <summary>
        /// Returns a empty <see cref="ProcessToLaunch"/> replacement for null objects.
        /// </summary>
        public static ProcessToLaunch None => new ProcessToLaunch(null, null, null, false);

        /// <summary>
        /// The full path to the executable of the process.
        /// </summary>
        public string ExePath { get; }
        /// <summary>
        /// This is the path that is set as a starting point before execution.
        /// 
        /// If that path does not contain the things you need for the script/EXE,
        /// setting it to the <see cref="System.IO.Path.GetDirectoryName(string)"/>
        /// of the <see cref="FilePath"/> is a good idea.
        /// </summary>
        public string FilePath { get; }
        /// <summary>
        /// Command line parameters that you might want to set.
        /// </summary>
        public string Parameters { get; }
        /// <summary>
        /// Instead of waiting for the process to exit,
        /// let it keep running after the folder watcher thinks it
        /// it is done.
        /// </summary>
        public bool Exit { get; }
    }

    /// <summary>
    /// Describes the folder side of a watch, paired with ProcessToLaunch when CreateSnippet is
    /// called. Like that class, it is immutable after construction.
    /// </summary>
    [Serializable]
    public class WatchedFolder
    {
        /// <summary>
        /// Values are stored unchecked; a null path or filter is kept as passed.
        /// </summary>
        public WatchedFolder(string folderPath, bool includeSubFolders, string filter) {
            FolderPath = folderPath;
            IncludeSubFolders = includeSubFolders;
            Filter = filter;
        }

        /// <summary>
        /// Each access builds a new instance, so check for it by its properties, not by reference.
        /// Filter is an empty string here while FolderPath is null, so callers reading Filter on
        /// this value get no null.
        /// </summary>
        public static WatchedFolder None => new WatchedFolder(null, false, string.Empty);

        public string FolderPath { get; }
        /// <summary>
        /// When true, files arriving in subfolders of FolderPath count too.
        /// </summary>
        public bool IncludeSubFolders { get; }
        /// <summary>
        /// Filter is the pattern that decides which arriving files count.
        /// </summary>
        public string Filter { get; }
    }

    // Interface not strictly needed, but documents the interface
    // of this plugin.
    public interface IFolderWatcher
    {
        /// <summary>
        /// This is more or less a callback for when file is found in the watched folder.
        /// So if the folder watcher is watching a FolderPath that requires the process to drop files
        /// into that folder for it to function as intended the files will trigger this process.
        /// 
        /// So anything you can create a Windows command for it, it can do.
        /// 
        /// Should be mostly used for taking already prepared data and transferring it
        /// to different locations so that this executable is not needed.
        /// </summary>
        /// <param name="folder">Object with FolderPath and IncludeSubfolders.</param>
        /// <param name="process">Data about the process to launch.</param>
        /// <returns>Configuration in XML</returns>
        string CreateSnippet(WatchedFolder folder
    , ProcessToLaunch process
        );
    }
}
