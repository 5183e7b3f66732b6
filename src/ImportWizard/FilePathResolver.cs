/*
 * Turns an import setup into an import source by finding a file path that matches where the setup
 * says its data comes from. TryResolveSource calls ResolveImportFilePath, which switches on the
 * path origin. The path is either a full path checked for existence, a folder whose newest file is
 * taken, a naming pattern mapped through the target path manager and macros, or a file the user
 * picks in a dialog. Any branch that finds nothing gives null, and TryResolveSource then reports
 * failure instead of building a source. The collaborators are injected once and held in read-only
 * fields.
 */
using System;
using System.Linq;
using NormeRex;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.DataImport;
using NormeRex.Macro.Desktop;
using NormeRex.Macro.Desktop.Utility;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

#pragma warning disable 1591

namespace ImportWizard
{
    /// <summary>
    /// Keeps no state that changes between calls: every field is read-only and set in the
    /// constructor, so one instance can resolve any number of setups.
    /// </summary>
    class FilePathResolver : IImportSourceResolver
    {
        private readonly IProtectedFileOperations fileOperations;

        private readonly IRootMacroSource rootMacroSource;

        private readonly IFileDialog fileDialog;

        private readonly INotificationScreen notificationScreen;

        private readonly TargetPathManager targetPathManager;

        private readonly IFileSystem fileSystem;

        private readonly AnalysisLaunchParameters analysisLaunchParameters;

        private readonly ILog log;

