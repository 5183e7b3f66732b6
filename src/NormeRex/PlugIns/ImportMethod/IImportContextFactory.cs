/*
 * Builds an import context from a data type and import method settings.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data;
	using NormeRex.Data.Import;

	public interface IImportContextFactory
	{
		IImportContext Create(DataType dataType, ImportMethodSettings settings);
	}
}
