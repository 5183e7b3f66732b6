/*
 * Holds either one file path or a collection of paths, and EnumerateFiles returns both forms as
 * one sequence; deriving from MarshalByRefObject lets it be used by reference across application
 * domains.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.ImportMethods
{
	public class ImportSource : MarshalByRefObject
	{
		public bool IsSingle { get; }

		public string FilePath { get; }

		public IEnumerable<string> FilePaths { get; }

		public ImportSource(string filePath)
		{
			FilePath = filePath;
			IsSingle = true;
		}

		public ImportSource(IEnumerable<string> filePaths)
		{
			FilePaths = filePaths;
		}

		public IEnumerable<string> EnumerateFiles()
		{
			// The collection constructor leaves IsSingle false, so FilePaths is returned exactly
			// as passed, null included.
			return IsSingle ? new[] {FilePath} : FilePaths;
		}
	}
}
