using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
    public static partial class TargetPathHelper
    {
        /// <summary>
        /// Every invalid path or file-name character is replaced with a space, not removed, so the
        /// length of the name stays the same.
        /// </summary>
        private const char ReplacementChar = ' ';
        /// <summary>
        /// This limit is checked against the cleaned file name only. The folder part is not
        /// counted.
        /// </summary>
        private const int MaxFileNameLength = 256;

        /// <summary>
        /// Validates that given folder can be resolved based on the macros provided and can exist as a local path in context of Windows OS
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="macrosCollection"></param>
        /// <param name="folderMacro"></param>
        /// <param name="impersonateFileAction"></param>
        public static void ValidateTargetFolder(string folder, Dictionary<string, Func<string>> macrosCollection,
                                                KeyValuePair<string, Func<string>> folderMacro,
                                                Action<Action<string>, string> impersonateFileAction)
        {
            if(string.IsNullOrWhiteSpace(folder))
                throw new TargetPathException("The folder name cannot be empty");

            // The folder macro is inserted last and is not cleaned. Any "<name>" text left after
            // this step makes the next check throw.
            var resolvedFolder = DerivePath(folder, macrosCollection, folderMacro, true);
            //Checks if any macros remained, which indicates - that some String.Format replacement is missing
            CheckThatEverythingIsReplaced(resolvedFolder);
            // The drive part up to the first colon is kept as it is. Everything after it is
            // cleaned.
            resolvedFolder = CleanPath(resolvedFolder);
            // Directory creation can run through the caller's delegate, for example to act as
            // another account. The delegate gets CreateDirectory and the path.
            if(impersonateFileAction != null)
                impersonateFileAction(CreateDirectory, resolvedFolder);
            else
                CreateDirectory(resolvedFolder);
        }

        /// <summary>
        /// Validates that file name specified can be resolved with the macros provided and is a valid file name for the machine.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="macrosCollection"></param>
        public static void ValidateTargetFileName(string fileName, Dictionary<string, Func<string>> macrosCollection)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                throw new TargetPathException("The file name cannot be empty.");

            // Macro values are cleaned of file-name characters before they are inserted. Example:
            // a value "a/b" becomes "a b".
            var resolvedMacros = ReplaceMacros(fileName, macrosCollection, true);
            //Checks if any macros remained, which indicates - that some String.Format replacement is missing
            CheckThatEverythingIsReplaced(resolvedMacros);
            var resultFileName = CleanFileName(resolvedMacros);

            // Example: a name of 257 characters after cleaning throws. A name of 256 characters
            // passes.
            if (resultFileName.Length > MaxFileNameLength)
                throw new TargetPathException(string.Format("The file name length can not be greater than {0} symbols.", MaxFileNameLength));
        }

        /// <summary>
        /// Generates a unique file path that can be accessed within an application
        /// </summary>
        /// <param name="targetPathConfig"></param>
        /// <param name="extension"></param>
        /// <param name="macrosCollection"></param>
        /// <param name="folderMacros"></param>
        /// <param name="impersonateFileAction"></param>
        /// <param name="allowNonIndexedFileName"></param>
        /// <returns></returns>
        public static string GetUniqueFilePath(this FilePath targetPathConfig, string extension,
                                               Dictionary<string, Func<string>> macrosCollection,
                                               KeyValuePair<string, Func<string>> folderMacros,
                                               Action<Action<string>, string> impersonateFileAction,
                                               bool allowNonIndexedFileName = false)
        {
            string folder;
            string fileNameCore;
            // This validates and resolves the folder and the file-name core. The core has no
            // extension yet.
            GenerateCleanFilePath(targetPathConfig, macrosCollection, folderMacros, impersonateFileAction, out folder, out fileNameCore);

            // The index, such as " (1)", goes between the core and the extension.
            return FilePathHelper.GenerateUniqueFileNameInFolder(folder, fileNameCore, extension,
                allowNonIndexedFileName);
        }

        /// <summary>
        /// Generates a clean, accessible (targetable) file path 
        /// </summary>
        /// <param name="targetPathConfig"></param>
        /// <param name="extension"></param>
        /// <param name="macrosCollection"></param>
        /// <param name="folderMacros"></param>
        /// <param name="impersonateFileAction"></param>
        /// <param name="cleanFolder">The cleaned up file path, based on templates and macros provided</param>
        /// <param name="cleanFileName"></param>
        public static void GetFilePath(this FilePath targetPathConfig, string extension,
                                       Dictionary<string, Func<string>> macrosCollection,
                                       KeyValuePair<string, Func<string>> folderMacros,
                                       Action<Action<string>, string> impersonateFileAction,
                                       out string cleanFolder, out string cleanFileName)
        {
            GenerateCleanFilePath(targetPathConfig, macrosCollection, folderMacros, impersonateFileAction, out cleanFolder, out cleanFileName);
        }

        /// <summary>
        /// Both parts are validated first, so invalid templates throw before anything is resolved.
        /// They are then resolved a second time without the validation flags. Each macro delegate
        /// is called once per pass.
        /// </summary>
        public static void GenerateCleanFilePath(this FilePath targetPathConfig,
                                       Dictionary<string, Func<string>> macrosCollection,
                                       KeyValuePair<string, Func<string>> folderMacros,
                                       Action<Action<string>, string> impersonateFileAction,
                                       out string resolvedFolder, out string resolvedFileName)
        {
            ValidateTargetFolder(targetPathConfig.Folder, macrosCollection, folderMacros, impersonateFileAction);
            ValidateTargetFileName(targetPathConfig.FileName, macrosCollection);

            // In this call the folder comes back cleaned and ending with a backslash.
            resolvedFolder = DerivePath(targetPathConfig.Folder, macrosCollection, folderMacros);
            resolvedFileName = CleanFileName(ReplaceMacros(targetPathConfig.FileName, macrosCollection));
        }

        private static string DerivePath(string folder, Dictionary<string, Func<string>> macrosCollection,
                                         KeyValuePair<string, Func<string>> folderMacros, bool replace = false)
        {
            var resolvedMacros = ReplaceMacros(folder, macrosCollection);
            var result = resolvedMacros;
            // The folder macro is applied after the main collection and its value is inserted raw.
            // Its path separators must be kept.
            result = ReplaceMacros(result, new[] { folderMacros }, false);

            // With replace true, the uncleaned path is returned without a trailing backslash, so
            // the caller can check for leftover macros first.
            return !replace ? CleanPath(result) + @"\" : result;
        }

        /// <summary>
        /// Replaces macros with actual values in string
        /// </summary>
        /// <param name="inputString"></param>
        /// <param name="macrosCollection">
        /// The collection of macros Key=Replacement symbols (In format "<macro>"), Value = Function that returns the value of Macro   
        /// </param>
        /// <param name="replace">
        /// Are symbols to be replaced or saved exactly as provided?
        /// </param>
        /// <returns></returns>
        public static string ReplaceMacros(string inputString, IEnumerable<KeyValuePair<string, Func<string>>> macrosCollection,
                                           bool replace = true)
        {
            // The macros are applied in collection order. A value that contains another macro's
            // key may get replaced later. Each delegate is called only when its key is present.
            foreach (var macro in macrosCollection)
            {
                if (inputString.Contains(macro.Key))
                    inputString = inputString.Replace(macro.Key,
                                                               replace ? CleanMacroValue(macro.Value()) : macro.Value());
            }

            return inputString;
        }

        /// <summary>
        /// Checks for wrongly replaced macros - When the end string contains macro symbols such as <>, that means 
        /// that macro is present, but not defined in collection of macros provided.
        /// </summary>
        /// <param name="inputString"></param>
        /// <exception cref="TargetPathException"></exception>
        private static void CheckThatEverythingIsReplaced(string inputString)
        {
            // Only "<word>" forms count as leftover macros. A lone "<" or ">" is not reported
            // here.
            var regexPatternForMacros = new Regex(@"<\w+>");
            var regexMatches = regexPatternForMacros.Matches(inputString);
            if (regexMatches.Count != 0)
                throw new TargetPathException(
                    string.Format("The string contains [{0}] not replaced macros.", regexMatches.Count));
        }

        private static string RemoveSpecialCharactersFromString(string inputString, List<char> invalidChars)
        {
            // Replace changes every copy of the character at once, so later copies are already
            // spaces when the loop reaches them.
            for (int card = 0; card < inputString.Length; card++)
            {
                //If any possible special characters are included in string
                if (invalidChars.Contains(inputString[card]))
                {
                    //Replace special symbol with a space
                    inputString = inputString.Replace(inputString[card], ReplacementChar);
                }
            }

            return inputString;
        }
        #region Minimal file naming convention

        
        /// <summary>
        /// Goes through the supplied path remove the "invalid characters" that the operation is system is not able to process.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string CleanPath(string path)
        {
            //To prevent the folders names from being getting cleaned - strip out the first part of the path
            int indexOfColon = path.IndexOf(":", StringComparison.Ordinal);
            // With no colon, IndexOf returns -1, so firstPart is empty and the whole path is
            // cleaned.
            var firstPart = path.Substring(0, indexOfColon + 1);
            var drivelessString = path.Substring(indexOfColon + 1);

            var invalidParts = Path.GetInvalidPathChars().ToList();
            invalidParts.Add('?');
            // Colons after the first one are replaced as well. This leaves only the drive colon in
            // the path.
            invalidParts.Add(':');
            invalidParts.Add('*');
            drivelessString = RemoveSpecialCharactersFromString(drivelessString, invalidParts);
            return String.Concat(firstPart, drivelessString);
        }

        /// <summary>
        /// Goes through the supplied path remove the "invalid characters" that the operation is system is not able to process.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string CleanFileName(string fileName)
        {
            // The file-name set includes path separators. Any slash in a name becomes a space.
            var invalidParts = Path.GetInvalidFileNameChars().ToList();
            return RemoveSpecialCharactersFromString(fileName, invalidParts);
        }

        #endregion Minimal file naming convention

        #region Path operations

        #region Create directory_when_needed

        private static void CreateDirectory(string targetDirectory)
        {
            
            // An existing folder is left alone.
            if (Directory.Exists(targetDirectory))
                return;

            string folder;
            // The missing folders are created and then handed to the removal step. This means the
            // call tests that the folders can be created.
            var createdDirs = createDirectory_whenNeeded(targetDirectory, out folder);
            createDirectories_DoOrDeleteIt(createdDirs, folder);
        }
       
        /// <summary>
        /// If the file can be created (the full file path exists) - directories do exists - it's OK to return. 
        /// Otherwise - located and build the directories that does not exist yet.
        /// </summary>
        /// <param name="path"></param>
        public static void CheckFileCreation(string path)
        {
            // A path with no directory part, such as a bare file name or a root, throws the
            // "Cannot find part" error.
            var directoryName = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directoryName))
            {
                List<string> createdDirs;
                string folder;
                createdDirs = createDirectory_whenNeeded(directoryName, out folder);

                try
                {
                    // Creating and deleting an empty file proves that writing is allowed. If a
                    // file already exists at this path, it is opened for writing and left as it is.
                    if (File.Exists(path))
                    {
                        using (File.Open(path, FileMode.Open, FileAccess.Write)) { }
                        return;
                    }
                    using (File.Create(path)) { }
                    File.Delete(path);
                    return;
                }
                catch (Exception)
                {
                    throw new TargetPathException("Failed to create file " + Path.GetFileName(path) + ".");
                }
                finally
                {
                    // This runs on both success and failure, so the folders created for the test
                    // are always handed back for removal.
                    createDirectories_DoOrDeleteIt(createdDirs, folder);
                }
            }
            else
            {
                throw new TargetPathException("Cannot find part of the file path.");
            }
        }

        /// <summary>
        /// This method is fail-safe, and does not throw exception. Removes the directories crated so far.
        /// </summary>
        /// <param name="createdDirs"></param>
        /// <param name="folder"></param>
        private static void createDirectories_DoOrDeleteIt(List<string> createdDirs, string folder)
        {
            try
            {
                // The removal goes from the deepest folder upward, and each folder must be empty.
                // The first failure stops the loop, and the error is ignored.
                for (var i = createdDirs.Count - 1; i >= 0; i--)
                {
                    Directory.Delete(Path.Combine(folder, string.Join("\\", createdDirs)));
                    createdDirs.RemoveAt(i);
                }
            }
            catch (Exception)
            {
            }
        }

        private static List<string> createDirectory_whenNeeded(string targetDirectory, out string folder)
        {
            // Relative or empty paths are rejected before anything touches the disk.
            if (string.IsNullOrEmpty(targetDirectory) || !Path.IsPathRooted(targetDirectory))
                throw new TargetPathException("The target path must be a valid rooted local system path.");

            //If the folder is missing - the folders inside are also missing too. We need to build folders tree to the path
            var dirsStructure = new List<string>();
            folder = targetDirectory;
            // This walks up to the nearest existing ancestor and collects the missing folder names
            // from the deepest one upward. Reaching the root without finding one throws.
            while (!Directory.Exists(folder))
            {
                var shortestFolderPaths = new DirectoryInfo(folder).Name;
                var parentDir = Directory.GetParent(folder);
                var dirName = parentDir != null ? parentDir.FullName : null;
                if (dirName == null)
                    throw new TargetPathException(@"The folder " + targetDirectory + " cannot be created.");

                folder = dirName;
                dirsStructure.Add(shortestFolderPaths);
            }

            var folderToCreate = folder;
            try
            {
                // The list is reversed so that each parent is created before its child. The
                // returned list keeps this top-down order.
                dirsStructure.Reverse();
                foreach (var dirToCreate in dirsStructure)
                {
                    folderToCreate = Path.Combine(folderToCreate, dirToCreate);
                    DirectoryInfo dir1 = Directory.CreateDirectory(folderToCreate);
                }
            }
            catch (Exception ex)
            {
                // The message names the first folder that could not be created. The original
                // exception is kept as the inner exception.
                throw new TargetPathException(@"The folder " + folderToCreate + " cannot be created. The folder is read-only.", ex);
            }
            return dirsStructure;
        }
        #endregion create directory_when_needed

        #endregion path operations

        /// <summary>
        /// A macro value becomes part of a folder or file name, so it is cleaned like a file name:
        /// path separators and other invalid file-name characters are replaced with a space.
        /// </summary>
        private static string CleanMacroValue(string macroValue)
        {
            return CleanFileName(macroValue);
        }
    }

    /// <summary>
    /// This is the single exception type for path validation and creation failures. Its message is
    /// meant to be shown as it is.
    /// </summary>
    public class TargetPathException : Exception
    {
        public TargetPathException()
        {
        }

        public TargetPathException(string message) : base(message)
        {
        }

        public TargetPathException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
