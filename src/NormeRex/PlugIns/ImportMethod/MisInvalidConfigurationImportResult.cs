/*
 * Failure result for the MIS import method that carries the given message.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data.Xml;

	public class MisInvalidConfigurationImportResult : ImportResult
	{
		public MisInvalidConfigurationImportResult(string errorMessage) : base(errorMessage, ImportMethod.MIS)
		{
		}
	}
}
