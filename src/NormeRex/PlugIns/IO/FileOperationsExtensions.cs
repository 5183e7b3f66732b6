/*
 * Builds path-based and IFile-based file helpers on top of IProtectedFileOperations. Each disk
 * access is handed to one of its Execute overloads, so the implementation decides how failures are
 * handled. The read and copy paths check existence first: a missing file gives null from ReadText
 * and an exception from CopyTo. Copies read the whole source into a byte array and then write it,
 * creating the target folder on the way. Serialize and Deserialize add string serialization on top
 * of WriteText and ReadText.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NormeRex.Data;

namespace NormeRex.PlugIns.IO
{
    public static class FileOperationsExtensions
    {
        #region Exceptionless methods

        #region FileExists

        public static bool FileExists(this IProtectedFileOperations operations, string filePath)
        {
            // File.Exists returns false for null, empty or invalid paths rather than throwing.
            return operations.Execute(File.Exists, filePath);
        }

        #endregion

        #region FolderExists

        public static bool FolderExists(this IProtectedFileOperations operations, string folderPath)
        {
            return operations.Execute(Directory.Exists, folderPath);
        }
        #endregion

        #region Exists
        public static bool Exists(this IProtectedFileOperations operations, IFileSystemEntity entity)
        {
            // Calls the entity's own Exists inside Execute, so the same method serves both IFile
            // and IFolder.
            return operations.Execute(_ => _.Exists(), entity);
        }
        #endregion

        #region ReadText

        public static string ReadText(this IProtectedFileOperations operations, string filePath, string fallbackValue)
        {
            // A missing file returns null, not fallbackValue; fallbackValue is only what the
            // fallback Execute overload gets for a read that fails after this check.
            if (!operations.FileExists(filePath))
                return null;

            // The method group resolves to the private ReadText(string), which selects the Execute
            // overload that takes a fallback value.
            return operations.Execute(ReadText, filePath, fallbackValue);
        }

        public static string ReadText(this IProtectedFileOperations operations, string filePath)
        {
            if (!operations.FileExists(filePath))
                return null;

            return operations.Execute(ReadText, filePath);
        }

        public static string ReadText(this IProtectedFileOperations operations, IFile file)
        {
            if (!operations.Exists(file))
                return null;

            // The helper's StreamReader disposes the stream opened here.
            return operations.Execute(_ => _.OpenRead().ReadText(), file);
        }

        private static string ReadText(string filePath)
        {
            using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                return stream.ReadText();
        }

        private static string ReadText(this Stream stream)
        {
            // Disposing the reader also disposes the stream, so callers hand ownership of the
            // stream to this method.
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        #endregion

        #region WriteText

        public static void WriteText(this IProtectedFileOperations operations, string filePath, string contents)
        {
            // File.WriteAllText creates or overwrites the whole file but does not create a missing
            // parent directory, unlike the Copy path.
            operations.Execute(File.WriteAllText, filePath, contents);
        }

        #endregion

        #region CopyTo

        public static string CopyToTemp(this IProtectedFileOperations operations, string sourceFilePath, IFolder targetFolder)
        {
            // For "C:\in\data.xml" the name is a random part, which itself contains a dot,
            // followed by ".xml".
            var targetFileName = Path.GetRandomFileName() + Path.GetExtension(sourceFilePath);

            return operations.CopyTo(sourceFilePath, targetFolder, targetFileName);
        }

        public static string CopyTo(this IProtectedFileOperations operations, string sourceFilePath, IFolder targetFolder)
        {
            // Keeps the source name, so a file with the same name in targetFolder is overwritten.
            var targetFileName = Path.GetFileName(sourceFilePath);

            return operations.CopyTo(sourceFilePath, targetFolder, targetFileName);
        }

        private static string CopyTo(this IProtectedFileOperations operations, string sourceFilePath, IFolder targetFolder, string targetFileName)
        {
            // Fails before any target path is computed: ArgumentNullException for a null or empty
            // path, FileSystemOperationException for a missing file.
            assert_fileExists(operations, sourceFilePath);

            // GetFile only names the target; the file need not exist yet.
            var targetFilePath = targetFolder.GetFile(targetFileName).Path;
            // This overload overwrites an existing target and then sets its attributes to Normal.
            operations.Copy(sourceFilePath, targetFilePath);

            return targetFilePath;
        }

        public static IFile CopyTo(this IFile sourceFile, IFolder targetFolder)
        {
            // Uses the shared default instance, whose Execute lets failures propagate.
            return FileOperations.Default.CopyTo(sourceFile, targetFolder);
        }

        public static IFile CopyTo(this IProtectedFileOperations operations, IFile sourceFile, IFolder targetFolder)
        {
            assert_fileExists(operations, sourceFile);
            var targetFile = targetFolder.GetFile(sourceFile.Name);

            operations.Copy(sourceFile, targetFile);
            return targetFile;
        }

        private static void assert_fileExists(this IProtectedFileOperations operations, IFile file)
        {
            // Null and missing files raise different exception types, so callers can tell argument
            // errors from absent files.
            if (file == null)
                throw_nullFile();

            if (!operations.Exists(file))
                throw_fileDoesNotExist(file?.Path);

        }

        private static void assert_fileExists(this IProtectedFileOperations operations, string filePath)
        {
            // An empty path is treated like null and gets the same ArgumentNullException.
            if (string.IsNullOrEmpty(filePath))
                throw_nullFile();

            if (!operations.FileExists(filePath))
                throw_fileDoesNotExist(filePath);
        }

        private static void throw_nullFile()
        {
            throw new ArgumentNullException(message: "The file name cannot be null or empty.", paramName: null);
        }

        private static void throw_fileDoesNotExist(string filePath)
        {
            throw new FileSystemOperationException("The file '" + filePath + "' does not exist.");
        }
        #endregion

        #region CopyFiles

        public static void CopyFiles(this IProtectedFileOperations operations, IFolder sourceFolder, IFolder targetFolder)
        {
            // GetFiles() with the interface defaults lists only the top level, so subfolders are
            // not copied; each file keeps its name.
            foreach (var sourceFile in operations.Execute(_ => _.GetFiles(), sourceFolder))
                operations.CopyTo(sourceFile, targetFolder);
        }
        #endregion

        #region Serialize / Deserialize

        public static void Serialize<T>(this IProtectedFileOperations operations, string filePath, T model)
        {
            // Serialization runs before any write, so a serialization error leaves the target file
            // untouched.
            var xaml = model.SerializeToString();
            operations.WriteText(filePath, xaml);
        }

        public static T Deserialize<T>(this IProtectedFileOperations operations, string filePath, bool suppressErrors = false)
        {
            // With suppressErrors set, a read failure yields null through the fallback. A missing
            // file yields null in both modes, and that null goes on to DeserializeString along
            // with the flag.
            var serializedModel = suppressErrors ? operations.ReadText(filePath, null) : operations.ReadText(filePath);
            var deserializedData = serializedModel.DeserializeString<T>(suppressErrors);

            return deserializedData;
        }

        #endregion

        #region IsReadOnly
        public static bool IsReadOnly(this IProtectedFileOperations operations, string filePath)
        {
            return operations.Execute(_ =>
                                      {
                                          var fileInfo = new FileInfo(_);
                                          return fileInfo.IsReadOnly;
                                      }
                                      , filePath);
        }
        #endregion

        #endregion

        #region Copy
        public static void Copy(this IProtectedFileOperations fileOperations, IFile sourceFile, IFile targetFile)
        {
            // The whole source is loaded into memory before the target is touched, so copying a
            // file onto itself does not truncate it before it is read.
            var fileContents = fileOperations
                               .Execute(_ => _.ReadBytes(), sourceFile);

            fileOperations.Execute(_ =>
                                   {
                                       // Creates the target's containing folder first so that
                                       // WriteBytes has a folder to write into.
                                       _.GetFolder().Create();
                                       _.WriteBytes(fileContents);
                                   }
                , targetFile);
        }

        public static void Copy(this IProtectedFileOperations fileOperations, string sourceFilePath, string targetFilePath)
        {
            fileOperations.Copy(sourceFilePath, targetFilePath, overWrite: true, cleanAttributes: true);
        }

        [Obsolete("Migrate to the new FileSystem IO API")]
        public static void Copy(this IProtectedFileOperations fileOperations,
                                string sourceFilePath,
                                string targetFilePath,
                                bool overWrite,
                                bool cleanAttributes)
        {
            // Reads with FileShare.ReadWrite, so a source that another process holds open for
            // writing can still be read.
            var fileContents = fileOperations
                .Execute(readFileContents, sourceFilePath);

            // Checked with File.Exists directly, not through Execute; when overWrite is false, an
            // existing target throws before anything is written.
            if (File.Exists(targetFilePath))
            {
                if (!overWrite)
                    throw new FileSystemOperationException("Target file already exists.");
            }

            // writeFileContents opens the target with FileMode.Create, truncating any existing
            // file.
            fileOperations.Execute(writeFileContents, targetFilePath, fileContents);

            // Normal replaces every current attribute, dropping flags such as read-only and hidden
            // from the copy.
            if (cleanAttributes)
                fileOperations.Execute(clearAttributes, targetFilePath);
        }
        #endregion

        #region Private helpers

        private static byte[] readFileContents(string filePath)
        {
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var memoryStream = new MemoryStream())
            {
                fileStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        private static void writeFileContents(string filePath, byte[] fileContents)
        {
            // Missing parent folders are created before the file is opened.
            ensureDirectoryExists(filePath);

            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                fileStream.Write(fileContents, 0, fileContents.Length);
            }
        }

        private static void ensureDirectoryExists(string filePath)
        {
            // For "C:\out\a\b.txt" this is "C:\out\a"; for a bare "b.txt" it is empty and nothing
            // is created.
            var directoryName = Path.GetDirectoryName(filePath);

            var hasDirectoryName = !string.IsNullOrEmpty(directoryName);
            if (hasDirectoryName && !Directory.Exists(directoryName))
            {
                // CreateDirectory creates every missing level of the path in one call.
                var directoryInfo = Directory.CreateDirectory(directoryName);
            }
        }

        private static void clearAttributes(string targetPath)
        {
            File.SetAttributes(targetPath, FileAttributes.Normal);
        }
        #endregion
    }
}
