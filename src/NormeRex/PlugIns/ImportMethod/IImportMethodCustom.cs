/*
 * Custom import plug-in contract: a compatibility check, and an import that returns an
 * ICustomImportResult.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	public interface IImportMethodCustom
	{
		bool CheckCompatibility(IImportFile file, IImportContext context);
		ICustomImportResult Import(IImportFile file, IImportContext context);
		string Name { get; }
	}
}
