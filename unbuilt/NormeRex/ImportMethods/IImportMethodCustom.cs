/*
 * Declares a named custom importer that tests a path's compatibility with a context and imports
 * it.
 */
using NormeRex.Data;

namespace NormeRex.ImportMethods
{
	public interface IImportMethodCustom
	{
		bool CheckCompatibility(string path, ImportContext context);
		CustomImportResult Import(string path);
		CustomImportResult Import(string path, ImportContext context);
		string Name { get; }
	}
}
