using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using DLogs;
using System.Net;

namespace QuavaRia
{
    /// <summary>
    /// Many helper functions for files.
    /// </summary>
    public static class FileHelpers
    {
        /// <summary>
        /// Uses solution at http://support.microsoft.com/default.aspx?scid=kb;en-us;323341&Product=vbs
        /// </summary>
        public static byte[] CreateBuffer(string filePath)
        {
            // The array has one more byte than the file, and that last byte is always zero.
            // CreateFileFromBuffer writes everything except the last byte, so a buffer from here
            // is written back at the file's original size.
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filePath));

            FileStream theFile = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            long fileLength = theFile.Length;

            Byte[] bytes = new Byte[fileLength + 1];
            int numBytesToRead = bytes.Length;
            int numBytesRead = theFile.Read(bytes, 0, numBytesToRead);

            theFile.Close();

            return bytes;
        }

        /// <summary>
        /// Uses solution at http://support.microsoft.com/default.aspx?scid=kb;en-us;323341&Product=vbs
        /// </summary>
        public static void CreateFileFromBuffer(byte[] abyte, string filePathTarget)
        {
            // Expects a buffer laid out as CreateBuffer makes it, with one extra trailing byte,
            // which is left out when writing.
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filePathTarget));

            // The old file must be removed first because FileMode.CreateNew throws IOException if
            // the target already exists.
            ZapFile(filePathTarget);

            FileStream theFile = new FileStream(filePathTarget, FileMode.CreateNew);
            // Writes Length - 1 bytes. An empty array gives a count of -1, and the write throws.
            theFile.Write(abyte, 0, (abyte.Length) - 1);
            theFile.Close();
        }

        /// <summary>
        /// Delete a file.
        /// </summary>
        /// <param name="filePath">The file to be deleted.</param>
        public static void ZapFile(string filePath)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filePath));

            if (File.Exists(filePath))
            {
                // Clears read-only and other attributes first, because File.Delete throws on a
                // read-only file.
                File.SetAttributes(filePath, FileAttributes.Normal);
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Removes all files from the specified directory that match the specified search path string.
        /// </summary>
        /// <param name="directory">The directory containing files to delete.</param>
        /// <param name="searchPath">The search path filter (e.g. @"*.mp3")</param>
        public static int ZapFiles(string directory, string searchPath)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(directory));
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(searchPath));
            System.Diagnostics.Debug.Assert(Directory.Exists(directory));

            // Only files directly in this folder are matched, not files in its subfolders.
            string[] filesToDelete = Directory.GetFiles(directory, searchPath);

            // This is the number of matches found, counted before any deletion is tried.
            int numRemoved = filesToDelete.Length;

            foreach (string f in filesToDelete)
            {
                ZapFile(f);
            }

            return numRemoved;
        }

        /// <summary>
        /// Deletes all files in the given list, regardless of their directory.
        /// </summary>
        public static void ZapFiles(List<string> filePathsToDelete)
        {
            foreach (string filePathToDelete in filePathsToDelete)
            {
                ZapFile(filePathToDelete);
            }
        }

        /// <summary>
        /// Deletes all files and the containing directory.
        /// </summary>
        public static void ZapFolder(string directory)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(directory));

            if (Directory.Exists(directory))
            {
                // The files in every subfolder are cleared first, each with its attributes reset.
                // Directory.Delete with recursion fails on read-only files, so this step must come
                // before it.
                string[] allDirectories = DirectoryHelpers.GetAllSubDirectories(directory);

                if (allDirectories.Length > 0)
                {
                    foreach (string subDirectory in allDirectories)
                    {
                        ZapFiles(subDirectory,  "*.*");
                    }
                }

                int numRemoved = ZapFiles(directory, "*.*");
                // Removes the now-empty tree. Any folder marked read-only can still make this
                // throw.
                Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// Removes all the files in all subdirectories (not the current one!)
        /// </summary>
        public static void ZapSubFolders(string directory)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(directory));
            System.Diagnostics.Debug.Assert(Directory.Exists(directory));

            string[] allDirectories = DirectoryHelpers.GetAllSubDirectories(directory);

            foreach (string subDirectory in allDirectories)
            {
                // Every entry returned by GetAllSubDirectories is passed to ZapFolder. Deleting a
                // folder also removes its subfolders, so later entries may already be gone, and
                // ZapFolder skips them.
                ZapFolder(subDirectory);
            }
        }

        /// <summary>
        /// Move a file to another name or directory, prune existing folder
        /// </summary>
        /// <param name="filePathSource">The file to be moved.</param>
        /// <param name="filePathDestination">The destination path to be moved to.</param>
        public static void SafeMove(string filePathSource, string filePathDestination)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filePathSource));
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filePathDestination));

            // The full paths are compared ignoring case, so two spellings of the same file are
            // caught before ZapFile could delete the source.
            if (string.Equals(Path.GetFullPath(filePathSource), Path.GetFullPath(filePathDestination), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // File.Move throws if the destination exists, so any existing file there is deleted
            // first, whatever its attributes.
            ZapFile(filePathDestination);
            File.Move(filePathSource, filePathDestination);
        }


        /// <summary>
        /// Get and return the size of the specified file
        /// </summary>
        public static long GetFileSize(string filePath)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filePath));

            FileInfo fi = new System.IO.FileInfo(filePath);
            // Throws FileNotFoundException when the file does not exist.
            return fi.Length;
        }

        /// <summary>
        /// Checks that the passed string can be used as a filename.
        /// </summary>
        public static void CheckFilenameSyntax(string strFilename)
        {
            if (strFilename == null)
            {
                throw new ArgumentNullException("strFilename");
            }
            if (strFilename.Length == 0)
            {
                throw new ArgumentException("Attempting to use a blank file name.");
            }
            // The invalid-character check comes before the whitespace check, so a name with both
            // problems reports invalid characters.
            if (strFilename.IndexOfAny(Path.GetInvalidFileNameChars()) != (-1))
            {
                throw new ArgumentException("Attempting to use a filename which contains invalid characters.");
            }
            if (strFilename.Trim().Length == 0)
            {
                throw new ArgumentException("Attempting to use a filename comprising only of whitespace.");
            }
        }

        /// <summary>
        /// This method "fixes" filenames to be valid by removing odd characters.
        /// Note: It does NOT check for complete path, maximum length, etc.!
        /// </summary>
        /// <param name="strFilename">A filename to fix into a syntactically valid filename.</param>
        public static string MakeFilenameValid(string strFilename)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(strFilename));

            // Trim out silly whitespace.
            strFilename = strFilename.Trim();

            // Replace invalid file characters with a hyphen.
            char[] aInvalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (char cInvalidFileNameChar in aInvalidFileNameChars)
            {
                // Each invalid character becomes '-'. For example, "a:b?c" becomes "a-b-c".
                strFilename = strFilename.Replace(cInvalidFileNameChar, '-');
            }

            // Just check we've got an OK filename.
            CheckFilenameSyntax(strFilename);

            return strFilename;
        }

        /// <summary>
        /// Checks the passed string to see whether if can be used as a main filename.
        /// Namely, filenames cannot end with a dot character or a space.
        /// </summary>
        public static void CheckFilenameSyntaxMain(string strMainFilename)
        {
            // First, check it's a valid filename in the general case.
            CheckFilenameSyntax(strMainFilename);

            // CheckFilenameSyntax has already rejected empty names, so the last index here is
            // always valid.
            char cLastChar = strMainFilename[strMainFilename.Length - 1];
            if (cLastChar == ' ')
            {
                throw new ArgumentException("Attempting to use a filename containing a trailing space.");
            }
            if (cLastChar == '.')
            {
                throw new ArgumentException("Attempting to use a main filename containing a trailing period.");
            }
        }

        /// <summary>
        /// Checks the passed filename to see whether is a valid pure filename.
        /// In other words, if contains any directory symbols, it errors.
        /// </summary>
        /// <param name="variableName">Simply used for the exception error message.</param>
        public static void CheckFilenameContainsNoDirectorySymbols(string filename, string variableName)
        {
            // Backslash, forward slash and colon all count as directory symbols, so "C:file" is
            // rejected as well as "dir\file".
            char[] invalidDirectoryChars = @"\/:".ToCharArray();

            int index = filename.IndexOfAny(invalidDirectoryChars);
            if (index != -1)
            {
                // The message places the whole filename where it names the symbol, and the found
                // character where it names the index.
                throw new ArgumentException(string.Format("Parameter {0} representing the filename is actually a fully qualified filename, because it contains the directory symbol \"{1}\" at index {2}. Only pure (no directory symbols) filenames are allowed.", variableName, filename, filename[index]));
            }
        }

        /// <summary>
        /// Checks the passed list of file paths, containing no duplicate filenames from their paths.
        /// </summary>
        public static bool ContainsDuplicateMainFilenames(List<string> files)
        {
            List<string> filenamesSoFar = new List<string>();

            foreach (string filePath in files)
            {
                // Comparison is by exact name and case sensitive, so "A.txt" and "a.txt" in
                // different folders are not counted as duplicates.
                string filename = Path.GetFileName(filePath);
                if (filenamesSoFar.Contains(filename))
                {
                    return true;
                }
                filenamesSoFar.Add(filename);
            }

            return false;
        }

        /// <summary>
        /// Compares two text files line by line and returns the percentage of matching lines.
        /// </summary>
        public static int FileCompareLineByLine(string strFilePath1, string strFilePath2)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(strFilePath1));
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(strFilePath2));

            // Open the files using .NET wrappers.
            System.IO.StreamReader SR1 = new System.IO.StreamReader(strFilePath1);
            System.IO.StreamReader SR2 = new System.IO.StreamReader(strFilePath2);

            // Declare some counters.
            long intMatched = 0;
            // Line counts include the final read that returns null, so each count ends one higher
            // than the file's real number of lines.
            long intLine1 = 0;
            long intLine2 = 0;
            string strLine1 = "";
            string strLine2 = "";

            do
            {
                //Check that we haven't encountered the end of the file already (which shouldn't happen as they should be teh same length).
                if (strLine1 != null)
                {
                    // Read a line and increment the counter.
                    strLine1 = SR1.ReadLine();
                    intLine1++;
                }
                // Once a file is used up, its line stays null and its counter stops. From then on
                // the counters differ, and no further matches are counted.
                if (strLine2 != null)
                {
                    // Read a line and increment the counter.
                    strLine2 = SR2.ReadLine();
                    intLine2++;
                }
                // Lines count as matching only while both files are at the same line number. The
                // final read where both return null also counts as a match.
                if (intLine1 == intLine2)
                {
                    // If the contents of the lines match, increment the matches count.
                    if (strLine1 == strLine2)
                    {
                        intMatched += 1;
                    }
                }
                // We reached the end of the file with no errors (just need to check one).
            } while (strLine1 != null || strLine2 != null);

            // Close the files now we've finished reading from them.
            SR1.Close();
            SR2.Close();

            // Return the percentage of how similar they are.
            // NOTE: Returns an integer (rounds DOWN if need be).
            return (int)(((double)intMatched / intLine1) * 100);
        } // FileComapareLineByLine

        /// <summary>
        /// Compares two files to see if they are equal.
        /// </summary>
        public static bool FileCompare(string strFilePath1, string strFilePath2)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(strFilePath1));
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(strFilePath2));

            // Only an exact string match counts as the same file. Other paths to the same file are
            // read and compared byte by byte.
            if (strFilePath1 == strFilePath2)
            {
                return true;
            }

            // Open both files as read-only.
            FileStream fileStream1 = new FileStream(strFilePath1, FileMode.Open, FileAccess.Read);
            FileStream fileStream2 = new FileStream(strFilePath2, FileMode.Open, FileAccess.Read);

            // If the files are different sizes, they obviously aren't the same.
            if (fileStream1.Length != fileStream2.Length)
            {
                // Close the files.
                fileStream1.Close();
                fileStream2.Close();

                return false;
            }

            // Define some comparison variables.
            int file1byte;
            int file2byte;

            // Read bytes until we reach a mismatched pair, or find 2 end-of-files.
            do
            {
                // Read a byte from each file and compare them.
                file1byte = fileStream1.ReadByte();
                file2byte = fileStream2.ReadByte();
            }
            while (file1byte == file2byte && file1byte != -1);

            // Close the files.
            fileStream1.Close();
            fileStream2.Close();

            // Return the byte difference - 0 if they've all matched (i.e. false).
            return ((file1byte - file2byte) == 0);
        }


        /// <summary>
        ///  Returns a path to a file which is guaranteed not to exist.
        /// </summary>
        public static string CreateTempFilename()
        {
            // Logs a fixed text; the temp folder path itself is not added.
            EventLogger.WriteDebugInformation(@"Temp directory path is ");

            // GetTempFileName creates an empty file as well as returning its name. It is deleted
            // below so that the caller gets a free path.
            string filepath = Path.GetTempFileName();

            EventLogger.WriteDebugInformation(@"Created temp file path is "+filepath);

            // right now we look to see if this file doesn't exist.
            FileHelpers.ZapFile(filepath);

            return filepath;
        }

        /// <summary>
        /// Replaces the ".tmp" ending. The new path is different from the file GetTempFileName
        /// created, so that empty .tmp file stays on disk.
        /// </summary>
        public static string CreateTempFilenameWithExtension(string extension)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(extension));

            string filepath = Path.GetTempFileName();

            // Now overwrite the temp filename's extension with the one we actually want.
            filepath = System.IO.Path.ChangeExtension(filepath, extension);

            // right now we look to see if this file doesn't exist.
            FileHelpers.ZapFile(filepath);

            return filepath;
        }

        /// <summary>
        /// The date and time are formatted with the current culture. Separators such as '/' and ':'
        /// are changed to '-' by MakeFilenameValid. The result can repeat within the same second.
        /// </summary>
        public static string CreateFilenameFromTimeNow(string extension)
        {
           return MakeFilenameValid(DateTime.Now.ToLocalTime().ToString() + @"."  + extension);
        }

        /// <summary>
        /// Keeps generating GUID names until one does not exist in the folder. A clash is very
        /// unlikely, so the loop almost always runs once.
        /// </summary>
        public static string CreateTempFilename(string directory, string extension)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(directory));
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(extension));

            string filePath;
            do
            {
                filePath = Path.Combine(directory, CreateFilenameFromNewGuid(extension));
            }
            while(File.Exists(filePath));

            return filePath;
        }

        /// <summary>
        /// Given a request to create a file with a given name, this returns a filename unique to the given directory.
        /// E.g.  Create c:\cool.txt, and if that already exists, the returned path will be c:\cool(1).txt,
        /// and if that already exists, c:\cool(2).txt, and so on.
        /// </summary>
        public static string CreateFilenameUnique(string directory, string filenameMain, string filenameExtension)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(directory));
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filenameMain));
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filenameExtension));
            System.Diagnostics.Debug.Assert(Directory.Exists(directory));

            string filePathOriginal = Path.Combine(directory, filenameMain);

            string filePath = filePathOriginal;
            // Accepts the extension with or without its leading dot.
            if (!filenameExtension.StartsWith(@"."))
            {
                filenameExtension = @"." + filenameExtension;
            }
            filePath += filenameExtension;

            // Before a numbered name is tried, the plain name is checked with a real
            // create-and-delete test, not only an existence check.
            if (CanCreate(filePath))
            {
                return filePath;
            }

            // Numbering starts at 0, so the first alternative is "name(0).ext", not "name(1).ext"
            // as in the summary.
            int i = 0;
            do
            {
                // A name that cannot be created although no such file exists stops the search.
                if (!File.Exists(filePath))
                {
                    throw new IOException(string.Format("Cannot create a file at {0}.", filePath));
                }
                filePath = string.Format(@"{0}({1}){2}", filePathOriginal, i, filenameExtension);
                i++;
            }
            while (!CanCreate(filePath));

            return filePath;
        }

        /// <summary>
        /// Return a new filepath based upon the given filepath, but which is guaranteed to be non-existent/safe (i.e. derived from CreateFilenameUnique).
        /// Useful when we've found duplicate music for instance and need to create a unique new filepath.
        /// </summary>
        public static string CreateFilenameUniqueFromExisting(string filePath)
        {
            // Path.GetExtension includes the leading dot, which CreateFilenameUnique accepts as it
            // is.
            return CreateFilenameUnique(
                Path.GetDirectoryName(filePath),
                Path.GetFileNameWithoutExtension(filePath),
                Path.GetExtension(filePath));
        }

        public static string CreateFilenameFromTicksNow(string extension)
        {
            return CreateFilenameFromTicksNowWithIndex(extension, 0);
        }

        public static string CreateFilenameFromTicksNowWithIndex(string extension, int index)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(extension));

            if (extension[0] != '.')
            {
                extension = @"." + extension;
            }
            // Ticks and index are joined without a separator. For example, ticks 123 with index 4
            // and ticks 1234 with index 0 both give "1234".
            return MakeFilenameValid(DateTime.Now.Ticks.ToString() + index.ToString() + extension);
        }

        public static string CreateFilenameFromNewGuid()
        {
            string strGuid = Guid.NewGuid().ToString();

            // remove the hyphens
            strGuid = strGuid.Replace(@"-", @"");

            return strGuid;
        }

        /// <summary>
        /// Should be quite robust - uses Guids to ensure that there is never any "clash" between two filenames generated by this function, i.e. unique filenames.
        /// The extension should not contain the "." symbol, since one is added.
        /// </summary>
        public static string CreateFilenameFromNewGuid(string extension)
        {
            // A leading dot in the extension gives a double dot, as in "abc..txt".
            return CreateFilenameFromNewGuid() + @"." + extension;
        }

        /// <summary>
        /// Helper function to create a file from the given string.
        /// Uses the default .NET encoding.
        /// </summary>
        /// <param name="str">The string holding the text to place in the file.</param>
        /// <returns>The filepath of the file we created from the string.</returns>
        public static string CreateTempFileFromString(string str)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(str));

            // The temp path is deleted before it is returned, so this write creates the file
            // again.
            string filepath = CreateTempFilename();

            CreateFileFromString(str, filepath, Encoding.Default);

            return filepath;
        }
        /// <summary>
        /// Turns a string into a UTF8-encoded string file.
        /// </summary>
        public static void CreateUTF8FileFromString(this string str, string strFilename)
        {
            CreateFileFromString(str, strFilename, Encoding.UTF8);
        }
        /// <summary>
        /// Writes a string to a file in various encodings.
        /// </summary>
        public static void CreateFileFromString(this string s, string outFilePath, Encoding enc)
        {
            // Passing false replaces any existing file. Encoding.UTF8 writes a byte order mark at
            // the start.
            using (StreamWriter w = new StreamWriter(outFilePath, false, enc))
            {
                w.Write(s);
                w.Close();
            }
        }


        /// <summary>
        /// Helper function to open a file and read its entire contents into a string.
        /// It uses the built-in .NET encoding.
        /// </summary>
        /// <returns>A string holding the contents of the file.</returns>
        public static string ReadStringFromFile(string strFilename)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(strFilename));
            System.Diagnostics.Debug.Assert(File.Exists(strFilename)); // check a file with this name actually exists

            // Open the file.
            using (StreamReader sr = new StreamReader(strFilename))
            {
                // Read the entire contents of the file into a string and return it.
                string strContents = sr.ReadToEnd();
                sr.Close();
                return strContents;
            }
        }

        /// <summary>
        /// Makes sure the passed file is findable in the local directory.
        /// Namely, it tries to load the file it (primarily used for loading images when a file is created on the fly
        /// but you need to make sure the file exists).
        /// </summary>
        /// <param name="strFilename">Just the name of the file: it should exist in your current directory.</param>
        public static void CheckFileExistsInCurrentDirectory(string strFilename)
        {
            string strCurrDirectory = Directory.GetCurrentDirectory();
            // The path is relative to the process's current directory, which can change at run
            // time. It is not necessarily the folder of the executable.
            string strFilePath = Path.Combine(strCurrDirectory, strFilename);
            if (!File.Exists(strFilePath))
            {
                throw new FileLoadException("CheckFileExistsInCurrentDirectory: called on a file which does not exist!\nFilename = " + strFilename + ", current path = " + strCurrDirectory);
            }
        }

        /// <summary>
        /// Sees if you are allowed to create a file at the given path.
        /// </summary>
        public static bool CanCreate(string filePath)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filePath));

            // see if the file exists
            if ( File.Exists(filePath) )
            {                
                return false;
            }

            try
            {
                // see whether you can create the file...
                using (FileStream fileStream = File.Create(filePath, 1, FileOptions.DeleteOnClose))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool ShouldCreateCache(string filepathCache, string filepathFileToCache)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filepathCache));
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(filepathFileToCache));
            System.Diagnostics.Debug.Assert(File.Exists(filepathFileToCache));

            // if the file to cache does not exist, we throw an exception
            if (!File.Exists(filepathFileToCache))
            {
                throw new FileNotFoundException(string.Format("Trying to get cache of a file which does not exist:{0}", filepathFileToCache), filepathFileToCache);
            }

            // if the cached file does not exist, we cache
            if (!File.Exists(filepathCache))
            {
                return true;
            }

            // otherwise we need to estimate the cache by checking the dates
            DateTime dateCachedEdited = File.GetLastWriteTime(filepathCache);
            DateTime dateEdited = File.GetLastWriteTime(filepathFileToCache);

            // The cache is rebuilt only when it is strictly older than the source. Equal times
            // count as up to date.
            return (dateCachedEdited < dateEdited);
        }

        /// <summary>
        /// Rename the file and move pass the backup string
        /// </summary>
        public static string RenameFileAsBackup(string filepath)
        {
            // The copy must succeed before the original is deleted. If the copy throws, the
            // original stays.
            string newFilename = CopyFileAsBackup(filepath);
            FileHelpers.ZapFile(filepath);

            return newFilename;
        }

        /// <summary>
        /// Duplicate files for backup and returns the new filename. 
        /// </summary>
        /// <returns>Returns the new filename</returns>
        public static string CopyFileAsBackup(string sourceFilePath)
        {
            // The backslash is fixed, and the current time is formatted in the current culture and
            // made valid for a filename.
            string fileNameToWrite = String.Format(@"{0}\{1}-{2}-backup{3}",
                Path.GetDirectoryName(sourceFilePath),
                Path.GetFileNameWithoutExtension(sourceFilePath),
                FileHelpers.MakeFilenameValid(DateTime.Now.ToLocalTime().ToString()),
                Path.GetExtension(sourceFilePath));

            // make sure such a file doesnt already exist.
            while (File.Exists(fileNameToWrite))
            {
                int i = 1;

                fileNameToWrite = String.Format(@"{0}\{1}({4})-{2}-backup{3}",
                Path.GetDirectoryName(sourceFilePath),
                Path.GetFileNameWithoutExtension(sourceFilePath),
                FileHelpers.MakeFilenameValid(DateTime.Now.ToLocalTime().ToString()),
                Path.GetExtension(sourceFilePath), i++);
            }

            // File.Copy with no overwrite flag throws if the target appeared after the existence
            // check.
            File.Copy(sourceFilePath, fileNameToWrite);

            return fileNameToWrite;
        }

        public static void EnsureFileNotReadOnly(string filePath)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(filePath);

            // Make library filepath not read-only.
            if (fi.IsReadOnly)
            {
                // Only this file's read-only flag is changed. Other attributes stay as they are.
                fi.IsReadOnly = false;
            }
        }

        /// <summary>
        /// Given a folder and a search path like (*.funnel), this returns the filepath to the most recent file in that folder.
        /// If there are no files (os matching that search path), then null is returned.
        /// </summary>
        public static string GetNewestFileInDirectory(string folder, string searchPath)
        {
            return DirectoryHelpers.GetLastWrittenFile(folder, searchPath);
        }
        /// <summary>
        /// Returns the encoding of one ASCII or Unicode.
        /// </summary>
        public static Encoding GetEncoding(string filePath)
        {
            //Define an Encoding.
            Encoding charsetType = null;

            //Open the file.
            using(FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {

                //Determine whether length of the file can be determined.
                if (fileStream.CanSeek)
                {
                    //Define an array of length 4.
                    byte[] bom = new byte[4];
                    //Read four bytes from a buffer.
                    int length = fileStream.Read(bom, 0, 4);

                    //Check if the four bytes are a Unicode byte order mark.
                    if (((bom[0] == 0xEF) && (bom[1] == 0xBB) && (bom[2] == 0xBF)) ||
                       ((bom[0] == 0xFF) && (bom[1] == 0xFE)) ||
                       ((bom[0] == 0xFE) && (bom[1] == 0xFF)) ||
                       ((bom[0] == 0x00) && (bom[1] == 0x00) && (bom[2] == 0xFE) && (bom[3] == 0xFF)))
                    {
                        //Set the encoding to Unicode.
                        charsetType = Encoding.Unicode;
                    }
                    //Otherwise, set the encoding to ASCII.
                    else
                    {
                        // Files without a mark, including UTF-8 files without one, are reported as
                        // ASCII.
                        charsetType = Encoding.ASCII;
                    }

                    //Set the position to the beginning of the stream.
                    long pos = fileStream.Seek(0, SeekOrigin.Begin);
                }
                //Otherwise, set the encoding to ASCII.
                else
                {
                    charsetType = Encoding.ASCII;
                }

                // The seek back to the start has no effect on callers, because the stream is
                // closed when this method returns.
                return charsetType;
            }
        }
        public static List<string> ReadFileLines(String fileName)
        {
            // Any IOException, such as a missing file or a locked file, gives an empty list. This
            // cannot be told apart from an empty file. Other exceptions still propagate.
            try
            {
                List<string> stringList = new List<string>();

                using (System.IO.StreamReader oReader = new System.IO.StreamReader(fileName))
                {
                    String sLine;

                    while ((sLine = oReader.ReadLine()) != null)
                    {
                        stringList.Add(sLine);
                    }
                }

                return stringList;
            }
            catch (System.IO.IOException)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Reads all lines from the given file name. [ToolkitFacade]
        /// </summary>
        public static string[] ReadFileLinesString(String fileName)
        {
            return ReadFileLines(fileName).ToArray();
        }

        /// <summary>
        /// Returns the hashcode of a file's date/time of when it was last written to.
        /// </summary>
        public static string GetFileWriteTimeHashCode(string filePath)
        {
            System.Diagnostics.Debug.Assert(System.IO.File.Exists(filePath));

            // get the write time as a hash code
            FileInfo fileInfo = new FileInfo(filePath);
            // DateTime.GetHashCode is not unique, so two different write times can give the same
            // text.
            return fileInfo.LastWriteTime.GetHashCode().ToString();
        }

        public static string AppendWriteTimeHashCodeToFileName(string filePath)
        {
            // get the hash of the write time
            string hashCode = GetFileWriteTimeHashCode(filePath);

            // insert that hash code into the new filename
            string filepathNew = Path.Combine(Path.GetDirectoryName(filePath), string.Format("{0} ~ {1}{2}", Path.GetFileNameWithoutExtension(filePath), hashCode, Path.GetExtension(filePath)));

            // The new file stays in the same directory as the original
            System.IO.File.Move(filePath, filepathNew);

            return filepathNew;
        }

        public static void DownloadFileFromUrl(string address, string targetFilePath)
        {
            // before we download, zap the target file path
            FileHelpers.ZapFile(targetFilePath);

            using (WebClient webClient = new WebClient())
            {
                webClient.DownloadFile(address, targetFilePath);
            }
        }
    }
}