        /// <summary>
        /// Every dependency is required, and a null argument throws ArgumentNullException here, so
        /// the methods below use them without null checks.
        /// </summary>
        public FilePathResolver(IProtectedFileOperations protectedFileOperations, IRootMacroSource rootMacroSource, IFileDialog fileDialog, INotificationScreen notificationScreen, TargetPathManager targetPathManager, IFileSystem fileSystem, AnalysisLaunchParameters analysisLaunchParameters, ILog log)
        {
            if (protectedFileOperations == null)
                throw new ArgumentNullException("protectedFileOperations");

            fileOperations = protectedFileOperations;
            this.rootMacroSource = rootMacroSource ?? throw new ArgumentNullException(nameof(rootMacroSource));
            this.fileDialog = fileDialog ?? throw new ArgumentNullException(nameof(fileDialog));
            this.notificationScreen = notificationScreen ?? throw new ArgumentNullException(nameof(notificationScreen));
            this.targetPathManager = targetPathManager ?? throw new ArgumentNullException(nameof(targetPathManager));
            this.fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            this.analysisLaunchParameters = analysisLaunchParameters ?? throw new ArgumentNullException(nameof(analysisLaunchParameters));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        /// <summary>
        /// These private properties only return the injected fields; the methods below read their
        /// dependencies through them.
        /// </summary>
        private IProtectedFileOperations FileOperations
        {
            get { return fileOperations; }
        }

        private IRootMacroSource MacroSource
        {
            get { return rootMacroSource; }
        }

        private IFileDialog FileDialog
        {
            get { return fileDialog; }
        }

        private INotificationScreen NotificationScreen
        {
            get { return notificationScreen; }
        }

        private TargetPathManager TargetPathManager
        {
            get { return targetPathManager; }
        }

        private IFileSystem FileSystem
        {
            get { return fileSystem; }
        }

        private AnalysisLaunchParameters LaunchParameters
        {
            get { return analysisLaunchParameters; }
        }

        private ILog Log
        {
            get { return log; }
        }

        /// <summary>
        /// Returns false with importSource still null when no path was found; otherwise wraps the
        /// file that the file system returns for the path in a new ImportSource.
        /// </summary>
        public bool TryResolveSource(ImportSetout importSetout, out ImportSource importSource)
        {
            importSource = null;

            string importFile = ResolveImportFilePath(importSetout);

            if (string.IsNullOrEmpty(importFile))
                return false;

            importSource = new ImportSource(FileSystem.GetFile(importFile));
            return true;
        }

        private string ResolveImportFilePath(ImportSetout importSetout)
        {
            var pathData = importSetout.ImportConfig.Data;

            // Origins other than these four fall through to the null return, so TryResolveSource
            // fails for them.
            switch (pathData.Origin)
            {
                case ImportDataOrigin.FullPath:
                    return ResolveFullFileLocation(pathData.Path);

                case ImportDataOrigin.FileName:
                    return ResoveResultsFolderLocation(pathData.Path);

                case ImportDataOrigin.NamingPattern:
                    return ResolveWorklistBasedFileLocation(pathData.Path);

                // The dialog is attempted only when NoAppWin is not set; with it set, the case
                // breaks out and resolves to null, so the user is never prompted.
                case ImportDataOrigin.DialogSelected:
                    if (!LaunchParameters.NoAppWin)
                        return ResolveSelectedFileLocation(importSetout.ImportTarget.ImportTargetName);

                    break;
            }

            return null;
        }

        /// <summary>
        /// Returns the path unchanged if the protected file operations report that it exists,
        /// otherwise null; the naming-pattern branch also ends its lookup here.
        /// </summary>
        private string ResolveFullFileLocation(string fileName)
        {
            if (!FileOperations.FileExists(fileName))
                return null;

            return fileName;
        }

        /// <summary>
        /// Treats the configured path as a folder and picks its most recent file. The path goes to
        /// FileOperations.Execute together with a lambda that takes a folder and returns its chosen
        /// file's path. An enumeration failure is logged and gives null, and so does an empty
        /// folder, since FirstOrDefault returns null when there are no files.
        /// </summary>
        private string ResoveResultsFolderLocation(string fileName)
        {
            return FileOperations.Execute((folder) =>
            {
                try
                {
                    // Files are sorted newest first by FileDateTime, so the first one is the most
                    // recently created or written.
                    var file = FileSystem.GetFolder(folder).GetFiles("*", false).OrderByDescending(FileDateTime).FirstOrDefault();
                    return file?.Path ?? null;
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to enumerate files in folder " + fileName + ".", ex);
                }
                return null;
            }, fileName);
        }

        /// <summary>
        /// Returns the later of creation and last write time. A file copied at 10:00 whose content
        /// was last written at 09:00 gives 10:00. A file created at 10:00 and edited at 11:00 gives
        /// 11:00. Equal times return the creation time.
        /// </summary>
        private static DateTime FileDateTime(IFile file)
        {
            var creationTime = file.GetCreationTime();
            var lastWriteTime = file.GetLastWriteTime();

            if (lastWriteTime > creationTime)
                return lastWriteTime;

            return creationTime;
        }

        /// <summary>
        /// Splits the pattern into folder and file parts and maps them through the target path
        /// manager with the macros of the results path export context. It then joins the mapped
        /// folder and file name and accepts the result only if that file exists.
        /// </summary>
        private string ResolveWorklistBasedFileLocation(string namingPattern)
        {
            string folder, file;

            Paths.ParseDynamicPath(namingPattern, out folder, out file);

            var originalPath = new FilePath { FileName = file, Folder = folder };
            FilePath mappedPath = TargetPathManager.GetFilePath(originalPath, MacroSource.GetMacros(KnownMacroContexts.ResultsPathExport));
            string outputFile = System.IO.Path.Combine(mappedPath.Folder, mappedPath.FileName);

            return ResolveFullFileLocation(outputFile);
        }

        private string ResolveSelectedFileLocation(string importTargetName)
        {
            // The dialog runs through the notification window's Invoke, and whatever
            // TryOpenMeasurementsFile writes to its out argument is handed back as the path.
            return notificationScreen.Window.Invoke(() =>
            {
                // When the window exists, the dialog manager centres the dialog over it until the
                // using block ends; with no window the using block holds null, which using accepts
                // without disposing anything.
                using (Win32DialogManager dialogManager = NotificationScreen.Window != null ? Win32DialogManager.SetDialogCentered(NotificationScreen.Window) : null)
                {
                    string lastSelectedFile = null;
                    FileDialog.TryOpenMeasurementsFile(out lastSelectedFile, NotificationScreen.Window, null, "Please select worklist file for " + importTargetName);
                    return lastSelectedFile;
                }
            });
        }
    }
}
