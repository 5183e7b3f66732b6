/*
 * Recognises a header cell and creates the data model bound to that column's zero-based index
 * (zIndex).
 */
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders
{
	public interface ISupportedHeader
	{
		bool IsRequiredForCompatibility { get; }

		bool IsMatch(string header);

		IDataModel CreateDataModel(string header, int zIndex);
	}
}
