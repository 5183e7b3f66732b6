using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NormeRex.Data
{
	public static class FilePathHelper
	{
	    #region Query Utils
		
		/// <summary>
		/// A full path starts with a drive letter and backslash, as in "C:\", or with two forward
		/// slashes. The rest of the string is not checked.
		/// </summary>
		private const string FullPathPattern = @"^(([a-zA-Z]:\\)|(//)).*";
        
        /// <summary>
        /// Gets a unique filename given a folder, a file name and a chosen extension.
        /// If the "clean" file name exists, underscored filenames with an incremental number will be appended until a non-existing file name is found.  
		/// </summary>
		/// <param name="folder"> The truncated file path titel /// </param>
		/// <param name="fileNameCore"> The core of the file name /// </param>
		/// <param name="ext"> The file extension /// </param>
        /// <param name="allowNonIndexedFileName"> 
        /// If the path with the file name provided does not exists, the unindexed file name/path can be used first.
        /// Otherwise within a loop, and incremental number is appended.
        /// </param>
		/// <returns></returns>
		public static string GenerateUniqueFileNameInFolder(string folder, string fileNameCore, string ext, bool allowNonIndexedFileName = false)
		{
		    // With allowNonIndexedFileName false, this name is never returned. Indexing then
		    // starts at "(1)" even when the plain name is free.
		    var firstFileName = Path.Combine(folder, string.Concat(fileNameCore, ext));
		    if (allowNonIndexedFileName)
		    {
		        if(!File.Exists(firstFileName))
                    return firstFileName;
            }

            //iteratively add index for file name
            string newFileName;
            // Candidates look like "core (1).ext", "core (2).ext" and so on. The first one that
            // does not exist wins.
            var i = 0;
            // The existence check and the later file creation are separate steps. Another writer
            // can take the same name in between.
            do
            {
                i++;
                newFileName = Path.Combine(folder, string.Format("{0} ({1}){2}", fileNameCore, i, ext));
            } while (File.Exists(newFileName));

            return newFileName;
		}

        /// <summary>
        /// Checks if the file path specified is a complete path 
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool CheckFilePathIsFull(string filePath)
        {
            // Only the start of the string is tested. "C:\x" and "//server" count as full paths;
            // "C:x" and "\\server" do not.
            Regex matchFullPath = new Regex(FullPathPattern);
            if (matchFullPath.Match(filePath) == Match.Empty)
            {
                return false;
            }

            return true; 
        }

        /// <summary>
        /// Parallelised version of Directory.EnumerateFiles
        /// </summary>
        /// <param name="path"></param>
        /// <param name="searchPatterns"></param>
        /// <param name="searchOption"></param>
        /// <returns></returns>
        public static IEnumerable<string> EnumerateFiles(string path, string[] searchPatterns, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // A null pattern array throws. A missing folder returns an empty sequence instead.
            if (searchPatterns == null)
            {
                throw new ArgumentNullException("searchPatterns");
            }

            if (!Directory.Exists(path))
            {
                return Enumerable.Empty<string>();
            }

            // The patterns run in parallel, so the output order is not fixed. A file that matches
            // two patterns is returned twice.
            return searchPatterns.AsParallel().SelectMany((searchPattern) => Directory.EnumerateFiles(path, searchPattern, searchOption));
        }
        #endregion Query Utils
	}
}
