/*
 * A file to import, with its path, dates and existence, read access, and a way to copy it into a
 * folder.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using System;
	using System.IO;

	using NormeRex.PlugIns.IO;

	public interface IImportFile
	{
		string Path { get; }
		string MainFileName { get; }
		DateTime CreatedDate { get; }
		DateTime ModifiedDate { get; }
		bool Exists { get; }
		Stream OpenRead();
		IFile WriteTo(IFolder folder);
	}
}
