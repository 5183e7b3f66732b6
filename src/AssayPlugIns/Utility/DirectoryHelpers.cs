/*
 * Provides static file-system helpers for creating missing directories, copying and listing files
 * by search pattern, and finding the most recently written file. GetListOfFiles is the shared
 * enumerator. CopyFiles, GetAllFilesFromSubFoldersExcludingRoot and GetLastWrittenFile each call
 * it, choosing whether to include root-level files, subdirectory files, or both, and an optional
 * substring to exclude. Relative listings are made afterwards by stripping the root prefix from
 * the returned array in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AssayPlugIns.Utility
{
	/// <summary>
	/// Contains various classes and data which to help in directory manipulation and calculations
	/// </summary>
    public static class DirectoryHelpers
    {
	    public static void EnsureDirectoryExists(string directory)
	    {
		    if (!Directory.Exists(directory))
		    {
			    Directory.CreateDirectory(directory);
		    }
	    }

	    public static string EnsureDirectoryExistsForFilePath(string filePath)
	    {
		    // The same path is returned so a caller can create the folder and use the path in one
		    // expression.
		    EnsureDirectoryExists(Path.GetDirectoryName(filePath));
		    return filePath;
	    }

	    /// <summary>
	    /// Copies the directory from startDirectory to targetDirectory, creating a new folder if necessary
	    /// </summary>
	    public static void CopyDirectory(string startDirectory, string targetDirectory)
	    {
		    CopyFiles(startDirectory, targetDirectory, @"*.*", true, null, true);
	    }

	    /// <summary>
	    /// Copies the files that match the search string from startDirectory to targetDirectory, creating a new folder if necessary
	    /// Can exclude looking in the rootDirectory
	    /// </summary>
	    /// <param name="startDirectory"></param>
	    /// <param name="targetDirectory"></param>
	    /// <param name="searchPath"></param>
	    /// <param name="isIncludeSubDir"></param>
	    /// <param name="exclude"></param>
	    /// <param name="isIncludeFilesInRoot"></param>
	    public static void CopyFiles(string startDirectory, string targetDirectory, string searchPath,
		    bool isIncludeSubDir, string exclude, bool isIncludeFilesInRoot)
	    {
		    // Trailing backslashes are removed so the start directory text matches the prefix of
		    // each enumerated path when it is replaced below.
		    startDirectory = startDirectory.TrimEnd('\\');
		    targetDirectory = targetDirectory.TrimEnd('\\');

		    foreach (var sourcePath in GetListOfFiles(startDirectory, searchPath, isIncludeSubDir, exclude,
			    isIncludeFilesInRoot))
		    {
			   // Maps a source path onto the target by text substitution. For example, start C:\a
			   // and target D:\b turn C:\a\x\f.txt into D:\b\x\f.txt.
			   var destinationPath = sourcePath.Replace(startDirectory, targetDirectory);
			    // Nested destination folders may not exist yet. The copy then overwrites any
			    // existing file.
			    EnsureDirectoryExistsForFilePath(destinationPath);
			    File.Copy(sourcePath, destinationPath, true);
		    }
	    }

	    public static string[] GetListOfFiles(string startDirectory, string searchPath, bool isIncludeSubDir,
		    string exclude,
		    bool isIncludeFilesInRoot)
	    {
		    var listOfFiles = new List<string>();

		    if (isIncludeFilesInRoot)
		    {
			    // Without a SearchOption this searches only the top level of the root, so
			    // subdirectory files come only from the branch below.
			    foreach (var file in Directory.GetFiles(startDirectory, searchPath))
			    {
				    var isAdd = true;
				    // Exclusion is a plain substring test on the full path, so it can also match
				    // folder names. A null or empty value disables filtering.
				    if (!string.IsNullOrEmpty(exclude) && file.Contains(exclude))
				    {
					    isAdd = false;
				    }
				    if (isAdd)
				    {
					    listOfFiles.Add(file);
				    }
			    }
		    }

		    if (isIncludeSubDir)
		    {
			    var subdirectoryEntries = Directory.GetDirectories(startDirectory);
			    foreach (var subdirectory in subdirectoryEntries)
			    {
				    // Each immediate subdirectory is searched recursively. Together these searches
				    // cover every file below the root without repeating the root's own files.
				    foreach (var file in Directory.GetFiles(subdirectory, searchPath, SearchOption.AllDirectories))
				    {
					    var isAdd = true;
					    if (!string.IsNullOrEmpty(exclude) && file.Contains(exclude))
					    {
						    isAdd = false;
					    }

					    if (isAdd)
					    {
						    listOfFiles.Add(file);
					    }
				    }
			    }
		    }

		    var result = new string[listOfFiles.Count];
		    listOfFiles.CopyTo(result);
		    return result;
	    }

	    /// <summary>
	    /// Get all the sub directories recursively
	    /// </summary>
	    /// <param name="directory"></param>
	    /// <returns></returns>
	    public static string[] GetAllSubDirectories(string directory)
	    {
		    return Directory.GetDirectories(directory, @"*.*", SearchOption.AllDirectories);
	    }

	    public static string[] GetAllFilesFromFolderIncludingSubFolders(string rootDirectory, bool isRelativeList)
	    {
		    string[] files = Directory.GetFiles(rootDirectory, @"*.*", SearchOption.AllDirectories);

		    if (isRelativeList)
		    {
			    ConvertPathsToRelative(rootDirectory, files);
		    }

		    return files;
	    }

	    private static void ConvertPathsToRelative(string rootDirectory, string[] files)
	    {
		    // The separator is appended so that the results carry no leading backslash. For
		    // example, root C:\data and C:\data\sub\f.txt give sub\f.txt.
		    string rootDirectory2 = rootDirectory + @"\";
		    for (int index = 0; index < files.Length; index++)
		    {
			    // Entries are overwritten in place, so the caller's array is changed.
			    files[index] = files[index].Replace(rootDirectory2, "");
		    }
	    }

	    public static string[] GetAllFilesFromSubFoldersExcludingRoot(string rootDirectory, bool isRelativeList)
	    {
		    // An empty exclude string means nothing is filtered, and root-level files are left
		    // out.
		    string[] files = GetListOfFiles(rootDirectory, @"*.*", true, "", false);

		    if (isRelativeList)
		    {
			    ConvertPathsToRelative(rootDirectory, files);
		    }

		    return files;
	    }

	    public static string GetLastWrittenFile(string folder, string searchPath)
	    {
		    var files = GetListOfFiles(folder, searchPath, false, null, true);

		    if (files.Length == 0)
		    {
			    // An empty match is reported as an exception rather than a null result.
			    throw new FileNotFoundException($"There were no files matching {searchPath} in {folder}");
		    }

		    // The sort is stable, so among files with equal write times the first one enumerated
		    // is returned.
		    return files.OrderByDescending(f => File.GetLastWriteTime(f)).First();
	    }
    }
}
