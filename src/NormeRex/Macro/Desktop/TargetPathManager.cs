/*
 * Turns macro-bearing folder and file-name templates into concrete paths. Macros are replaced
 * through the caller's bundle, any leftover tokens of the form <word> are rejected, and characters
 * illegal in paths or file names become spaces. Before a folder is accepted, its folders are
 * actually created through the protected file operations and then removed again. CheckFileCreation
 * probes a single file the same way. Folders returned for use end with a backslash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.IO;

namespace NormeRex.Macro.Desktop
{

    public class TargetPathManager
    {
        private readonly IProtectedFileOperations _fileOperations;
        /// <summary>
        /// Only the default templates use this style. The leftover-macro check uses its own
        /// pattern.
        /// </summary>
        private readonly IMacroKeyStyle _pathMacroStyle = KnownMacroStyles.TriBrackets;
        private const char NormalizationSymbol = ' ';
        /// <summary>
        /// The limit is checked after cleaning, so replaced characters still count toward the
        /// length.
        /// </summary>
        private const int DefaultFileNameMaxLength = 256;

        public TargetPathManager(IProtectedFileOperations fileOperations)
        {
            if (fileOperations == null) throw new ArgumentNullException(nameof(fileOperations));
            _fileOperations = fileOperations;
        }

        private IProtectedFileOperations FileOperations => _fileOperations;

        private IMacroKeyStyle PathMacroStyle => _pathMacroStyle;

        public FilePath GetDefaultResultsFilePathMacro()
        {
            return new FilePath
                   {
                       Folder = PathMacroStyle.Default.Format("MyResultsFolder"),
                       FileName = PathMacroStyle.Default.Format("ProtocolName")
                   };
        }

        public FilePath GetDefaultReportsFilePathMacro()
        {
            return new FilePath
                   {
                       Folder = PathMacroStyle.Default.Format("MyReportsFolder"),
                       FileName = PathMacroStyle.Default.Format("ProtocolName")
                   };
        }

        public void ValidateTargetFolder(string folder, IMacroBundle macrosCollection)
        {
            if (string.IsNullOrWhiteSpace(folder))
            {
                throw new TargetPathException("The folder name cannot be empty");
            }
            // The raw replaced text is used here, with no cleaning or trailing backslash, so that
            // leftover macros are found before CleanPath turns their brackets into spaces.
            string generatedFolder = GetGeneratedFolder(folder, macrosCollection, true);
            CheckMacroRemains(generatedFolder);

            generatedFolder = CleanPath(generatedFolder);
            // Creating the folders and then removing them proves the path can be written without
            // leaving new folders behind. The probe runs through the injected operations rather
            // than directly.
            FileOperations.Execute(ValidateAndCreateTargetPath, generatedFolder);
        }

        public void ValidateTargetFileName(string fileName, IMacroBundle macrosCollection)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new TargetPathException("The file name cannot be empty.");
            }

            string generatedFileName = fileName;
            // Only the name's length and the absence of leftover macros are checked. Nothing
            // touches the disk.
            generatedFileName = macrosCollection.ReplaceFileName(generatedFileName);
            CheckMacroRemains(generatedFileName);

            generatedFileName = CleanFileName(generatedFileName);

            if (generatedFileName.Length > DefaultFileNameMaxLength)
            {
                throw new TargetPathException($"The file name length can not be greater than {DefaultFileNameMaxLength} symbols.");
            }
        }

        public string GetUniqueFilePath(FilePath targetPathConfig, string extension, IMacroBundle macrosCollection, bool allowNonIndexedFileName = false)
        {
            var cleanPathConfig = GenerateCleanFilePath(targetPathConfig, macrosCollection);
            // The folder and file name have already been validated, created as a probe, and
            // cleaned before a unique name is generated.
            return Paths.GenerateUnique(cleanPathConfig.Folder, cleanPathConfig.FileName, extension, allowNonIndexedFileName);
        }

        public FilePath GetFilePath(FilePath targetPathConfig, IMacroBundle macrosCollection)
        {
            return GenerateCleanFilePath(targetPathConfig, macrosCollection);
        }

        public string GetFilePathNonValidated(FilePath targetPathConfig, string extension, IMacroBundle macrosCollection)
        {
            // Unlike GenerateCleanFilePath, nothing is validated and the disk is not accessed, so
            // leftover macros and unreachable folders pass through.
            string generatedFolder = GetGeneratedFolder(targetPathConfig.Folder, macrosCollection);
            string generatedFileName = CleanFileName(macrosCollection.ReplacePath(targetPathConfig.FileName));
            return Path.Combine(generatedFolder, generatedFileName + extension);
        }

        public FilePath GenerateCleanFilePath(FilePath targetPathConfig, IMacroBundle macrosCollection)
        {
            // Either validation step can throw TargetPathException, so the result is built only
            // for paths that have passed both checks.
            ValidateTargetFolder(targetPathConfig.Folder, macrosCollection);
            ValidateTargetFileName(targetPathConfig.FileName, macrosCollection);

            string generatedFolder = GetGeneratedFolder(targetPathConfig.Folder, macrosCollection);
            string generatedFileName = CleanFileName(macrosCollection.ReplacePath(targetPathConfig.FileName));

            return new FilePath { Folder = generatedFolder, FileName = generatedFileName };
        }

        public bool ContainsMacros(string path)
        {
            return GetMacrosCount(path) > 0;
        }

        public string CleanPath(string path)
        {
            // Only text after the first colon is cleaned, which keeps a drive prefix intact. For
            // example, "C:\a?b*" becomes "C:" plus "\a b ". With no colon, the index is -1, so the
            // root is empty and the whole string is cleaned.
            var dirSeparatorIndex = path.IndexOf(":", StringComparison.Ordinal);

            string rootDir = path.Substring(0, dirSeparatorIndex + 1);
            string pathFromRootDir = path.Substring(dirSeparatorIndex + 1);

            var invalidPathChars = Path.GetInvalidPathChars().ToList();
            invalidPathChars.Add('?');
            // The colon is added so that any colon after the drive prefix is replaced.
            invalidPathChars.Add(':');
            invalidPathChars.Add('*');
            pathFromRootDir = CleanString(pathFromRootDir, invalidPathChars);

            return rootDir + pathFromRootDir;
        }

        public string CleanFileName(string fileName)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars().ToList();
            return CleanString(fileName, invalidFileNameChars);
        }

        /// <summary>
        /// Probes writability by creating and deleting an empty file, or by opening an existing file
        /// for writing and leaving it as it is; folders created for the probe are removed even when
        /// it fails.
        /// </summary>
        public void CheckFileCreation(string path)
        {
            // A bare file name has no directory part and is rejected below.
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                var newDirs = TryCreateFolder(dir, out var existDir);
                try
                {
                    bool existed = File.Exists(path);
                    // An existing file is opened with Open so its content is kept. Otherwise
                    // CreateNew is used, and the empty file is deleted afterwards.
                    using (new FileStream(path, existed ? FileMode.Open : FileMode.CreateNew, FileAccess.Write))
                    {
                    }
                    if (!existed)
                        File.Delete(path);
                }
                catch (Exception)
                {
                    // Every failure, including a problem while deleting the probe file, is
                    // reported as the same message.
                    throw new TargetPathException("Failed to create file " + Path.GetFileName(path) + ".");
                }
                finally
                {
                    // This runs on success and on failure, so any folders created only for the
                    // probe are removed.
                    DeleteFolder(newDirs, existDir);
                }
            }
            else
            {
                throw new TargetPathException("Cannot find part of the file path.");
            }
        }

        private string GetGeneratedFolder(string targetPath, IMacroBundle macrosCollection, bool allowEmptyValues = false)
        {
            var generateFolder = macrosCollection.ReplacePath(targetPath);
            if (allowEmptyValues)
                return generateFolder;
            // For example, "D:\Out|x" becomes "D:\Out x\". The added separator lets callers append
            // a file name directly.
            return CleanPath(generateFolder) + "\\";
        }

        private void CheckMacroRemains(string path)
        {
            int macroCount = GetMacrosCount(path);
            if (macroCount > 0)
            {
                throw new InvalidTargetPathMacrosException($"The string contains [{macroCount}] not replaced macros.");
            }
        }

        private int GetMacrosCount(string path)
        {
            // This counts any run of word characters in angle brackets, so "<A><B>" gives 2 and "<
            // A>" gives 0.
            Regex macroRegex = new Regex(@"<\w+>");
            var macros = macroRegex.Matches(path);
            return macros.Count;
        }

        private string CleanString(string cleanedStr, IReadOnlyList<char> normalizedChars)
        {
            for (int i = 0; i < cleanedStr.Length; i++)
            {
                if (normalizedChars.Contains(cleanedStr[i]))
                    cleanedStr = cleanedStr.Replace(cleanedStr[i], NormalizationSymbol);
            }
            return cleanedStr;
        }

        private void ValidateAndCreateTargetPath(string path)
        {
            var newDirs = TryCreateFolder(path, out var existDir);
            DeleteFolder(newDirs, existDir);
        }

        private void DeleteFolder(List<string> dirs, string existDir)
        {
            try
            {
                // The list runs from shallowest to deepest and the full joined path is deleted
                // before the last name is dropped. For created "a", "b" under "C:\", this deletes
                // "C:\a\b" and then "C:\a".
                for (int i = dirs.Count - 1; i >= 0; i--)
                {
                    Directory.Delete(Path.Combine(existDir, string.Join("\\", dirs)));
                    dirs.RemoveAt(i);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private List<string> TryCreateFolder(string path, out string existingPath)
        {
            if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
            {
                throw new TargetPathException("The target path must be a valid rooted local system path.");
            }

            // Checking the root first turns a missing drive or unreachable share into a clear
            // message before the upward walk starts.
            CheckIfRootDirectoryExist(path);

            List<string> newDirs = new List<string>();
            existingPath = path;

            // The walk goes up until it reaches a folder that exists, collecting names
            // deepest-first. For "C:\a\b" with only "C:\" present, the list ends as ["b","a"] and
            // the existing path is "C:\".
            while (!Directory.Exists(existingPath))
            {
                var dirName = new DirectoryInfo(existingPath).Name;
                var parent = Directory.GetParent(existingPath)?.FullName;
                if (parent == null)
                    throw new TargetPathException($"The folder {path} cannot be created.");
                existingPath = parent;
                newDirs.Add(dirName);
            }

            string targetDirectory = existingPath;
            try
            {
                // Reversing the list lets folders be created parent-first. The same order is what
                // DeleteFolder relies on.
                newDirs.Reverse();

                foreach (string d in newDirs)
                {
                    targetDirectory = Path.Combine(targetDirectory, d);
                    var dirInfo = Directory.CreateDirectory(targetDirectory);
                }
            }
            catch (Exception)
            {
                // If creation fails partway, the folders already made stay in place, because the
                // list is not returned.
                throw new TargetPathException($"{path} cannot be accessed.");
            }

            return newDirs;
        }

        private void CheckIfRootDirectoryExist(string path)
        {
            //In case when drive doesn't exist or network path is incorrect
            var pathRoot = Path.GetPathRoot(path);
            if (!Directory.Exists(pathRoot))
            {
                throw new TargetPathException($"{pathRoot} cannot be accessed.");
            }
        }
    }

    public class TargetPathException : Exception
    {
        public TargetPathException(string message) : base(message)
        {
        }
    }

    public class InvalidTargetPathMacrosException : TargetPathException
    {
        public InvalidTargetPathMacrosException(string message) : base(message)
        {
        }
    }
}
