/*
 * Contract for one import method: its identity, fallback flag and priority, import of one file or
 * many files against a context, and a way to set a specific culture.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using System.Collections.Generic;
	using System.Globalization;

	using NormeRex.Data.Import;
	using NormeRex.Data.Xml;

	public interface IImportMethod
	{
		ImportMethod Method { get; }
		string Name { get; }
		bool IsFallback { get; }
		int Priority { get; }
		IImportResult Import(IImportFile file, IImportContext context);
		IImportResult ImportMultipleFiles(IEnumerable<IImportFile> files, IImportContext context);
		void SetSpecificCulture(CultureInfo cultureInfo);
	}
}
