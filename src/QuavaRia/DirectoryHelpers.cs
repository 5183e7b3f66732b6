/*
 * File-system helpers that create missing folders, list files with root, subfolder and
 * substring-exclude filters, copy file trees and pick the newest file. GetListOfFiles is the
 * shared enumerator: CopyFiles, GetAllFilesFromSubFoldersExcludingRoot and GetLastWrittenFile call
 * it with different flag combinations. RemovePathPrefix turns absolute results into paths relative
 * to the root. Preconditions are checked only through Debug.Assert, so release builds depend on
 * callers passing valid paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace QuavaRia
{
	public static class DirectoryHelpers
	{
		/// <summary>
		/// Creates the folder only when absent; Directory.CreateDirectory also builds any missing
		/// parent folders.
		/// </summary>
		public static void EnsureDirectoryExists(string directory)
		{
			Debug.Assert(!string.IsNullOrEmpty(directory));

			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
		}

		/// <summary>
		/// Returns the same path unchanged so a call can wrap a file path inline before writing to
		/// it.
		/// </summary>
		public static string EnsureDirectoryExistsForFilePath(string filePath)
		{
			Debug.Assert(!string.IsNullOrEmpty(filePath));

			EnsureDirectoryExists(Path.GetDirectoryName(filePath));

			return filePath;
		}

		/// <summary>
		/// Copies every file in the root and all nested folders, with no exclusion, overwriting
		/// existing files.
		/// </summary>
		public static void CopyDirectory(string startDirectory, string targetDirectory)
		{
			CopyFiles(startDirectory, targetDirectory, "*", true, null, true);
		}

		public static void CopyFiles(string startDirectory, string targetDirectory, string searchPath, bool isIncludeSubDir, string exclude,
			bool isIncludeFilesInRoot)
		{
			string startDirectoryTrimmed = startDirectory.TrimEnd('\\');
			string targetDirectoryTrimmed = targetDirectory.TrimEnd('\\');

			// Lists of files...
			string[] fileList = GetListOfFiles(startDirectory, searchPath, isIncludeSubDir, exclude, isIncludeFilesInRoot);
			// our target path...
			foreach (string sourcePath in fileList)
			{
				// Swaps the source root for the target root, e.g. "C:\src\a\f.txt" with target
				// "D:\dst" becomes "D:\dst\a\f.txt".
				string destPath = sourcePath.Replace(startDirectory, targetDirectory);

                // File.Copy does not create folders, so the destination's parent must exist first.
                EnsureDirectoryExistsForFilePath(destPath);

				File.Copy(sourcePath, destPath, true);
			}
		}

		/// <summary>
		/// Root files come first, then each top-level subfolder's files, so results are grouped in
		/// that order. The exclude test is a plain substring match on the full path; null or empty
		/// disables it.
		/// </summary>
		public static string[] GetListOfFiles(string startDirectory, string searchPath, bool isIncludeSubDir, string exclude,
			bool isIncludeFilesInRoot)
		{
			Debug.Assert(!string.IsNullOrEmpty(startDirectory));
			Debug.Assert(!string.IsNullOrEmpty(searchPath));
			Debug.Assert(Directory.Exists(startDirectory));

			var filesList = new List<string>();

			// To get only top directory level...
			if (isIncludeFilesInRoot)
			{
				string[] rootList = Directory.GetFiles(startDirectory, searchPath);
				foreach (string filePath in rootList)
				{
					if (!string.IsNullOrEmpty(exclude))
					{
						if (filePath.Contains(exclude))
						{
							continue;
						}
					}
					filesList.Add(filePath);
				}
			}

			// To get all files in SubDirectories recursively, starting with the Top-Most Directory....
			if (isIncludeSubDir)
			{
				string[] subList = Directory.GetDirectories(startDirectory);
				foreach (string subItem in subList)
				{
					// AllDirectories reaches every deeper level, so looping over top-level folders
					// covers each nested file once.
					string[] innerFilesList = Directory.GetFiles(subItem, searchPath, SearchOption.AllDirectories);
					foreach (string filePath in innerFilesList)
					{
						if (!string.IsNullOrEmpty(exclude))
						{
							if (filePath.Contains(exclude))
							{
								continue;
							}
						}
						filesList.Add(filePath);
					}
				}
			}
			var listOfFiles = new string[filesList.Count];
			filesList.CopyTo(listOfFiles);

			return listOfFiles;
		}

		public static string[] GetAllSubDirectories(string directory)
		{
			Debug.Assert(!string.IsNullOrEmpty(directory));
			Debug.Assert(Directory.Exists(directory));

			// To get all SubDirectories recursively, starting with the Top-Most Directory....
			return Directory.GetDirectories(directory, "*", SearchOption.AllDirectories);
		}

		public static string[] GetAllFilesFromFolderIncludingSubFolders(string rootDirectory, bool isRelativeList)
		{
			Debug.Assert(!string.IsNullOrEmpty(rootDirectory));
			Debug.Assert(Directory.Exists(rootDirectory));

			string[] list = Directory.GetFiles(rootDirectory, "*", SearchOption.AllDirectories);
			if (isRelativeList)
			{
				RemovePathPrefix(rootDirectory, list);
			}

			return list;
		}

		/// <summary>
		/// Rewrites the array in place, e.g. root "C:\a" turns "C:\a\b\c.txt" into "b\c.txt".
		/// </summary>
		private static void RemovePathPrefix(string rootDirectory, string[] list)
		{
			string prefixToRemove = rootDirectory + "\\";
			for (int i = 0; i < list.Length; i++)
			{
				Debug.Assert(!string.IsNullOrEmpty(list[i]));
				Debug.Assert(list[i].Contains(prefixToRemove));

				// To remove the path prefix (the current 'part of the path').
				// We only need the RELATIVE PATH - so all the file/sub names will appear with their relative path without this prefix
				list[i] = list[i].Replace(prefixToRemove, "");
			}
		}

		public static string[] GetAllFilesFromSubFoldersExcludingRoot(string rootDirectory, bool isRelativeList)
		{
			// Passing false for root files leaves files directly in rootDirectory out of the
			// result.
			string[] list = GetListOfFiles(rootDirectory, "*", true, "", false);
			// To remove the path prefix (the current 'part of the path').
			if (isRelativeList)
			{
				RemovePathPrefix(rootDirectory, list);
			}
			return list;
		}

		public static string GetLastWrittenFile(string folder, string searchPath)
		{
			// Only files directly in the folder are searched, not subfolders.
			string[] files = GetListOfFiles(folder, searchPath, false, null, true);

			if (files.Length == 0)
			{
				throw new FileNotFoundException(string.Format("Could not find any files since {0} began with {1}.", searchPath,
					folder));
			}

			// Sorting newest first lets First return the latest write; the empty case has already
			// thrown.
			var sortedFilesByWriteTime = from file in files
										 orderby File.GetLastWriteTime(file) descending
										 select file;

			return sortedFilesByWriteTime.First();
		}
	}
}
