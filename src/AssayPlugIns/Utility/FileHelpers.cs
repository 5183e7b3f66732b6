using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace AssayPlugIns.Utility
{
	public static class FileHelpers
	{
		/// <summary>
		/// Creates a buffer from the contents of a file
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static byte[] CreateBuffer(String filePath)
		{
			// create and fill up a file stream
			FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			// The buffer is one byte longer than the file. CreateFileFromBuffer writes Length - 1
			// bytes, so the two methods only round-trip when they are used together.
			Byte[] buffer = new Byte[fs.Length + 1];
			// A single Read call may return fewer bytes than requested, and its return value is
			// not checked.
			fs.Read(buffer, 0, buffer.Length);
			fs.Close();
			return buffer;
		}

		/// <summary>
		/// Creates a file from a buffer
		/// </summary>
		/// <param name="abyte"></param>
		/// <param name="filePathTarget"></param>
		public static void CreateFileFromBuffer(byte[] abyte, String filePathTarget)
		{
			ZapFile(filePathTarget);
			FileStream fs = new FileStream(filePathTarget, FileMode.CreateNew);
			// The last byte is dropped to match the extra byte that CreateBuffer allocates.
			fs.Write(abyte, 0, abyte.Length - 1);
			fs.Close();
		}

		/// <summary>
		/// Removes a file
		/// </summary>
		/// <param name="filePath"></param>
		public static void ZapFile(string filePath)
		{
			if (File.Exists(filePath))
			{
				// File has to be not readonly, otherwise cannot delete it
				File.SetAttributes(filePath, FileAttributes.Normal);
				File.Delete(filePath);
			}
		}

		public static int ZapFiles(string directory, string searchPath)
		{
			var files = Directory.GetFiles(directory, searchPath);
			int filesCount = files.Length;
			foreach (var file in files)
			{
				ZapFile(file);
			}
			return filesCount;
		}

		public static void ZapFiles(List<string> filePathsToDelete)
		{
			foreach (var file in filePathsToDelete)
			{
				ZapFile(file);
			}
		}

		public static void ZapFolder(string directory)
		{
			if (Directory.Exists(directory))
			{
				var subdirectoryEntries = DirectoryHelpers.GetAllSubDirectories(directory);

				if (subdirectoryEntries.Length > 0)
				{
					foreach (string subdirectory in subdirectoryEntries)
					{
						// Files are removed one by one first so that read-only files are cleared,
						// because Directory.Delete fails on read-only files.
						ZapFiles(subdirectory, "*.*");
					}
				}

				ZapFiles(directory, "*.*");
				Directory.Delete(directory, true);
			}
		}

		public static void ZapSubFolders(string directory)
		{
			foreach (string subDir in DirectoryHelpers.GetAllSubDirectories(directory))
			{
				ZapFolder(subDir);
			}
		}

		public static void SafeMove(string filePathSource, string filePathDestination)
		{
			// The full paths are compared ignoring case, so the same file written with different case
			// or form is caught before ZapFile could delete the source.
			if (string.Equals(Path.GetFullPath(filePathSource), Path.GetFullPath(filePathDestination), StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			// File.Move does not overwrite on this framework, so any existing destination is
			// removed first. If the move then fails, the old destination file is already gone.
			ZapFile(filePathDestination);
			File.Move(filePathSource, filePathDestination);
		}

		/// <summary>
		/// Returns the size of a file given its path
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static long GetFileSize(String filePath)
		{
			FileInfo fi = new FileInfo(filePath);

			return fi.Length;
		}

		/// <summary>
		/// Used to validate that no invalid characters are contained in the file path
		/// </summary>
		/// <param name="strFilename"></param>
		public static void CheckFilenameSyntax(string strFilename)
		{
			if (strFilename == null)
			{
				throw new ArgumentNullException("strFilename");
			}

			if (strFilename.Length == 0)
			{
				throw new ArgumentException("Filename is empty.");
			}

			if (strFilename.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
			{
				throw new ArgumentException("Filename contains invalid characters.");
			}

			// Because empty input is rejected above, this check only fires when the name is
			// entirely whitespace.
			if (strFilename.Trim().Length == 0)
			{
				throw new ArgumentException("Only blank characters in strFilename expected.");
			}
		}

		/// <summary>
		/// Makes a file path 'valid' by replacing invalid characters with '-'
		/// </summary>
		/// <param name="strFilename"></param>
		public static string MakeFilenameValid(string strFilename)
		{
			// Trimming first means the result cannot start or end in whitespace. Input of only
			// whitespace or of nothing throws in CheckFilenameSyntax.
			strFilename = strFilename.Trim();

			// Replace all invalid characters with "-".
			// Invalid characters on file systems include :,\,/,*,?,",>, and other 
			// characters (see class documentation for .NET CLR: Path for precise information)
			// path characters can contain ', white spaces.
			foreach (char invalidChar in Path.GetInvalidFileNameChars())
			{
				strFilename = strFilename.Replace(invalidChar, '-');
			}

			CheckFilenameSyntax(strFilename);
			return strFilename;
		}

		/// <summary>
		/// Check to see if the filename to be written is invalid
		/// </summary>
		/// <param name="strMainFilename"></param>
		public static void CheckFilenameSyntaxMain(string strMainFilename)
		{
			CheckFilenameSyntax(strMainFilename);
			// the last character in the main filename cannot be delimiter or space
			char lastChar = strMainFilename[strMainFilename.Length - 1];
			if (lastChar == ' ')
			{
				throw new ArgumentException("Name cannot end in a space");
			}
			if (lastChar == '.')
			{
				throw new ArgumentException("Name cannot end in a .");
			}
		}

		/// <summary>
		/// Verifies that a filename e.g. "Folder\SubFolder\Exposure_Table.xls" does not contain the symols \
		/// ~	Tilde symbol
		/// Forward Slash	/
		/// Back Slash	\
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="variableName" ></param>
		public static void CheckFilenameContainsNoDirectorySymbols(string filename, string variableName)
		{
			var directorySymbols = @"\/~".ToCharArray();
			var directorySymbolIndex = filename.IndexOfAny(directorySymbols);

			if (directorySymbolIndex != -1)
			{
				throw new ArgumentException($"{variableName} ({filename}) cannot contain symbol: {filename[directorySymbolIndex]}");
			}
		}

		/// <summary>
		/// Given a list of file paths, check if any of the main filenamesFilePath are in the list multiple times
		/// </summary>
		/// <param name="files"></param>
		/// <returns></returns>
		public static bool ContainsDuplicateMainFilenames(List<String> files)
		{
			List<String> listOfFilenameMains = new List<string>();

			foreach (var filePath in files)
			{
				// GetFileName keeps the extension, so "a.txt" and "a.csv" are not duplicates. The
				// comparison is case-sensitive.
				String filenameMain = Path.GetFileName(filePath);

				if (listOfFilenameMains.Contains(filenameMain))
				{
					return true;
				}

				listOfFilenameMains.Add(filenameMain);
			}

			return false;
		}

		/// <summary>
		/// Returns a score 0 - 100 of how similar the files are 
		/// ASSUMES: Best done for files of same line lengths and lines
		/// Does not compare binary files, only done line by line. Also can get the wrong answer because of how C# stream read works
		/// </summary>
		/// <param name="strFilePath1"></param>
		/// <param name="strFilePath2"></param>
		/// <returns></returns>
		public static int FileCompareLineByLine(string strFilePath1, string strFilePath2)
		{
			StreamReader fs1 = new StreamReader(strFilePath1);
			StreamReader fs2 = new StreamReader(strFilePath2);

			long diffCount = 0;
			long file1LineCount = 0;
			long file2LineCount = 0;

			String line1 = "";
			String line2 = "";

			// Read both files line by line, counting the lines that match
			do
			{
				// Once a file ends, its line stays null and its counter stops, so the counters
				// only match while both files are still being read.
				if (line1 != null)
				{
					line1 = fs1.ReadLine();
					file1LineCount++;
				}

				if (line2 != null)
				{
					line2 = fs2.ReadLine();
					file2LineCount++;
				}

				if (file1LineCount == file2LineCount)
				{
					// Despite its name, diffCount counts matching lines. The final null-to-null
					// step also counts as a match when both files have the same number of lines.
					if (line1 == line2)
					{
						diffCount++;
					}
				}
			} while ((line1 != null) || (line2 != null));

			fs1.Close();
			fs2.Close();

			// return the results
			return (int)((diffCount / (double)file1LineCount) * 100);
		}

		/// <summary>
		/// Returns true or false if files are binaryily equal eg if copied to multiple different locations it will be identical
		/// </summary>
		/// <param name="strFilePath1"></param>
		/// <param name="strFilePath2"></param>
		/// <returns></returns>
		public static bool FileCompare(string strFilePath1, string strFilePath2)
		{
			// Identical path strings count as equal without any file access, even if the file does
			// not exist.
			if (strFilePath1 == strFilePath2)
			{
				return true;
			}

			int file1byte, file2byte;
			FileStream fs1 = new FileStream(strFilePath1, FileMode.Open, FileAccess.Read);
			FileStream fs2 = new FileStream(strFilePath2, FileMode.Open, FileAccess.Read);

			// are they the same length
			if (fs1.Length != fs2.Length)
			{
				// release objects
				fs1.Close();
				fs2.Close();
				return false;
			}

			// Compare byte by byte until the bytes differ or the end of the file is reached
			do
			{
				file1byte = fs1.ReadByte();
				file2byte = fs2.ReadByte();
			} while ((file1byte == file2byte) && (file1byte != -1));

			fs1.Close();
			fs2.Close();

			// return the results
			return ((file1byte - file2byte) == 0);
		}

		/// <summary>
		/// Without an extension
		/// </summary>
		/// <returns></returns>
		public static string CreateTempFilename()
		{
			var tempFileName = Path.GetTempFileName();

			// GetTempFileName creates an empty file. It is deleted so callers get a free path,
			// although the name is no longer reserved.
			ZapFile(tempFileName);

			return tempFileName;
		}

		/// <summary>
		/// Creates a UNIQUE temporary filename with the given extension, making sure no file exists at that path.
		/// </summary>
		public static string CreateTempFilenameWithExtension(string extension)
		{
			// The extension is changed after GetTempFileName has created its own file, so that
			// original temp file is left behind and only the new path is cleared.
			var tempFileName = Path.ChangeExtension(Path.GetTempFileName(), extension);

			ZapFile(tempFileName);

			return tempFileName;
		}

		public static string CreateTempFilename(string directory, string extension)
		{
			string tempFilename;

			do
			{
				// Loops until a GUID-based name is free in the directory.
				tempFilename = Path.Combine(directory, CreateFilenameFromNewGuid(extension));
			} while (File.Exists(tempFilename));

			return tempFilename;
		}

		public static string CreateFilenameUnique(string directory, string filenameMain, string filenameExtension)
		{
			var path = Path.Combine(directory, filenameMain);

			var filepath = path;
			// The extension is normalised to begin with a dot. Null throws here.
			if (!(filenameExtension.StartsWith(".")))
			{
				filenameExtension = (".") + filenameExtension;
			}

			filepath = filepath + filenameExtension;

			if (CanCreate(filepath))
			{
				return filepath;
			}

			int index = 0;
			bool canCreate;
			do
			{
				// The index is appended directly to the main name. For example "report" gives
				// "report0.xls", then "report1.xls".
				filepath = string.Format("{0}{1}{2}", path, index, filenameExtension);
				index++;
				canCreate = CanCreate(filepath);
				if (!canCreate && !File.Exists(filepath))
				{
					throw new IOException("Cannot create file: " + filepath);
				}
			} while (!canCreate);

			return filepath;
		}

		public static string CreateFilenameUniqueFromExisting(string filePath)
		{
			return CreateFilenameUnique(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath), Path.GetExtension(filePath));
		}

		public static string CreateFilenameFromTicksNow(string extension)
		{
			return CreateFilenameFromTicksNowWithIndex(extension, 0);
		}

		public static string CreateFilenameFromTicksNowWithIndex(string extension, int index)
		{
			// An empty extension throws IndexOutOfRangeException.
			if (extension[0] != '.')
			{
				extension = "." + extension;
			}
			// Ticks and index are joined with no separator, so tick 12 with index 3 and tick 123
			// with index 0 both give "123".
			return MakeFilenameValid(DateTime.Now.Ticks + index.ToString() + extension);
		}

		public static string CreateFilenameFromNewGuid()
		{
			return Guid.NewGuid().ToString().Replace("-", "");
		}

		public static string CreateFilenameFromNewGuid(string extension)
		{
			// A dot is always added, so an extension passed with a leading dot gives "..ext".
			return CreateFilenameFromNewGuid() + "." + extension;
		}

		/// <summary>
		/// Saves a string to a temp file, returning the path
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string CreateTempFileFromString(string str)
		{
			String filepath = CreateTempFilename();
			CreateFileFromString(str, filepath, Encoding.Default);
			return filepath;
		}

		/// <summary>
		/// Creates a file as UTF8 from a string
		/// </summary>
		/// <param name="str"></param>
		/// <param name="strFilename"></param>
		public static void CreateUTF8FileFromString(this String str, string strFilename)
		{
			CreateFileFromString(str, strFilename, Encoding.UTF8);
		}

		/// <summary>
		/// Creates a file from a string
		/// </summary>
		/// <param name="s"></param>
		/// <param name="outFilePath"></param>
		/// <param name="enc"></param>
		public static void CreateFileFromString(this string s, String outFilePath, Encoding enc)
		{
			using (StreamWriter strmWriter = new StreamWriter(outFilePath, false, enc))
			{
				strmWriter.Write(s);
				// Close is redundant inside using, but harmless.
				strmWriter.Close();
			}
		}

		/// <summary>
		/// Creates a string from the contents of a file
		/// </summary>
		/// <param name="strFilename"></param>
		/// <returns></returns>
		public static string ReadStringFromFile(string strFilename)
		{
			string str;
			using (StreamReader strmReader = new StreamReader(strFilename))
			{
				str = strmReader.ReadToEnd();
				strmReader.Close();
			}

			return str;
		}

		public static void CheckFileExistsInCurrentDirectory(string strFilename)
		{
			string strPath = Directory.GetCurrentDirectory();

			if (!(File.Exists(Path.Combine(strPath, strFilename))))
			{
				throw new FileLoadException("The file: " + strFilename + " cannot be found in " + strPath);
			}
		}

		/// <summary>
		/// Determines if a file can be created - useful if user might have the file locked eg open in Excel
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static bool CanCreate(string filePath)
		{
			// An existing file counts as not creatable, even if it could be opened.
			if (File.Exists(filePath))
			{
				return false;
			}

			try
			{
				// creates the file, is a 'using' so as soon as the operation is complete it is closed.
				// if filepath already exists will return an exception
				using (File.Create(filePath, 1, FileOptions.DeleteOnClose))
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Helper method for checking to see if cache should be displayed. Checks to see if exists and that file to cache is more recent than cache
		/// If file to cache does not exist, throws a FileNotFoundException
		/// </summary>
		/// <param name="filepathCache"></param>
		/// <param name="filepathFileToCache"></param>
		/// <returns></returns>
		public static bool ShouldCreateCache(string filepathCache, string filepathFileToCache)
		{
			if (!File.Exists(filepathFileToCache))
			{
				throw new FileNotFoundException($"The file to cache does not exist: {filepathFileToCache}", filepathFileToCache);
			}

			// Does our cache exist
			if (!File.Exists(filepathCache))
			{
				return true;
			}

			// Is the new file newer than the cache?
			DateTime dateTimeCache = File.GetLastWriteTime(filepathCache);
			DateTime dateTimeShouldCache = File.GetLastWriteTime(filepathFileToCache);
			// A cache with an equal timestamp is treated as current.
			if (dateTimeCache < dateTimeShouldCache)
				return true;

			// use the cached version
			return false;
		}

		/// <summary>
		/// Archives the file to another filepath, and then deletes the original file
		/// </summary>
		/// <param name="filepath"></param>
		/// <returns></returns>
		public static string RenameFileAsBackup(string filepath)
		{
			var targetFile = CopyFileAsBackup(filepath);
			// The original is deleted only after the copy succeeds, because File.Copy throws first
			// on failure.
			ZapFile(filepath);
			return targetFile;
		}

		/// <summary>
		/// Copies the file to a new location name with (backed-up {date}) {optional number extension} in the name
		/// </summary>
		/// <param name="sourceFilePath"></param>
		public static string CopyFileAsBackup(string sourceFilePath)
		{
			// The timestamp's invariant format contains '/' and ':', which MakeFilenameValid turns
			// into '-'.
			string destFilePath = string.Format("{0}\\{1} (backed-up {2}){3}",
				Path.GetDirectoryName(sourceFilePath),
				Path.GetFileNameWithoutExtension(sourceFilePath),
				MakeFilenameValid(DateTime.Now.ToLocalTime().ToString(CultureInfo.InvariantCulture)),
				Path.GetExtension(sourceFilePath));

			var i = 1;
			while (File.Exists(destFilePath))
			{
				// The time is re-read on every pass, so the name can change if the clock moves on.
				// The counter is placed before the extension.
				destFilePath = string.Format("{0}\\{1} (backed-up {2})({4}){3}",
					Path.GetDirectoryName(sourceFilePath),
					Path.GetFileNameWithoutExtension(sourceFilePath),
					MakeFilenameValid(DateTime.Now.ToLocalTime().ToString(CultureInfo.InvariantCulture)),
					Path.GetExtension(sourceFilePath),
					i++);
			}

			File.Copy(sourceFilePath, destFilePath);

			return destFilePath;
		}

		/// <summary>
		/// Ensures the attribute for a file is not read only
		/// </summary>
		/// <param name="filePath"></param>
		public static void EnsureFileNotReadOnly(string filePath)
		{
			var fileInfo = new FileInfo(filePath);
			if (fileInfo.IsReadOnly)
			{
				fileInfo.IsReadOnly = false;
			}
		}

		/// <summary>
		/// Returns the most recently modified file given a folder and searchPath
		/// </summary>
		/// <param name="folder"></param>
		/// <param name="searchPath"></param>
		/// <returns></returns>
		public static string GetNewestFileInDirectory(string folder, string searchPath)
		{
			return DirectoryHelpers.GetLastWrittenFile(folder, searchPath);
		}

		/// <summary>
		/// Detects the encoding from the byte order mark: Unicode if one is found, otherwise ASCII
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static Encoding GetEncoding(string filePath)
		{
			Encoding encoding = null;
			using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				if (fs.CanSeek)
				{
					byte[] bom = new byte[4];
					// Fewer than 4 bytes may be read, and unread bytes stay zero. All BOMs found,
					// including UTF-8 and UTF-16BE, map to Encoding.Unicode (UTF-16LE).
					fs.Read(bom, 0, 4);
					if (//EF BB BF (UTF8)
						(bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) ||
						// FF FE (UTF-16LE)
						(bom[0] == 0xff && bom[1] == 0xfe) ||
						// FE FF (UTF-16BE)
						(bom[0] == 0xfe && bom[1] == 0xff) ||
						// 00 00 FE FF (UTF-32BE)
						(bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff))
					{
						encoding = Encoding.Unicode;
					}
					else
					{
						encoding = Encoding.ASCII;
					}

					// The seek has no effect on callers, because the stream is closed when the
					// method returns.
					fs.Seek(0, SeekOrigin.Begin);
				}
				else
				{
					encoding = Encoding.ASCII;
				}

				return encoding;
			}
		}

		/// <summary>
		/// Reads all the lines from a file and store it into a list of strings
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static List<string> ReadFileLines(string fileName)
		{
			try
			{
				List<string> result = new List<string>();
				using (StreamReader sr = new StreamReader(fileName))
				{
					string line;
					// Read lines from the file until the end of
					// the file is reached.
					while ((line = sr.ReadLine()) != null)
					{
						result.Add(line);
					}
				}

				return result;
			}
			catch (IOException)
			{
				// just return an empty list
				return new List<string>();
			}
		}

		/// <summary>
		/// Reads a file and returns it as an array of strings, one per line
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static string[] ReadFileLinesString(string fileName)
		{
			return ReadFileLines(fileName).ToArray();
		}

		/// <summary>
		/// Creates a 32b unique tag, in the form of a string, for the last time a file was written to.
		/// Takes the file's last write time, creates a hashcode, then makes the hashcode a string. Used to create filenames that are unique but reproducible.
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static string GetFileWriteTimeHashCode(string filePath)
		{
			var fileInfo = new FileInfo(filePath);
			// DateTime.GetHashCode is a 32-bit fold of the ticks, so different times can collide.
			// It can also be negative, which puts a '-' in the name.
			return fileInfo.LastWriteTime.GetHashCode().ToString();
		}

		/// <summary>
		/// Appends the last file write time, as a hashed string as an endpoint onto something, generally used for file names
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static string AppendWriteTimeHashCodeToFileName(string filePath)
		{
			var writetimeAsString = GetFileWriteTimeHashCode(filePath);
			var newFilePath = Path.Combine(Path.GetDirectoryName(filePath) ?? string.Empty,
				$"{Path.GetFileNameWithoutExtension(filePath)}_{writetimeAsString}{Path.GetExtension(filePath)}");
			// The file itself is renamed. File.Move throws if the target name already exists.
			File.Move(filePath, newFilePath);
			return newFilePath;
		}
	}
}
