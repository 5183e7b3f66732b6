/*
 * Reports an import that failed because several import scripts match the measurements file, and
 * keeps the matching scripts so a caller can choose one.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data.Import;
	using NormeRex.Data.Xml;

	public class AmbiguousImportScriptImportResult : ImportResult
	{
		private readonly ImportScriptData[] importScriptFilePaths;

		public AmbiguousImportScriptImportResult(ImportScriptData[] importScriptFilePaths, ImportMethod method) : base("Several import methods are compatible with the specified measurements data file.", method)
		{
			this.importScriptFilePaths = importScriptFilePaths;
		}

		public ImportScriptData[] ImportScriptFilePaths
		{
			get { return this.importScriptFilePaths; }
		}
	}
}
