/*
 * Something that produces an import result when asked.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	public interface IImportResultPackage
	{
		IImportResult GetResult();
	}
}
